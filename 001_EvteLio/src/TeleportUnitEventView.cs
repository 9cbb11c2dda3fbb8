/*
 * Plays a teleport effect for a unit: wait 0.7 s, fire the teleporter effect at the unit's tile,
 * wait 0.7 s more, then report the event as processed.
 */
using System.Collections;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class TeleportUnitEventView : EventView
{
	public override void HandleEvent(IAction action, IResultEvent evt)
	{
		TeleportUnitEvent teleportEvent = evt as TeleportUnitEvent;
		EventManager.Instance.StartCoroutine(Process(teleportEvent));
	}

	private IEnumerator Process(TeleportUnitEvent teleportEvent)
	{
		// The position is taken before the first wait, so the effect plays at the tile the unit
		// held when the event was handled.
		GridTile gridTile = GameManager.Instance.Grid.GetTile(teleportEvent.Unit.SafeTileId);
		Vector3 pos = gridTile.GetObjectPosition();

		yield return new WaitForSeconds(0.7f);
		EffectsManager.Instance.ActivateTeleporterFX(pos);
		yield return new WaitForSeconds(0.7f);

		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished,
			teleportEvent);

		yield break;
	}
}
