/*
 * Validates and resolves a librarian's area psychic attack centred on a chosen tile. The
 * constructor keeps only the unit and tile ids. Execute looks both up through SHModel.Instance and
 * rejects the action with an ActionIllegalEvent when the caster is not a librarian, lacks psi
 * points or has already used a power this turn. Otherwise PerformAreaAttack tests each eligible
 * enemy in range, and the outcome is recorded in one AttackEvent.
 */
using System.Collections;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
[System.Serializable]
public class BloodBoilAction : BaseAction, ISerializable 
{
	/// <summary>
	/// Deserialization path used through ISerializable; it passes info and context straight to the
	/// base constructor.
	/// </summary>
	protected BloodBoilAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

	public BloodBoilAction(SHUnit unit, SHTileModel tile) : base(unit.OwnerId)
	{
		unitId = unit.Id;
		tileId = tile.Id;
	}

	/// <summary>
	/// Ids are stored instead of object references, with -1 meaning unset; Execute resolves them
	/// against the current model.
	/// </summary>
	private int unitId = -1;
	private int tileId = -1;

	public static readonly int AreaRange = 2;
	public static readonly int AreaTestPenalty = 0;

	private void PerformAreaAttack(AttackEvent attackEvent, SHTileModel targetTile)
	{
		int areaUnitsCount = 0;

		// Each enemy unit on a game tile within AreaRange of the target is tested, and Broodlords
		// are skipped without being counted.
		ArrayList areaUnits = GetAreaTiles(targetTile);
		foreach(SHTileModel areaTile in areaUnits)
		{
			if(areaTile.IsEmpty()) continue;

			SHUnit unit = areaTile.Unit;
			if(!unit.IsEnemy(attackEvent.Attacker)) continue;

			if(unit.ClassID == UnitClassID.Broodlord) continue; // broodlord has immunity from psychic attacks

			areaUnitsCount++;

			// Willpower test area unit
			int rollWillpower;
			int diceFaceWillpower;
			// A failed willpower test kills the unit; a passed one still lists it as a target with
			// targetHit false, so the event reports every tested enemy.
			bool areaUnitFaintedWillpower = unit.FailedWillpowerTest(AreaTestPenalty, out rollWillpower, out diceFaceWillpower);

			if(areaUnitFaintedWillpower)
			{
				AttackHelper.KillUnit(attackEvent, attackEvent.Attacker, unit, false);
			}
			else
			{
				attackEvent.AddTarget(unit, /*targetHit=*/false);
			}
		}
	}

	public override void Execute()
	{
		SHUnit unit = SHModel.Instance.GetUnit(unitId);

		if(unit.ClassID != UnitClassID.Librarian)
		{
			Debug.LogError("Only librarian can use psi-powers !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}

		if(unit.PsiPoints < GameConstants.BloodBoilPsiCost)
		{
			Debug.LogError("Not enough psi points !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}

		if(unit.PsiPowerUsed)
		{
			Debug.LogError("Psi power was already used in this turn !");
			resultEvents.Add(new ActionIllegalEvent());
			return;
		}
		SHTileModel tile = SHModel.Instance.GetTile(tileId);

		AttackEvent attackEvent = new AttackEvent(unit, null, tile, false, -1);
		attackEvent.SetSpecialHandled(AttackEvent.SpecialAttackType.Psychic, nameof(BloodBoilEventSubview), GetType().Name);

		PerformAreaAttack(attackEvent, tile);

		// Psi cost and the per-turn flag are charged only when the attack event holds at least one
		// target; with none, nothing is added to resultEvents and the caster keeps its points.
		if(attackEvent.Targets.Count > 0)
		{
			unit.PsiPoints -= GameConstants.BloodBoilPsiCost;
			unit.PsiPowerUsed = true;
			resultEvents.Add(attackEvent);

			Game.Model.Achievements.AchievementsHelper.SendAttackMessage(attackEvent);
		}
	}

	/// <summary>
	/// Static so it can be called outside Execute; returns the tiles from GetTilesInBoxRange with
	/// radius AreaRange (2), keeping those whose IsGame is true, empty ones included.
	/// </summary>
	public static ArrayList GetAreaTiles(SHTileModel targetTile)
	{
		ArrayList targets = new ArrayList();

		ArrayList tilesInBoxRange = SHModel.Instance.GetTilesInBoxRange(targetTile, BloodBoilAction.AreaRange);
		foreach(SHTileModel tmpTile in tilesInBoxRange)
		{
			if(!tmpTile.IsGame) continue;

			targets.Add(tmpTile);
		}
		return targets;
	}

	public override bool IsUndoable()
	{
		return true;
	}
}
}
