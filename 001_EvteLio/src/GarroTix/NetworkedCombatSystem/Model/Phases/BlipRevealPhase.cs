using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model.Phases {
	/// <summary>
	/// A revealed blip is replaced by its genestealers: the player places up to Capacity of them
	/// around the blip's tile. With a broodlord the blip holds the broodlord.
	/// </summary>
	[Serializable]
	public class BlipRevealPhase : BasePhase {
		private int blipId = -1;
		private int blipTileId = -1;
		private bool broodlord;
		private int capacity;

		protected BlipRevealPhase(SerializationInfo info, StreamingContext context) : base(info, context) {
		}

		public BlipRevealPhase(SHUnit blip, SHTileModel blipTile, bool broodlord) {
			this.blipId = blip.Id;
			this.blipTileId = blipTile.Id;
			this.broodlord = broodlord;
			this.capacity = SHModel.Instance.GetAllUnitsForBlip(blip).Count;
		}

		public SHUnit Blip {
			get { return SHModel.Instance.GetUnit(blipId); }
		}

		/// <summary>
		/// The tile the blip stood on when it was revealed.
		/// </summary>
		public SHTileModel BlipTile {
			get { return SHModel.Instance.GetTile(blipTileId); }
		}

		public bool Broodlord {
			get { return broodlord; }
		}

		/// <summary>
		/// How many units the blip holds (the broodlord alone when it is one), counted when the
		/// blip is revealed.
		/// </summary>
		public int Capacity {
			get { return capacity; }
		}

		public override Type DefaultActionViewType {
			get { return typeof(PlaceUnitActionView); }
		}
	}
}
