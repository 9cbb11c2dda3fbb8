using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Event that is launched when at the end of the turn command points are generated. Shows a notification for the
/// current user.
/// </summary>
public class CommandPointsGeneratedEventView : EventView
{
    private CommandPointsGeneratedEvent evt;

    public CommandPointsGeneratedEventView() : base()
    {
    }

    public override void HandleEvent(IAction action, IResultEvent e)
    {
        evt = e as CommandPointsGeneratedEvent;
        // In P2P both sides share one screen, so the notice shows there; otherwise it shows only
        // to the Space Marine player.
        if (SHModel.Instance.CurrentGameType == GameType.P2P || Combat.PlayerManager.GetMyPlayer().Faction == UnitFaction.Faction1)
        {
            IngameGUIManager.Instance.ShowNotification(Localizer.GetText("GAME_TEXT_COMMANDPOINTS"), 
                string.Format(Localizer.GetText("GAME_TEXT_COMMANDPOINTS_SERGEANTREROLLEDCP"), evt.CP), true);
        }
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
    }
}
