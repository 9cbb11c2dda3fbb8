/*
 * Runs the turn change as a coroutine. It hides the in-game GUI and waits for all async events. It
 * autosaves unless this is a single-player game whose new player is not Faction1. It then shows
 * the turn notification, and the event is reported finished only when that calls back Continue.
 */
using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;

/// <summary>
/// NextTurnEventView.
/// </summary>
public class NextTurnEventView : EventView
{
    private NextTurnEvent evt;

    /// <summary>
    /// Class constructor.
    /// </summary>
    public NextTurnEventView() : base()
    {
    }

    /// <summary>
    /// See base class' documentation.
    /// </summary>
    public override void HandleEvent(IAction action, IResultEvent e)
    {
        GameManager.Instance.StartCoroutine(HandleNextTurnCoroutine(e));
    }

    private IEnumerator HandleNextTurnCoroutine(IResultEvent e)
    {
        evt = e as NextTurnEvent;
		IngameGUIManager.Instance.Hide(true);

		yield return GameManager.Instance.StartCoroutine(GameManager.Instance.WaitAsyncEventsCoroutine());

        if (SHModel.Instance.CurrentGameType != GameType.Single || (evt.NewPlayer != null && evt.NewPlayer.Faction == UnitFaction.Faction1))
        {
            GameManager.Instance.AutoSave();
        }
        // The safety timer stays off while the notification is up, and Continue turns it back on
        // after the finished message.
        EventManager.Instance.DisableSafetyTimer();
        GameManager.ShowTurnNotification(Continue);
    }

    private void Continue()
    {
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
        EventManager.Instance.EnableSafetyTimer();
    }
}
