using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model.Phases {
	/// <summary>
	/// The normal play of turns, after the placements; moving is the default action.
	/// </summary>
	[Serializable]
	public class GamePhase : BasePhase {
		protected GamePhase(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		public GamePhase() {
		}
	}
}
