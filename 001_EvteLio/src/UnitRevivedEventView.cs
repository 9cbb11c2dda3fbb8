/*
 * Restores a revived unit's view: plays the revive animation, skips the default idle and reports
 * the event as processed at once.
 */
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

[System.Serializable]
public class UnitRevivedEventView : EventView
{
	public override void HandleEvent(IAction action, IResultEvent e)
	{
		UnitRevivedEvent evt = e as UnitRevivedEvent;
		SHUnit unit = evt.Unit;
		UnitManager um = UnitManager.GetInstance(unit);
		um.Animator.Revive();
		um.Animator.SkipDefaultIdle();
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
	}
}
