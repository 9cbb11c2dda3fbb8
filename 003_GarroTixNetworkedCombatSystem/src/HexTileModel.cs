/*
 * Hex tile that measures distances with GridModel's hex helpers and collects up to six neighbours
 * from the shared game grid.
 */
using System;
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class HexTileModel : TileModel, ITile
    {
        public HexTileModel()
        {
        }

        public override int Distance(TileModel tile)
        {
            return GridModel.HexDistance(this, tile);
        }

        public override double PointDistance(TileModel tile)
        {
            return GridModel.HexPointDistance(this, tile);
        }

		public override ArrayList GetNeighbours()
        {
            ArrayList res = new ArrayList();
			AddNotNullTile(res, IPos, JPos-1);
			AddNotNullTile(res, IPos, JPos+1);

			// Rows above and below use columns j-1 and j for even rows, and j and j+1 for odd
			// rows. Example: (1,2) gets (0,2), (0,3), (2,2) and (2,3), plus (1,1) and (1,3).
			int odd = IPos % 2;

			AddNotNullTile(res, IPos - 1, JPos-1 + odd);
			AddNotNullTile(res, IPos - 1, JPos+odd);
			AddNotNullTile(res, IPos + 1, JPos-1+odd);
			AddNotNullTile(res, IPos + 1, JPos+odd);

            return res;
        }

		private void AddNotNullTile(ArrayList res, int i, int j) {
            // Looks up the global game grid, not a grid this tile was created in; off-grid or
            // non-hex results are skipped.
            HexTileModel t = GameModel.Instance.Grid.GetTile(i, j) as HexTileModel;
            if (t != null)
            {
			    res.Add(t);
		    }	
	    }
    }
}
