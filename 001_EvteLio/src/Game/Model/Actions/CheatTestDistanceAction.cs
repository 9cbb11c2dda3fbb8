/*
 * Cheat action that sets a tile as the model's current test tile. The constructor keeps the tile's
 * id and the current player's id, and Execute looks the tile up again and reports an OK event.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Actions {
	[Serializable]
	public class CheatTestDistanceAction : BaseAction {
		private int tileId = -1;

		protected CheatTestDistanceAction(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public CheatTestDistanceAction(SHTileModel tile) : base(Combat.TurnController.GetCurrentPlayer().Id) {
			tileId = tile.Id;
		}

		public SHTileModel Tile {
			get { return SHModel.Instance.GetTile(tileId); }
		}

		public override void Execute() {
			SHModel.Instance.CurrentTestTile = Tile;
			Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent());
		}

	}
}
