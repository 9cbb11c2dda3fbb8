/*
 * Serializable action that takes the current player's id at construction and, when executed,
 * deactivates the unit with the stored id for the turn.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Actions
{
	[Serializable]
	public class EndUnitTurnAction : BaseAction
	{
		private int unitId;

		protected EndUnitTurnAction(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public EndUnitTurnAction(int unitId) : base(SHTurnController.Instance.GetCurrentPlayer().Id)
		{
			this.unitId = unitId;
		}

		public override void Execute()
		{
			// The unit is looked up by id only when the action executes.
			SHModel.Instance.GetUnit(unitId).DeactivateForTurn();
		}
	}
}
