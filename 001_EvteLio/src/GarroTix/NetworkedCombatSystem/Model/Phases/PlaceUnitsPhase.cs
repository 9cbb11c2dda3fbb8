using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model.Phases {
	/// <summary>
	/// The deployment of a squad's Terminators; placing units is the default action. With
	/// ThisSquadOnly (a squad arriving as reinforcement) the player cannot switch to another squad.
	/// </summary>
	[Serializable]
	public class PlaceUnitsPhase : BasePhase {
		private int squadId = -1;
		private bool thisSquadOnly;

		protected PlaceUnitsPhase(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		public PlaceUnitsPhase(Squad squad) {
			Squad = squad;
		}

		/// <summary>
		/// The squad being deployed.
		/// </summary>
		public Squad Squad {
			get { return SHModel.Instance.Squads.Find(s => s.Id == squadId); }
			set { squadId = value != null ? value.Id : -1; }
		}

		public bool ThisSquadOnly {
			get { return thisSquadOnly; }
			set { thisSquadOnly = value; }
		}

		public override Type DefaultActionViewType {
			get { return typeof(PlaceUnitActionView); }
		}
	}
}
