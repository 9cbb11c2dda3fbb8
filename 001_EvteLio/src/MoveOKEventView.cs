/*
 * Starts the on-screen movement for a successful move by passing it to a handler chosen by faction
 * and unit kind. Empty paths, and units still holding an async event, finish the event at once.
 * Otherwise this method sends no finished message itself. Before a Faction1 non-CAT unit moves,
 * every Faction2 target of a free shot along the path is made visible.
 */
using UnityEngine;

using GarroTix.NetworkedCombatSystem;
using GarroTix.Core;
using Game.Model.Actions;

using Vectrosity;

using GarroTix.NetworkedCombatSystem.Model;

using Game;

public class MoveOKEventView : EventView
{
	/// <summary>
	/// Unit move action
	/// </summary>
	private SHMoveAction moveAction;
	
	/// <summary>
	/// Unit move event
	/// </summary>
	private MoveOKEvent evt;
	
	public MoveOKEventView()
	{
	}
	
	public override void HandleEvent(IAction action, IResultEvent e)
	{
		moveAction = action as SHMoveAction;
		evt = e as MoveOKEvent;
		// A null or empty path has nothing to animate, so the event finishes immediately.
		if (evt.MoveNodes == null || evt.MoveNodes.Count == 0)
		{
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
			return;
		}
		if (evt.Unit.Controller == UnitControllerType.Player && ActionManager.Instance.CurrentActionView is MoveActionView)
		{
			ViewManager.Instance.ClearSelectionFire();
		}

		UnitManager um = UnitManager.GetInstance(evt.Unit);
		
		// A move that arrives while the unit still holds an AsyncEvent is logged and finished
		// without moving the unit.
		if (um.AsyncEvent != null)
		{
			Debug.LogError("Trying to perform move event on the unit that is doing async event yet ! " + evt.Unit.Dump() + ". Evt: " + um.AsyncEvent);
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, evt);
			return;
		}
		
		// True only with no flame death, no mine explosion and no attack events queued, either
		// globally or inside the move. The soldier and GS handlers receive it.
		bool uninterrupted = !evt.DiedInFlame && !evt.MineExplosion && !EventManager.Instance.HasAttackEvents() && !evt.HasAttackEvents();
		
		if (evt.Unit.Faction == UnitFaction.Faction1)
		{
			//Handle movement of CAT unit
			if (evt.Unit.SHID == UnitSHID.CAT)
			{
				CATMoveHandler catMoveHandler = um.CATMove;
				catMoveHandler.CatMovement(evt);
			}
			else
			{
				// update GS targets for all nodes
				foreach (GamePathNode node in evt.MoveNodes)
				{
					// Both free-shot slots of each node are checked, and either may be null.
					UpdateGenestealerTargets(node.FreeShotAfterTurn);
					UpdateGenestealerTargets(node.FreeShotAfterMove);
				}
				
				//Handle movement of SM unit
				SoldierMoveHandler soldierMoveHandler = um.SoldierMove;
                soldierMoveHandler.TerminatorMovement(moveAction, evt, uninterrupted);
			}
		}
		else
		{
			GSMoveHandler gsMoveHandler = um.GSMove;
            gsMoveHandler.GSMovement(moveAction, evt, uninterrupted);
		}

	}

    private static void UpdateGenestealerTargets(AttackEvent attack)
    {
        // Null attacks, empty target lists, null units and non-Faction2 units are skipped.
        if (attack == null || attack.Targets == null || attack.Targets.Count == 0)
        {
            return;
        }
        foreach (AttackTarget target in attack.Targets)
        {
            if (target.Unit == null || target.Unit.Faction != UnitFaction.Faction2)
            {
                continue;
            }
            UnitManager um = UnitManager.GetInstance(target.Unit);
			um.SetGenestealerVisibility(UnitVisibility.Visible, false);
        }
    }
}
