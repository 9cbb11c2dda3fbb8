using UnityEngine;
using GarroTix.NetworkedCombatSystem.GameActions;

namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// badParam marks that the requested flag could not be evaluated.
	/// </summary>
	public class GridTileFlagData {
		public int flagTileFlag;
		public bool badParam;
	}

	/// <summary>
	/// Describes one step across an edge between tile1 and tile2. side1 and side2 give the edge
	/// side of each tile.
	/// </summary>
	public class TileAccessData {
		public GarroTix.NetworkedCombatSystem.Model.SHUnit unit;	//object this access concerns
		public UnitDirections unitDirection;						//direction of movement
		public SHTileModel tile1;									//left tile
		public SHTileModel tile2;									//right tile

		public UnitDirections side1;
		public UnitDirections side2;
		
		/// <summary>
		/// Chooses which checks are run for this step.
		/// </summary>
		public TileAccessFlags flag;
	}
}
