/*
 * Shows a revealed blip. The reveal tile's object position and the unit go to the camera as a
 * Reveal request, and a spotted voice line plays. After 0.1 seconds EventProcessingFinished
 * releases the combat queue.
 */
using System.Collections;
using UnityEngine;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

public class BlipRevealedEventView : EventView
{
	public BlipRevealedEventView()
	{
	}

    public override void HandleEvent(IAction action, IResultEvent evt)
    {
		BlipRevealedEvent bre = evt as BlipRevealedEvent;
		EventManager.Instance.StartCoroutine(ProcessEvent(bre));
    }
	
	private IEnumerator ProcessEvent(BlipRevealedEvent evt)
	{
		
		Vector3 position = GameManager.Instance.Grid.GetTile(evt.RevealTile.Id).GetObjectPosition();
		CameraEvent camEvt = new CameraEvent();
		camEvt.SourcePosition = position;
		camEvt.Unit = evt.Unit;
		MessageBroker.Instance.SendMessage(CameraEventQueues.Default, this, CameraEventMessages.Reveal, camEvt);
		VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerSpotted);
		yield return new WaitForSeconds(0.1f);
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
	}
}
