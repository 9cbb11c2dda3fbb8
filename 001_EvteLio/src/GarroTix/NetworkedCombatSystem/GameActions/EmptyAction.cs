using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	/// <summary>
	/// An action that changes nothing; the AI performs it to move on or to wait.
	/// </summary>
	[Serializable]
	public class EmptyAction : BaseAction
	{
		protected EmptyAction(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public EmptyAction()
			: base(Combat.TurnController.GetCurrentPlayer().Id)
		{
		}

		public override void Execute()
		{
			resultEvents.Add(new ActionOKEvent());
		}
	}
}
