/*
 * Creates a new unit and places it on a tile as a cheat action. The constructor records the
 * current player's id as issuer and keeps only the tile's id. Execute later looks that tile up
 * from SHModel, adds the unit for the faction None player and poses it on the tile. It then sets
 * the unit's direction and armor and records an OK result event.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Actions {
	[Serializable]
	public class CheatPlaceUnitAction : BaseAction {
		/// <summary>
		/// Kept as an id rather than a reference, so Tile looks it up again from the model on each
		/// read.
		/// </summary>
		private int tileId = -1;

		protected CheatPlaceUnitAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public CheatPlaceUnitAction(UnitSHID shid, UnitDirections dir, int capacity, SHTileModel tile, bool armor) : base(Combat.TurnController.GetCurrentPlayer().Id) {
			tileId = tile.Id;
			SHID = shid;
			Direction = dir;
			Capacity = capacity;
			Armor = armor;
		}

		public UnitSHID SHID { get; private set; }
		public UnitDirections Direction { get; private set; }
		public int Capacity { get; private set; }
		public bool Armor { get; private set; }

		public SHTileModel Tile {
			get { return SHModel.Instance.GetTile(tileId); }
		}

		public override void Execute() {
			SHUnit unit = null;
			Player player = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.None);
			unit = SHModel.Instance.AddGameUnit(player, SHID, null);
			if (unit.Faction == UnitFaction.None) {
				unit.Visibility = UnitVisibility.Visible;
			}
			SHTileModel tile = Tile;
			tile.PoseUnit(unit);
			// A direction of None means the unit gets a random facing rather than a fixed one.
			if (Direction == UnitDirections.None) {
				unit.Direction = GameUnit.RandomDirection;
			} else {
				unit.Direction = Direction;
			}

			unit.Armor = Armor;
			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

	}
}
