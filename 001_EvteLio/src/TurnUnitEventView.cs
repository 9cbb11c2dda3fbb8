/*
 * Plays a unit turn. When no attack events are pending, in the game phase, for a direct turn that
 * does not force sync, the turn goes to the unit's move handler and this view sends no completion
 * itself. Otherwise Process checks the unit, plays TurnCoroutine and then reports the event as
 * processed. TurnCoroutine and TurnInstantly are static helpers: the first animates the turn step
 * by step, and the second sets the final facing without animation.
 */
using System.Collections;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;

public class TurnUnitEventView : EventView
{
	/// <summary>
	/// Stored on each HandleEvent call; it is null when the action is not a TurnUnitAction, which
	/// forces the coroutine path.
	/// </summary>
	private TurnUnitAction turnAction;

	public override void HandleEvent(IAction action, IResultEvent e)
	{
		turnAction = action as TurnUnitAction;
		TurnUnitEvent evt = e as TurnUnitEvent;
		UnitManager um = UnitManager.GetInstance(evt.Unit as SHUnit);

		// Pending attack events force the queued coroutine path instead of the move handlers.
		bool sync = !EventManager.Instance.HasAttackEvents();

		if (sync && turnAction != null && !turnAction.ForceSync && turnAction.Direct
		    && SHModel.Instance.IsPhase<GamePhase>())
		{
			// Faction1 turns go to the soldier move handler, and all others to the GS handler.
			if (evt.Unit.Faction == UnitFaction.Faction1)
			{
				SoldierMoveHandler moveHandler = um.SoldierMove;
				moveHandler.TerminatorTurn(turnAction, evt);
			}
			else
			{
				GSMoveHandler gsHandler = um.GSMove;
				gsHandler.GSTurn(evt);
			}
			return;
		}

		EventManager.Instance.StartCoroutine(Process(evt, um));
	}

	private IEnumerator Process(TurnUnitEvent evt, UnitManager um)
	{
		SHUnit unit = evt.Unit as SHUnit;
		// A free, living unit or a blip has nothing to turn, so the event is logged and reported
		// as processed without animation.
		if ((unit.IsFree() && !unit.IsDead()) || unit.ClassID == UnitClassID.Blip)
		{
			Debug.LogError("Trying to play turn on free unit or blip: " + unit.Dump() + " " + evt.TurnType);
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished,
				evt);
			yield break;
		}

		TurnType turnType = evt.TurnType;

		// Waits for the whole turn sequence before sending completion.
		yield return EventManager.Instance.StartCoroutine(TurnCoroutine(um, turnType, evt.DirectionBefore));

		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished,
			evt);
	}

	public static IEnumerator TurnCoroutine(UnitManager um, TurnType turnType, UnitDirections startDirection)
	{
		int turnsCount = 1;
		TurnType finalTurnType = turnType;

		/**
		 * Terminators can only use 90 degree turns.
		 * If 180 degree turn is issued, turn 90 twice.
		 * The first turn will be left or right - randomly.
		 */

		if (um.Unit.Faction == UnitFaction.Faction1 && turnType == TurnType.Turn180)
		{
			// For example, a Faction1 Turn180 draws 0 or 1; a 0 plays two Left 90 degree turns,
			// and a 1 plays two Right turns.
			int turnRnd = Combat.Random.Next(2);
			finalTurnType = (turnRnd == 0) ? TurnType.Left : TurnType.Right;
			turnsCount = 2;
		}

		UnitDirections direction = startDirection;
		for (int i = 0; i < turnsCount; i++)
		{
			// Each step turns from the previous step's result, so two 90 degree steps add up to
			// the full 180.
			direction = SHTileModel.Turn(finalTurnType, direction);
			yield return um.StartCoroutine(um.TurnCoroutine(finalTurnType, direction));
		}
	}

	/// <summary>
	/// Applies a single SHTileModel.Turn without the Faction1 180 split or animation.
	/// </summary>
	public static void TurnInstantly(UnitManager um, TurnType turnType, UnitDirections startDirection)
	{
		UnitDirections direction = SHTileModel.Turn(turnType, startDirection);
		um.SetTurnDirection(direction);
	}

}
