using System;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// Line of sight on the grid of the current model.
    /// </summary>
    public class ShotFinder
    {
        private static ShotFinder instance;

        public static ShotFinder Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShotFinder();
                }
                return instance;
            }
        }

        /// <summary>
        /// Walks the straight grid line (Bresenham) from tile (i1, j1) to tile (i2, j2). The shot
        /// is blocked by any tile between the two whose level objects block line of sight; the
        /// end tiles never block.
        /// </summary>
        public bool MayIShoot(int i1, int j1, int i2, int j2)
        {
            GridModel grid = Combat.Model.Grid;
            int di = Math.Abs(i2 - i1);
            int dj = Math.Abs(j2 - j1);
            int si = i1 < i2 ? 1 : -1;
            int sj = j1 < j2 ? 1 : -1;
            int err = di - dj;
            int i = i1;
            int j = j1;
            while (i != i2 || j != j2)
            {
                int e2 = 2 * err;
                if (e2 > -dj)
                {
                    err -= dj;
                    i += si;
                }
                if (e2 < di)
                {
                    err += di;
                    j += sj;
                }
                if (i == i2 && j == j2)
                {
                    break;
                }
                TileModel tile = grid.GetTile(i, j);
                if (tile == null || tile.LosBlockedByObject)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
