/*
 * Holds an m-by-n grid of tiles stored row-major in one list, where tile (i, j) sits at index
 * n*i+j and carries that index as its Id. Init fills the list with fresh tiles of a chosen type,
 * and GetTile, the neighbour getters and FindTilesInRange all read positions through that index
 * rule. Static helpers give step and Euclidean distances for hex and square tiles, and the tile
 * classes route their Distance and PointDistance to them. Serialization is custom:
 * SerializationHelper handles the plain fields, and the tiles list is written and read separately
 * under the key "tiles".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class GridModel : IGridModel, ISerializable
    {
        /// <summary>
        /// Marked CustomSerialized because the serialization constructor and GetObjectData handle
        /// this list with explicit list calls.
        /// </summary>
        [CustomSerialized]
        protected List<TileModel> tiles = new List<TileModel>();
        protected int m = 0;
        protected int n = 0;

        protected GridModel(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            tiles = SerializationHelper.DeserializeList<TileModel>(info, "tiles");
        }

        public GridModel()
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
            SerializationHelper.SerializeList<TileModel>(info, "tiles", tiles);
        }

        public int M
        {
            get { return m; }
            set { m = value; }
        }

        public int N
        {
            get { return n; }
            set { n = value; }
        }

        /// <summary>
        /// Computed from the dimensions rather than tiles.Count, so it differs from the list length
        /// after AddTile or after Tiles is replaced.
        /// </summary>
        public int Count
        {
            get { return m * n; }
        }

        public List<TileModel> Tiles
        {
            get
            {
                return tiles;
            }
            set
            {
                tiles = value;
            }
        }


        public void ClearTileData()
        {
            foreach (TileModel t in tiles)
            {
                t.ClearTileData();
            }
        }



        public ITile[] GetAllITiles()
        {
            ITile[] res = new ITile[tiles.Count];
            int i = 0;
            foreach (TileModel t in tiles)
            {
                res[i++] = t;
            }

            return res;
        }

        public void AddTile(TileModel tile)
        {
            tiles.Add(tile);
        }

        public TileModel GetTile(int i, int j)
        {
            // Out-of-range coordinates return null, which is how the neighbour getters report a
            // grid edge.
            if (i < 0 || i >= m || j < 0 || j >= n)
            {
                return null;
            }
            // Example: with n = 4, tile (2, 1) is at index 4*2+1 = 9, the same value Init gave as
            // its Id.
            return tiles[n * i + j];
        }


        public TileModel GetLeft(TileModel tile)
        {
            return GetTile(tile.IPos, tile.JPos - 1);
        }

        public TileModel GetRight(TileModel tile)
        {
            return GetTile(tile.IPos, tile.JPos + 1);
        }

        public TileModel GetTop(TileModel tile)
        {
            return GetTile(tile.IPos - 1, tile.JPos);
        }

        public TileModel GetBottom(TileModel tile)
        {
            return GetTile(tile.IPos + 1, tile.JPos);
        }



        public ITile GetITile(int i, int j)
        {
            return GetTile(i, j);
        }

        public TileModel GetTile(int id)
        {
            // Unlike the coordinate lookup, a bad id also logs an error before returning null.
            if (id < 0 || id >= tiles.Count)
            {
                Debug.LogError("Trying to get tile with wrong id: " + id);
                return null;
            }

            return tiles[id];
        }

        public ITile GetITile(int id)
        {
            return GetTile(id);
        }

        public void InitHex(int m, int n)
        {
            Init(m, n, typeof(HexTileModel));
        }

        public void InitSquare(int m, int n)
        {
            Init(m, n, typeof(SquareTileModel));
        }

        /// <summary>
        /// Existing tiles are cleared first, and each tile type needs a public parameterless
        /// constructor for Activator.
        /// </summary>
        public void Init(int m, int n, Type tileType)
        {
            tiles.Clear();
            this.m = m;
            this.n = n;
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    TileModel t = (TileModel)Activator.CreateInstance(tileType);
                    t.IPos = i;
                    t.JPos = j;
                    t.Id = i * n + j;
                    tiles.Add(t);
                }
            }
        }



        public static int SquareDistance(TileModel t1, TileModel t2)
        {
            if (t1 == t2)
            {
                return 0;
            }
            // IPos is read into j1 and JPos into i1, which gives the same sum of absolute
            // differences either way. Example: (0,0) to (2,3) gives 5.
            int j1 = t1.IPos;
            int i1 = t1.JPos;

            int j2 = t2.IPos;
            int i2 = t2.JPos;

            int res = Math.Abs(j1 - j2) + Math.Abs(i1 - i2);
            return res;
        }


        public static int HexDistance(TileModel t1, TileModel t2)
        {
            if (t1 == t2)
            {
                return 0;
            }
            int j1 = t1.IPos;
            int i1 = t1.JPos;

            // Tiles in odd IPos rows are shifted one column so that both rows share one coordinate
            // frame.
            if (j1 % 2 != 0)
            {
                i1 += 1;
            }


            int j2 = t2.IPos;
            int i2 = t2.JPos;

            if (j2 % 2 != 0)
            {
                i2 += 1;
            }

            int dx = Math.Abs(j1 - j2);
            // Moving dx rows lets the column change within a window of width dx around i1, and cf
            // sets where that window starts. Example: for (1,0) to (0,0), i1 becomes 1, dx is 1
            // and cf rises to 1, so the window [0,1] contains 0 and the distance is 1.
            int cf = (int)dx / 2;
            if (j1 % 2 == 1 && j2 % 2 == 0)
            {
                cf++;
            }

            int imin = i1 - cf;
            int imax = imin + dx;

            int di = 0;
            if (i2 < imin)
            {
                di = imin - i2;
            }

            if (i2 > imax)
            {
                di = i2 - imax;
            }

            // Example: for (0,0) to (2,1), dx is 2 and cf is 1, so the window [-1,1] holds 1, di
            // stays 0 and the distance is 2.
            int dres = dx + di;

            return dres;



        }


        public static double HexPointDistance(TileModel t1, TileModel t2)
        {
            if (t1 == t2)
            {
                return 0;
            }

            double x1, y1;
            GetHexPoint(t1, out x1, out y1);

            double x2, y2;
            GetHexPoint(t2, out x2, out y2);

            return Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
        }

        public static double SquarePointDistance(TileModel t1, TileModel t2)
        {
            if (t1 == t2)
            {
                return 0;
            }

            double x1, y1;
            GetSquarePoint(t1, out x1, out y1);

            double x2, y2;
            GetSquarePoint(t2, out x2, out y2);

            return Math.Sqrt(Math.Pow(x1 - x2, 2) + Math.Pow(y1 - y2, 2));
        }

        private static void GetHexPoint(TileModel t, out double x, out double y)
        {
            int i = t.IPos;
            int j = t.JPos;
            // Rows are 1.5 apart and columns 1.732 apart, with odd rows shifted by 0.866;
            // HexGridLayout uses the same spacing.
            double offs = i % 2 != 0 ? 0.866 : 0f;
            x = i * 1.5;
            y = j * 1.732 + offs;
        }

        private static void GetSquarePoint(TileModel t, out double x, out double y)
        {
            int i = t.IPos;
            int j = t.JPos;
            x = i;
            y = j;
        }

        public TileModel[] FindTilesInRange(TileModel gridTile, int range)
        {
            ArrayList results = new ArrayList();
            for (int i = 0; i < m; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    // The tile's own Distance is used, so the hex or square metric follows the
                    // tile subclass.
                    int d = GetTile(i, j).Distance(gridTile);
                    // The d > 0 check drops the centre tile itself. Example: range 1 around an
                    // interior square tile returns its four edge neighbours.
                    if (d > 0 && d <= range)
                    {
                        results.Add(GetTile(i, j));
                    }
                }
            }

            return (TileModel[])results.ToArray(typeof(TileModel));
        }

    }
}
