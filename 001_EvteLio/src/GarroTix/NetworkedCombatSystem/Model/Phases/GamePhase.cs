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

		/// <summary>
		/// A marine of the player's squads not yet on the board is deployed on its spawn tiles
		/// (PlaceUnitActionView serves the game phase for it); any other unit moves.
		/// </summary>
		public override Type DefaultActionViewType {
			get {
				SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
				if (unit != null && unit.Faction == UnitFaction.Faction1 && !unit.Deployed && !unit.ExitedMap)
					return typeof(PlaceUnitActionView);
				return base.DefaultActionViewType;
			}
		}
	}
}
