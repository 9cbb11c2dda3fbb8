using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model.Phases {
	/// <summary>
	/// A unit entered the board from a lurk zone by hand; the player places (turns) it before play
	/// goes on.
	/// </summary>
	[Serializable]
	public class EnterFromLurkZonePhase : BasePhase {
		private int unitId = -1;

		protected EnterFromLurkZonePhase(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		public EnterFromLurkZonePhase(SHUnit unit) {
			unitId = unit.Id;
		}

		public SHUnit Unit {
			get { return SHModel.Instance.GetUnit(unitId); }
		}

		public override Type DefaultActionViewType {
			get { return typeof(PlaceUnitActionView); }
		}
	}
}
