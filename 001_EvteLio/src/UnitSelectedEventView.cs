/*
 * Handles a unit selection. Faction2 selections finish at once. Otherwise it may pan the overview
 * camera to the unit, then in Process waits out pending move confirmation views for AI selections.
 * For manual selections it switches a strategic camera to overview before reporting the event as
 * processed.
 */
using System.Collections;
using EvteLio.SpaceHulk.CameraSystem;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class UnitSelectedEventView : EventView
{
	public override void HandleEvent(IAction action, IResultEvent e)
	{
		UnitSelectedEvent evt = e as UnitSelectedEvent;
		// Faction2 selections get no camera or sync handling.
		if (evt.Unit.Faction == UnitFaction.Faction2)
		{
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
			return;
		}

		if (evt.PanToUnit && !evt.Unit.IsFree())
		{
            CameraManager.Instance.OverviewCamera.PanTo(evt.Unit.View.transform.position, false);
		}

		EventManager.Instance.StartCoroutine(Process(evt));
	}

	private IEnumerator Process(UnitSelectedEvent evt)
	{
		// AI selections of units that are not free wait, one frame at a time, until no
		// MoveOKEventView sync view remains.
		if (!evt.Manually && evt.Unit.Controller == UnitControllerType.AI && !evt.Unit.IsFree())
		{
			while (true)
			{
				MoveOKEventView view = EventManager.Instance.GetSyncView<MoveOKEventView>();
				if (view == null)
					break;
				yield return 1;
			}
		}

		if (evt.Manually && !evt.Unit.IsFree())
		{
			// Waits one frame before checking the camera; only the strategic camera is switched,
			// then panned to the unit's tile.
			yield return 1;
			if (CameraManager.Instance.GetActiveCameraType() == CameraType.STRATEGIC)
			{
				CameraManager.Instance.SetActiveCamera(CameraType.OVERVIEW);
				CameraManager.Instance.OverviewCamera.PanTo(GameManager.Instance.Grid.GetTile(evt.Unit.SafeTileId).GetObjectPosition(), false);
			}
		}

		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);

		yield break;
	}
}
