/*
 * Shows Terminators arriving. It refreshes tile state objects and clears the confirmation
 * selection. On a random spawn it shows a notice and pans to the first spawned unit. It then runs
 * one SpawnUnit coroutine per unit, waits until all have finished, plays the deploy voice-over and
 * reports the event as processed.
 */
using System.Collections;
using EvteLio.SpaceHulk.CameraSystem;
using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class TerminatorsSpawnEventView : EventView
{
	/// <summary>
	/// Number of SpawnUnit coroutines not yet finished; Process waits on it reaching zero.
	/// </summary>
	private int spawnedCounter;

	public override void HandleEvent(IAction action, IResultEvent e)
	{
		TerminatorsSpawnEvent evt = e as TerminatorsSpawnEvent;
		EventManager.Instance.StartCoroutine(Process(evt));
	}

	private IEnumerator Process(TerminatorsSpawnEvent evt)
	{
		GameManager.Instance.UpdateTileStateObjects();
		ViewManager.Instance.DeselectConfirmation();

		// Pan camera to the first spawned unit, to illustrate that random spawn can happen
		if (evt.RandomSpawn)
		{
			yield return new WaitForSeconds(0.2f);
			IngameGUIManager.Instance.ShowNotification(Localizer.GetText("GAME_TEXT_TERMINATORSSPAWN_RANDOM"),
				Localizer.GetText("GAME_TEXT_TERMINATORSSPAWN_INACCURACYDISPLACED"), true);
			yield return new WaitForSeconds(0.2f);
			// A random spawn needs at least one entry in SpawnUnits.
			SHTileModel tile = evt.SpawnUnits[0].SafeTile;
			Vector3 pos = GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition();
			CameraManager.Instance.OverviewCamera.PanTo(pos, false);
		}

		// Set before any coroutine starts, so a unit that finishes in the same frame cannot drive
		// it below the true count. An empty list skips the wait.
		spawnedCounter = evt.SpawnUnits.Count;
		foreach (SHUnit unit in evt.SpawnUnits)
		{
			EventManager.Instance.StartCoroutine(SpawnUnit(unit, evt.Instant));
		}
		while (spawnedCounter > 0)
		{
			yield return 1;
		}

		VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.Deploy);
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished,
			evt);
	}

	private IEnumerator SpawnUnit(SHUnit unit, bool instant)
	{
		GridTile gridTile = GameManager.Instance.Grid.GetTile(unit.SafeTileId);
		Vector3 pos = gridTile.GetObjectPosition();

		// Non-instant spawns start after a random 0.7 to 2.7 s, so units appear at different
		// times. Instant spawns start immediately but still wait the 0.7 s after the effect.
		float time = instant ? 0f : (UnityEngine.Random.value*2f + 0.7f);
		yield return new WaitForSeconds(time);
		EffectsManager.Instance.ActivateTeleporterFX(pos);
		yield return new WaitForSeconds(0.7f);

		UnitManager um = UnitManager.GetInstance(unit);
		// The unit is placed and refreshed only after the teleporter effect has played for 0.7 s.
		gridTile.PoseObject(um.gameObject);
		um.UpdateUnit();
		um.FirePerceptionPing();

		spawnedCounter--;
	}
}
