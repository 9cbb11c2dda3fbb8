using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	/// <summary>
	/// Ends the current player's turn. The turn controller switches players once the action is
	/// done, which adds the NextTurnEvent.
	/// </summary>
	[Serializable]
	public class NextTurnAction : BaseAction
	{
		protected NextTurnAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public NextTurnAction()
			: base(Combat.TurnController.GetCurrentPlayer().Id)
		{
		}

		public override void Execute()
		{
			Combat.TurnController.EndTurn();
		}
	}
}
