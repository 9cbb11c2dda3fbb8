/*
 * Shows or hides a unit's view for a PoseUnitEvent. Posed units are placed on their grid tile and
 * refreshed, and unposed units are moved to ViewManager.FarPosition. After 0.1 s the event is
 * reported as processed.
 */
using System.Collections;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class PoseUnitEventView : EventView
{
	public override void HandleEvent(IAction action, IResultEvent e)
	{
		PoseUnitEvent evt = e as PoseUnitEvent;
		EventManager.Instance.StartCoroutine(ProcessEvent(evt));
	}

	private IEnumerator ProcessEvent(PoseUnitEvent evt)
	{
		SHUnit unit = evt.Unit as SHUnit;
		UnitManager um = UnitManager.GetInstance(unit);
		Grid grid = GameManager.Instance.Grid;

		if (evt.Posed)
		{
			grid.GetTile(evt.Tile.Id).PoseObject(um.gameObject);
			um.UpdateUnit(false);
		}
		else
		{
			um.transform.position = ViewManager.FarPosition;
		}

		yield return new WaitForSeconds(0.1f);

		// Sent after the short wait, so the next event starts once the placement has had a moment
		// to show.
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
	}
}
