/*
 * Reports the event as processed at once, with no animation.
 */
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

public class UnitmustLurkEventView : EventView
{
	public override void HandleEvent(IAction action, IResultEvent e)
	{
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, e);
	}
}
