/*
 * Holds a square table of AP path costs between every pair of game tiles, so that distance queries
 * become an array lookup. Bake gives each game tile a dense index and fills one row per tile from
 * a PathHelper search. Save writes the index map and the table to a binary .bytes file under the
 * project's Resources folder, and Load reads it back through Resources as a TextAsset. Bake or
 * Load must run before GetDistance, and both unreachable pairs and failed lookups yield
 * Int16.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    //
    // This singleton currently contains a (huge) table between each tile
    // and each other tile including the distance in AP in-between
    // (we don't just save the distance as short because we must also check for a path between those two tiles)
    //
    public class BakedTilesData
    {
        private static BakedTilesData instance;

        /// <summary>
        /// Maps a tile Id to its row and column in tileDistances.
        /// </summary>
        private Dictionary<int, int> tileIndexes = new Dictionary<int, int>();
        /// <summary>
        /// The row is the source tile's index and the column the destination's; Int16.MaxValue
        /// marks "no path".
        /// </summary>
        private short[,] tileDistances;

        private BakedTilesData()
        {
        }

        public static BakedTilesData Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BakedTilesData();
                }

                return instance;
            }
        }

        /// <summary>
        /// The search bound 4 × (M + N) matches the one in ActionHelper.GetPathDistance. The
        /// searches run on the shared PathHelper, so its StopCondition must be null here or rows
        /// come out incomplete. The logged size is in bytes, two per short, so 400 tiles give
        /// 320000.
        /// </summary>
        public void Bake()
        {
            int maxDist = 4 * (SHModel.Instance.Grid.M + SHModel.Instance.Grid.N);

            BuildIndexes();

            Dictionary<int, GamePathNode> nodes;

            foreach (int tileID in tileIndexes.Keys)
            {
                SHTileModel tile = SHModel.Instance.GetTile(tileID);

                PathHelper.Instance.SearchForTiles(tile, 
                                                    null, 
                                                    maxDist, 
                                                    UnitDirections.None, 
                                                    false, 
                                                    null, 
                                                    out nodes);

                CreateDistancesInfo(tile, nodes);
            }

            Debug.LW("Tiles data baked ! The size is: " + (tileIndexes.Count * tileIndexes.Count * 2));
        }

        /// <summary>
        /// Errors are logged and answered with Int16.MaxValue, the same value as "no path", so
        /// callers cannot tell the two apart. Before Bake or Load, or for a tile without an index,
        /// the lookup throws inside the try and ends up in the catch.
        /// </summary>
        public short GetDistance(SHTileModel tile1, SHTileModel tile2)
        {
            if (tile1 == null)
            {
                Debug.LogError("BakedTilesData: tile1 cannot be null !");
                return Int16.MaxValue;
            }

            if (tile2 == null)
            {
                Debug.LogError("BakedTilesData: tile2 cannot be null !");
                return Int16.MaxValue;
            }

            try
            {
                int idx1 = tileIndexes[tile1.Id];
                int idx2 = tileIndexes[tile2.Id];

                return tileDistances[idx1, idx2];
            }
            catch (Exception e)
            {
                Debug.LogError("Exception in getting distance from tile: " + tile1.Dump() + " to " + tile2.Dump() + " ==> " + e.Message + " " + e.StackTrace);
                return Int16.MaxValue;
            }
        }

        /// <summary>
        /// The layout is three UInt16 counts (index entries, rows, columns), then one (tile Id,
        /// index) pair per entry, then the table row by row, each value as UInt16. Values from 0 to
        /// 32767 keep their bits, and FileMode.Create overwrites an existing file.
        /// </summary>
        public void Save(string levelName)
        {
            string path = Application.dataPath + "/Resources/Data/Levels/" + levelName + "-dist.bytes";

            using (BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create)))
            {
                writer.Write((UInt16)tileIndexes.Count);
                writer.Write((UInt16)tileDistances.GetLength(0));
                writer.Write((UInt16)tileDistances.GetLength(1));

                // Save indexes
                foreach (KeyValuePair<int, int> kvp in tileIndexes)
                {
                    writer.Write((UInt16)kvp.Key);
                    writer.Write((UInt16)kvp.Value);
                }

                // Save tile distances
                for (int i = 0; i < tileDistances.GetLength(0); ++i)
                {
                    for (int j = 0; j < tileDistances.GetLength(1); ++j)
                    {
                        writer.Write((UInt16)tileDistances[i, j]);
                    }
                }
            }
        }

        /// <summary>
        /// Resources paths omit the extension, so ".bytes" is dropped here, and Unity exposes such
        /// a file as a TextAsset with raw bytes. The old table is discarded first, so after a
        /// failed load GetDistance falls back to Int16.MaxValue.
        /// </summary>
        public bool Load(string levelName)
        {
            bool success = false;
            tileIndexes.Clear();

            tileDistances = null;

            string path = "Data/Levels/" + levelName + "-dist";

            TextAsset txtAsset = Resources.Load<TextAsset>(path);

            if (txtAsset == null)
            {
                Debug.LogError("BakedTilesData:Load => Could not load BakedTileData file: " + path);
                return false;
            }

            byte[] rawContents = txtAsset.bytes;

            try
            {
                using (BinaryReader reader = new BinaryReader(new MemoryStream(rawContents)))
                {
                    UInt16 len1 = reader.ReadUInt16();
                    UInt16 len2 = reader.ReadUInt16();
                    UInt16 len3 = reader.ReadUInt16();

                    // A zero in any of the three counts marks an empty or broken file.
                    if (len1 > 0 && len2 > 0 && len3 > 0)
                    {
                        success = true;
                    }
                    else
                    {
                        Debug.LogError("BakedTilesData:Load => BakedTileData error or empty: " + path);
                        return false;
                    }

                    // Read indexes
                    tileIndexes = new Dictionary<int, int>(len1 + 1);

                    for (int i = 0; i < len1; ++i)
                    {
                        // The index expression is evaluated before the right-hand side, so the
                        // tile Id is read before its index, in the order Save writes them.
                        tileIndexes[reader.ReadUInt16()] = reader.ReadUInt16();
                    }

                    // Read distances
                    tileDistances = new short[len2, len3];

                    for (int i = 0; i < len2; ++i)
                    {
                        for (int j = 0; j < len3; ++j)
                        {
                            // Casting back to short restores the values Save wrote, since none of
                            // them exceeds 32767.
                            tileDistances[i, j] = (short)reader.ReadUInt16();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("BakedTilesData:Load => " + levelName + ": " + ex.ToString());
                tileDistances = null;
                return false;
            }

            return success;
        }

        /// <summary>
        /// Drops the singleton, so the next Instance access creates an empty one that needs Bake or
        /// Load again.
        /// </summary>
        public void Remove()
        {
            instance = null;
        }

        /// <summary>
        /// Indexes only tiles whose IsGame is true, numbering them 0, 1, 2 and so on in Grid.Tiles
        /// order, then allocates an idx × idx table.
        /// </summary>
        private void BuildIndexes()
        {
            int idx = 0;

            tileIndexes.Clear();

            foreach (SHTileModel tile in SHModel.Instance.Grid.Tiles)
            {
                if (!tile.IsGame)
                {
                    continue;
                }

                tileIndexes[tile.Id] = idx;

                idx++;
            }

            tileDistances = new short[idx, idx];
        }

        /// <summary>
        /// Overwrites the row of tile. Every column starts as Int16.MaxValue, and each node the
        /// search reached gets its AP cost. A reached tile that is missing from tileIndexes makes
        /// the lookup throw.
        /// </summary>
        private void CreateDistancesInfo(SHTileModel tile, Dictionary<int, GamePathNode> nodes)
        {
            int idx1 = tileIndexes[tile.Id];

            for (int i = 0; i < tileIndexes.Count; ++i)
            {
                tileDistances[idx1, i] = Int16.MaxValue;
            }

            foreach (int tileId in nodes.Keys)
            {
                int idx2 = tileIndexes[tileId];
                tileDistances[idx1, idx2] = Convert.ToInt16(nodes[tileId].AP);
            }

            // Always set 0 on the diagonal !
            tileDistances[idx1, idx1] = 0;
        }
    }
}
