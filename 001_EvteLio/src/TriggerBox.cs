/*
 * Switches a set of SectionLights when colliders tagged Faction1 enter or leave this trigger
 * collider. Awake forces the collider into trigger mode, Start registers the box with the
 * TriggerBoxManager and checks the lights, and OnTriggerEnter and OnTriggerExit both go through
 * TriggerLights. TriggerLights tracks the instance ids of the colliders inside, so the lights only
 * go off when the last one leaves. The switch sequence depends on the unit's eight-way movement
 * direction, and a light plays a curve only when its current direction differs.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerBox : MonoBehaviour
{
	public SectionLight[] sectionLights;
	public int ID;
	
	/// <summary>
	/// Counts entries since the last exit; any exit resets it to 0.
	/// </summary>
	private int boxEntered;
	/// <summary>
	/// Instance ids of the Faction1 colliders currently inside the box.
	/// </summary>
	private List<int> terminators = new List<int>();
	
	void Awake() {
		if (collider != null) {
			if (!collider.isTrigger) {
				collider.isTrigger = true;
			}
		}
	}
	
	void Start()
	{
		// A box without lights is never registered with the TriggerBoxManager.
		if (sectionLights == null) return;
		if (sectionLights.Length == 0) return;
		
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.TriggerBoxManager.RegisterTriggerBox(this);
		}
		
		foreach (var sectionLight in sectionLights)
		{
			if (sectionLight == null)
			{
				Debug.LogError("SectionLight in triggerbox is null! Parent = " + transform.parent.name);
				continue;
			}
			
			if (!sectionLight.enabled)
			{
				Debug.LogError("SectionLight component is not enabled, name = " + sectionLight.name);
				
				sectionLight.enabled = true;
			}
		}
	}
	
	void TriggerLights(Collider target, bool entering)
	{
		if (target == null) return;
		if (target.tag != "Faction1") return;
		
		if (entering) terminators.Add(target.GetInstanceID());
		else terminators.Remove(target.GetInstanceID());
		
		// Example: with two units inside, one leaves; the list still holds one id, so nothing
		// turns off.
		if (!entering && terminators.Count > 0) return;
		
		if (sectionLights == null || sectionLights.Length == 0)
		{
			Debug.LW("Trigger \"" + name + "\" has no sectionlights!");
			return;
		}
		
		// Colliders without a UnitManager still change terminators above before this return.
		UnitManager unitMgr = target.GetComponent<UnitManager>();
		if (unitMgr == null) return;
		
		// instant is always false here, so only the non-instant branches below change boxEntered and
		// the instant branches never run.
		bool instant = false;
		
		if (instant && !entering) boxEntered--;
		if (!instant && entering) boxEntered++;
		if (!instant && !entering) boxEntered = 0;
		
		if (instant && boxEntered <= 0)
		{
			TurnLightsOnOff(false, LightSwitchSequence.Simultaneous, false, true);
			return;
		}
		
		if (!entering && boxEntered > 0) return;
		
		if (SceneManager.Instance != null)
		{
			SceneManager.Instance.TriggerBoxManager.SetTriggerLight(ID, entering);
		}
		
		GarroTix.NetworkedCombatSystem.UnitDirections8 dir = unitMgr.Unit.MovementDirection8;
		// Units moving east, northeast or southeast switch lights in random order instead of in
		// sequence.
		bool random =
			dir == GarroTix.NetworkedCombatSystem.UnitDirections8.East ||
			dir == GarroTix.NetworkedCombatSystem.UnitDirections8.SE ||
			dir == GarroTix.NetworkedCombatSystem.UnitDirections8.NE ||
			dir == GarroTix.NetworkedCombatSystem.UnitDirections8.NE ||
			dir == GarroTix.NetworkedCombatSystem.UnitDirections8.SE;
		
		LightSwitchSequence sequence = entering ? LightSwitchSequence.Ordered : LightSwitchSequence.OrderedReversed;
		
		// Units heading straight N or S reverse the order: OrderedReversed when entering and Ordered when
		// leaving.
		if (dir == GarroTix.NetworkedCombatSystem.UnitDirections8.North || dir == GarroTix.NetworkedCombatSystem.UnitDirections8.South)
		{
			sequence = entering ? LightSwitchSequence.OrderedReversed : LightSwitchSequence.Ordered;
		}
		
		TurnLightsOnOff(entering, sequence, random, instant);
	}

	void TurnLightsOnOff(bool turnOn, LightSwitchSequence switchSequence, bool random, bool instant)
	{
		foreach (var light in sectionLights)
		{
			TurnLightOnOff(light, turnOn, switchSequence, random, instant);
		}
	}
	
	void TurnLightOnOff(SectionLight sectionLight, bool turnOn, LightSwitchSequence switchSequence, bool random, bool instant)
	{
		if (sectionLight == null) return;
		// Lights whose initial state is Broken are never switched.
		if (sectionLight.initialState == LightState.Broken) return;
		
		LightCurveDirection direction = turnOn ? LightCurveDirection.Forward : LightCurveDirection.Backward;
		
		if (instant)
		{
			sectionLight.PlayCurve(LightSwitchSequence.Simultaneous, LightSwitchSequenceTiming.None, LightCurve.None, direction, false);
			return;
		}
		
		
		// Skips a light already moving in the requested direction, so repeated entries do not
		// restart its curve.
		if (sectionLight.CurrentDirection != direction)
		{
			if (random)
			{
				sectionLight.PlayCurve(LightSwitchSequence.Random, LightSwitchSequenceTiming.Random, sectionLight.defaultLightCurve, direction, false);
			}
			else
			{
				sectionLight.PlayCurve(switchSequence, sectionLight.defaultLightSwitchSequenceTiming, sectionLight.defaultLightCurve, direction, false);
			}
		}
	}

	/// <summary>
	/// Switches every light at once, with none of the unit and tag checks.
	/// </summary>
	public void TurnLightsInstant(bool turnOn)
	{
		TurnLightsOnOff(turnOn, LightSwitchSequence.Simultaneous, false, true);
	}

	void OnTriggerEnter(Collider target)
	{
		TriggerLights(target, true);
	}
	
	void OnTriggerExit(Collider target)
	{
		TriggerLights(target, false);
	}
}
