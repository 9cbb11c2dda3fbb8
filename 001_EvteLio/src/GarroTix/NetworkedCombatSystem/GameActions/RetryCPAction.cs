using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	/// <summary>
	/// The command point reroll the marine player asks for: every living marine gets its command
	/// points again, as at the start of the marines' turn, and the event reports the largest
	/// amount. Refused outside a marine player's turn.
	/// </summary>
	[Serializable]
	public class RetryCPAction : BaseAction
	{
		protected RetryCPAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public RetryCPAction()
			: base(Combat.TurnController.GetCurrentPlayer().Id)
		{
		}

		public override void Execute()
		{
			if (Combat.TurnController.GetCurrentPlayer().Faction != UnitFaction.Faction1)
			{
				resultEvents.Add(new ActionIllegalEvent());
				return;
			}

			int cp = 0;
			foreach (SHUnit unit in SHModel.Instance.GetAliveSHUnitsForFaction(UnitFaction.Faction1))
			{
				unit.RegenerateCP();
				cp = Math.Max(cp, unit.CP);
			}
			resultEvents.Add(new CommandPointsGeneratedEvent(cp));
		}
	}
}
