using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model.Phases {
	/// <summary>
	/// The genestealer player places blips from the blip stack into the lurk zones, BlipsCount more
	/// of them. Start marks the placement at the start of the mission.
	/// </summary>
	[Serializable]
	public class PlaceBlipsFromStackPhase : BasePhase {
		private bool start;
		private int blipsCount;

		protected PlaceBlipsFromStackPhase(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		public PlaceBlipsFromStackPhase(bool start, int blipsCount) {
			this.start = start;
			this.blipsCount = blipsCount;
		}

		public bool Start {
			get { return start; }
		}

		/// <summary>
		/// Blips still to be placed; each placement lowers it.
		/// </summary>
		public int BlipsCount {
			get { return blipsCount; }
			set { blipsCount = value; }
		}

		public override Type DefaultActionViewType {
			get { return typeof(PlaceUnitActionView); }
		}
	}
}
