/*
 * Answers spatial questions on the tile grid for the AI and the turn logic. Distance estimates to
 * the nearest Faction1 unit, attack zone or waiting zone read the BakedTilesData table, and fall
 * back to a live PathHelper search when the model has state objects. Perception and line-of-sight
 * checks walk a grid line tile by tile, test each step for walls, flames, air ducts and blocking
 * units, and can cache step results by tile pair. The path search sets the shared PathHelper stop
 * condition and clears it again afterwards, and a few numeric helpers compute binomial
 * probabilities and rounding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem;
using Game.AI;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    public class ActionHelper
    {
        private static ActionHelper instance = null;

        public static ActionHelper Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ActionHelper();
                }

                return instance;
            }
        }

        /// <summary>
        /// Returns the smallest estimated cost from tile to any eligible Faction1 unit. It returns
        /// Int32.MaxValue when no Faction1 unit is alive and conscious. It returns 0, with an
        /// error, when aiMode is asked before SHPlan has filled EnemyUnits. It returns
        /// Int16.MaxValue (32767) when units exist but none passes the filters or none can be
        /// reached. In aiMode the precomputed SHPlan list is used as is; otherwise the live model
        /// is queried.
        /// </summary>
        public double EstimateDistanceToClosestMarine(SHTileModel tile, bool aiMode)
        {
            if (SHModel.Instance.GetAliveConsciousGameUnits(UnitFaction.Faction1).Count == 0)
            {
                return Int32.MaxValue;
            }

            // Starting at Int16.MaxValue matches the value the baked table stores for unreachable
            // pairs, so an unreachable unit never lowers the minimum.
            double minDistance = Int16.MaxValue;

            if (aiMode && Game.AI.SHPlan.Instance.EnemyUnits.Count == 0)
            {
                Debug.LogError("No enemy units pre-calculated !");
                return 0;
            }

            List<SHUnit> marines = null;

            if (aiMode)
            {
                marines = Game.AI.SHPlan.Instance.EnemyUnits;
            }
            else
            {
                // Filled from the live model so that both branches feed the same filtering loop.
                marines = new List<SHUnit>();

				foreach (SHUnit enemy in SHModel.Instance.GetAliveUnitsForFaction(UnitFaction.Faction1))
				{
					marines.Add(enemy);
				}
            }

			foreach (SHUnit marine in marines)
			{
				// Free, object, dead and unconscious units are never counted as targets, even when
				// the aiMode list contains them.
				if (marine.IsFree())
				{
					continue;
				}

				if (marine.ObjectUnit)
				{
					continue;
				}

				if (marine.IsDead())
				{
					continue;
				}

				if (!marine.Conscious)
				{
					continue;
				}

				SHTileModel marineTile = marine.SafeTile;
				double estDist = 0;

				// Without state objects the precomputed table answers in one lookup; otherwise a
				// full path search runs for every remaining unit.
				if (!SHModel.Instance.HasStateObjects)
				{
					estDist = BakedTilesData.Instance.GetDistance(tile, marineTile);
				}
				else
				{
					estDist = GetPathDistance(tile, marineTile);
				}

				if (estDist < minDistance)
				{
					minDistance = estDist;
				}
			}

            return minDistance;
        }

        /// <summary>
        /// Gives a real estimate only when CurrentGameType is Single and SHPlan has attack zones;
        /// every other case returns Int32.MaxValue. A tile that already lies in an attack zone
        /// scores 0.5, below any path cost of 1 or more. Otherwise the result is the minimum baked
        /// distance to any tile of an enabled attack zone, or 32767 if none can be reached.
        /// </summary>
        public double EstimateDistanceToClosestAttackZone(SHTileModel tile)
        {
            if (SHModel.Instance.CurrentGameType != GameType.Single)
            {
                return Int32.MaxValue;
            }

            if (!Game.AI.SHPlan.Instance.HasAttackZones)
            {
                return Int32.MaxValue;
            }

            if (TileIsAttackZone(tile))
            {
                return 0.5;
            }

            double minDistance = Int16.MaxValue;
            
            foreach (ZoneEntity zone in SHModel.Instance.Zones)
            {
                if (zone.AIType != AIZoneType.AttackZone)
                {
                    continue;
                }

                if (!zone.Enabled)
                {
                    continue;
                }

                foreach (SHTileModel zoneTile in zone.Tiles)
                {
                    double estDist = BakedTilesData.Instance.GetDistance(tile, zoneTile);

                    if (estDist < minDistance)
                    {
                        minDistance = estDist;
                    }
                }
            }

            return minDistance;
        }

        /// <summary>
        /// Follows the same scheme as the attack-zone estimate, with two differences. A zone's
        /// Enabled flag is not checked, and only zone tiles within the zone's AIRange in box
        /// distance are considered. A tile farther than that from every waiting zone therefore gets
        /// 32767.
        /// </summary>
        public double EstimateDistanceToClosestWaitingZone(SHTileModel tile)
        {
            if (SHModel.Instance.CurrentGameType != GameType.Single)
            {
                return Int32.MaxValue;
            }

            if (!Game.AI.SHPlan.Instance.HasWaitingZones)
            {
                return Int32.MaxValue;
            }

            if (TileIsWaitingZone(tile))
            {
                return 0.5;
            }

            double minDistance = Int16.MaxValue;

            foreach (ZoneEntity zone in SHModel.Instance.Zones)
            {
                if (zone.AIType != AIZoneType.WaitingZone)
                {
                    continue;
                }

                foreach (SHTileModel zoneTile in zone.Tiles)
                {
                    // Example: with AIRange 3, a zone tile at box distance 4 is ignored even when
                    // a short path to it exists.
                    if (zoneTile.GetBoxDistance(tile) > zone.AIRange)
                    {
                        continue;
                    }

                    double estDist = BakedTilesData.Instance.GetDistance(tile, zoneTile);

                    if (estDist < minDistance)
                    {
                        minDistance = estDist;
                    }
                }
            }

            return minDistance;
        }

        /// <summary>
        /// Checks for each tile if it is within range of each unit
        /// </summary>
        public static void CheckTilesInUnitsDistance(ArrayList units, List<SHTileModel> tiles, Action<SHTileModel> action)
        {
            // Each unit tests the tiles from its own tile with its PerceptionRange, so action can
            // run more than once for a tile that several units reach. Every element of units is
            // cast to SHUnit by the foreach.
            foreach (SHUnit unit in units)
            {
                SHTileModel tile = unit.SafeTile;
                CheckTilesDistance(tile, tiles, unit.PerceptionRange, action);
            }
        }

        /// <summary>
        /// Checks for each tile if it is within a specific distance from the source tile
        /// </summary>
        public static void CheckTilesDistance(SHTileModel sourceTile, List<SHTileModel> tiles, int distance, Action<SHTileModel> action)
        {
            // Door tiles use the baked path cost against SHDoor.DiscoveryDistance and ignore the
            // distance argument; other tiles use the straight PointDistance. Both comparisons are
            // strict, so a tile exactly at the limit is not passed to action.
            foreach (SHTileModel tile in tiles)
            {
                if (tile.HasDoor())
                {
                    double doorDist = BakedTilesData.Instance.GetDistance(sourceTile, tile);

                    if (doorDist < SHDoor.DiscoveryDistance)
                    {
                        action(tile);
                    }
                }
                else
                {
                    double dist = sourceTile.PointDistance(tile);

                    if (dist < distance)
                    {
                        action(tile);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the cheapest path cost from fromTile to toTile with a bounded search on the shared
        /// PathHelper. The bound is 4 × (M + N), for example 200 on a 20 × 30 grid. Returns
        /// Int32.MaxValue when toTile is not among the reached nodes.
        /// </summary>
        private double GetPathDistance(SHTileModel fromTile, SHTileModel toTile)
        {
            int maxDist = 4 * (SHModel.Instance.Grid.M + SHModel.Instance.Grid.N);

            PathHelper.EndConditionDelegate endCondition = delegate(GamePathNode node)
            {
                return node.Tile == toTile;
            };

            // The stop condition lives on the singleton PathHelper, so it is removed right after
            // the search. Left set, it would cut short every later search, including those that
            // BakedTilesData.Bake runs.
            PathHelper.Instance.StopCondition = endCondition;

            Dictionary<int, GamePathNode> nodes;
            PathHelper.Instance.SearchForTiles(fromTile, null, maxDist, UnitDirections.None, false, null, out nodes);

            PathHelper.Instance.StopCondition = null;

            double bestPath = Int32.MaxValue;

            // The same delegate picks out the nodes on toTile, and the lowest Cost among them
            // wins.
            foreach (GamePathNode node in nodes.Values)
            {
                if (!endCondition(node))
                {
                    continue;
                }

                if (node.Cost < bestPath)
                {
                    bestPath = node.Cost;
                }
            }

            return bestPath;
        }

        private bool TileIsAttackZone(SHTileModel tile)
        {
            ZoneEntity zone = tile.GetAIZone();
            return zone != null && zone.AIType == AIZoneType.AttackZone;
        }

        private bool TileIsWaitingZone(SHTileModel tile)
        {
            ZoneEntity zone = tile.GetAIZone();
            return zone != null && zone.AIType == AIZoneType.WaitingZone;
        }

        /// <summary>
        /// Searches the regular units first and the object units only if none of the regular units
        /// perceives targetTile.
        /// </summary>
        public static bool InMarinesPerception(SHTileModel targetTile)
        {
            bool perceived = InUnitsPerception(targetTile, SHModel.Instance.Units);

            if (!perceived)
            {
                perceived = InUnitsPerception(targetTile, SHModel.Instance.ObjectUnits);    
            }

            return perceived;
        }

        /// <summary>
        /// Counts only Faction1 units that are not free, dead or out of play. Object units count
        /// only if they are one of the three listed scanner or sentry types. The range test is
        /// inclusive, so a distance equal to PerceptionRange counts, unlike the strict test in
        /// CheckTilesDistance.
        /// </summary>
        private static bool InUnitsPerception(SHTileModel targetTile, List<GameUnit> units)
        {
            bool perceived = false;

            foreach (SHUnit marine in units)
            {
                if (marine.Faction != UnitFaction.Faction1)
                {
                    continue;
                }

                if (marine.IsFree())
                {
                    continue;
                }

                if (marine.IsDead())
                {
                    continue;
                }

                if (marine.IsOutOfPlay())
                {
                    continue;
                }
                
                // A servoskull is also an object unit, but can also see
                if ( marine.ObjectUnit && marine.GetObjectId() != UnitSHID.ServoSkullScanner.ToString() 
                                       && marine.GetObjectId() != UnitSHID.TarantulaSentryGun.ToString()
                                       && marine.GetObjectId() != UnitSHID.TarantulaSentryGunHigh.ToString() )
                {
                    continue;
                }

                if (marine.SafeTile.PointDistance(targetTile) <= marine.PerceptionRange)
                {
                    perceived = true;
                    break;
                }
            }

            return perceived;
        }

        public Dictionary<int, SHTileModel> GetMarinesLosTiles()
        {
            return GetMarinesLosTiles(null);
        }

        /// <summary>
        /// Merges the line-of-sight tiles of all alive, playing Faction1 units into one map keyed
        /// by tile Id, so a tile seen by several units appears once. ignoreUnit is passed on to
        /// each unit's GetLoSTiles.
        /// </summary>
        public Dictionary<int, SHTileModel> GetMarinesLosTiles(SHUnit ignoreUnit)
        {
            Dictionary<int, SHTileModel> marinesLosTiles = new Dictionary<int, SHTileModel>();
            ArrayList marines = SHModel.Instance.GetAlivePlayingGameUnits(UnitFaction.Faction1);

            foreach (SHUnit marine in marines)
            {
                ArrayList unitLos = marine.GetLoSTiles(ignoreUnit);

                foreach (SHTileModel tile in unitLos)
                {
                    marinesLosTiles[tile.Id] = tile;
                }
            }

            return marinesLosTiles;
        }

        /// <summary>
        /// Returns true as soon as any alive, playing Faction1 unit sees any of targetTiles. The
        /// tile a unit faces counts as seen outright. Any other tile must lie in the sector of the
        /// unit's Direction and pass SHLoSCheck with no ignored unit. Units without a facing tile
        /// are skipped entirely.
        /// </summary>
        public bool InMarinesLoS(List<SHTileModel> targetTiles)
        {
            Dictionary<int, bool> cache = new Dictionary<int, bool>();
            ArrayList marines = SHModel.Instance.GetAlivePlayingGameUnits(UnitFaction.Faction1);

            foreach (SHUnit marine in marines)
            {
                SHTileModel facingTile = marine.GetFacingTile();

                if (facingTile == null)
                {
                    continue;
                }

                foreach (SHTileModel targetTile in targetTiles)
                {
                    if (facingTile.Id == targetTile.Id)
                    {
                        return true;
                    }

                    if (!marine.SafeTile.IsTileInSector(targetTile, marine.Direction))
                    {
                        continue;
                    }

                    if (SHLoSCheck(marine.SafeTile, targetTile, null, ref cache))
                    {
                        return true;
                    }
                }

                // Clear cached tiles values between units
                cache.Clear();
            }

            return false;
        }

        /// <summary>
        /// Walks a grid line from tile1 to tile2 and returns false at the first step that
        /// CheckLoSAccessibility rejects, or true once tile2 is reached; equal tiles return true at
        /// once. cachedTiles may be null, which disables caching. A cache shared across calls
        /// should keep one ignoreUnit, because the key holds only the two tile ids.
        /// </summary>
        public static bool SHLoSCheck(SHTileModel tile1, SHTileModel tile2, 
            SHUnit ignoreUnit, ref Dictionary<int, bool> cachedTiles)
        {
            int tile2Id = tile2.Id;
            int tile1Id = tile1.Id;

            if (tile1Id == tile2Id)
            {
                return true;
            }

            int startI = tile1.IPos;
            int startJ = tile1.JPos;

            int targetI = tile2.IPos;
            int targetJ = tile2.JPos;

            int di = Math.Abs(startI - targetI);
            int dj = Math.Abs(startJ - targetJ);

            int i = startI;
            int j = startJ;

            // When a coordinate does not change, its sign is -1 but that axis never moves. With di
            // = 0 the loss stays negative, so only j steps; with dj = 0 it stays positive, so only
            // i steps.
            int sj = (targetJ > startJ) ? 1 : -1;
            int si = (targetI > startI) ? 1 : -1;

            // Example from (0,0) to (2,1): di = 2 and dj = 1, loss starts at 1, and the steps
            // become 4 and 2. Loss 1 > 0 moves i to (1,0) and leaves loss -1. Loss < 0 moves j to
            // (1,1) and leaves loss 3. Loss > 0 moves i to (2,1), the target. A zero loss makes a
            // diagonal step: (0,0) to (1,1) takes one move with straight false.
            int loss = di - dj;
            di *= 2; dj *= 2;

            // Null the tiles
            SHTileModel curTile = null;
            SHTileModel newTile = null;

            int curTileId = -1;
            int newTileId = -1;

            // Fetch the first tile
            GridModel grid = SHModel.Instance.Grid;
            curTile = tile1;
            curTileId = tile1Id;

            bool straight = true;

            while (true)
            {
                if (loss > 0)
                {
                    i += si;
                    loss -= dj;
                    straight = true;
                }
                else if (loss < 0)
                {
                    j += sj;
                    loss += di;
                    straight = true;
                }
                else
                {
                    i += si;
                    j += sj;
                    loss += di - dj;
                    straight = false;
                }

                newTile = (SHTileModel)grid.GetTile(i, j);
                newTileId = newTile.Id;

                bool fromCache = false;
                // The key packs the tile pair into one int and stays distinct while tile ids are
                // below 4096. The final step is never cached, because flames and units on the
                // target tile are judged differently there.
                int tilesKey = curTileId * 4096 + newTileId;
                bool isFinalTile = newTileId == tile2Id;

                if (!isFinalTile)
                {
                    if (cachedTiles == null || !cachedTiles.TryGetValue(tilesKey, out fromCache))
                    {
                        fromCache = CheckLoSAccessibility(curTile, newTile, isFinalTile, straight, ignoreUnit);

                        if (cachedTiles != null)
                        {
                            cachedTiles[tilesKey] = fromCache;
                        }
                    }
                }
                else
                {
                    fromCache = CheckLoSAccessibility(curTile, newTile, isFinalTile, straight, ignoreUnit);
                }

                if (!fromCache)
                {
                    return false;
                }

                if (isFinalTile)
                {
                    break;
                }

                curTile = newTile;
                curTileId = newTileId;
            }

            return true;
        }

        /// <summary>
        /// Decides whether sight passes from tile1 into the adjacent tile2. A burning tile blocks
        /// unless the fire is AcidMaw or tile2 is the target, and an air duct always blocks. A
        /// straight step is blocked by a wall between the two tiles, and a diagonal step by the
        /// corner test. In both cases a non-final tile that IsBlockedForLoS reports as blocked
        /// (testing units, with ignoreUnit excluded) also blocks.
        /// </summary>
        private static bool CheckLoSAccessibility(
            SHTileModel tile1, SHTileModel tile2, bool finalTile, bool straight, SHUnit ignoreUnit)
        {
            // Smoke is no blocker while moving and shooting on target
            if (tile2.Flamed && tile2.FlameType != FlameType.AcidMaw && !finalTile)
            {
                return false;
            }

            if (tile2.IsAirDuct)
            {
                return false;
            }

            if (straight)
            {
                int wallNumber = tile1.GetWallNumber(tile2);

                // A wall blocks ranged attack view !
                if (tile1.TestWall(wallNumber))
                {
					return false;
				}
			
				if (!finalTile && tile2.IsBlockedForLoS(TileAccessFlags.TestUnits, ignoreUnit))
				{
					return false;
                }
            }
            else
            {
                if (!finalTile && tile2.IsBlockedForLoS(TileAccessFlags.TestUnits, ignoreUnit))
                {
                    return false;
                }

                // Check for corner walls
                if (!SHTileModel.TestCornerTilesAccess(tile1, tile2, TileAccessFlags.TestUnits, ignoreUnit))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same line walk and caching as SHLoSCheck, but judges each step with
        /// CheckLoSAccessibilityCustom, which has no ignored unit.
        /// </summary>
        public static bool SHLoSCheckCustom(SHTileModel tile1, SHTileModel tile2, 
            ref Dictionary<int, bool> cachedTiles)
        {
            int tile2Id = tile2.Id;
            int tile1Id = tile1.Id;

            if (tile1Id == tile2Id)
            {
                return true;
            }

            int startI = tile1.IPos;
            int startJ = tile1.JPos;

            int targetI = tile2.IPos;
            int targetJ = tile2.JPos;

            int di = Math.Abs(startI - targetI);
            int dj = Math.Abs(startJ - targetJ);

            int i = startI;
            int j = startJ;

            int sj = (targetJ > startJ) ? 1 : -1;
            int si = (targetI > startI) ? 1 : -1;

            int loss = di - dj;
            di *= 2; dj *= 2;

            // Null the tiles
            SHTileModel curTile = null;
            SHTileModel newTile = null;

            int curTileId = -1;
            int newTileId = -1;

            // Fetch the first tile
            GridModel grid = SHModel.Instance.Grid;
            curTile = tile1;
            curTileId = tile1Id;

            bool straight = true;

            while (true)
            {
                if (loss > 0)
                {
                    i += si;
                    loss -= dj;
                    straight = true;
                }
                else if (loss < 0)
                {
                    j += sj;
                    loss += di;
                    straight = true;
                }
                else
                {
                    i += si;
                    j += sj;
                    loss += di - dj;
                    straight = false;
                }

                newTile = (SHTileModel)grid.GetTile(i, j);
                newTileId = newTile.Id;

                bool fromCache = false;
                int tilesKey = curTileId * 4096 + newTileId;
                bool isFinalTile = newTileId == tile2Id;

                if (!isFinalTile)
                {
                    if (cachedTiles == null || !cachedTiles.TryGetValue(tilesKey, out fromCache))
                    {
                        fromCache = CheckLoSAccessibilityCustom(curTile, newTile, isFinalTile, straight);

                        if (cachedTiles != null)
                        {
                            cachedTiles[tilesKey] = fromCache;
                        }
                    }
                }
                else
                {
                    fromCache = CheckLoSAccessibilityCustom(curTile, newTile, isFinalTile, straight);
                }

                if (!fromCache)
                {
                    return false;
                }

                if (isFinalTile)
                {
                    break;
                }

                curTile = newTile;
                curTileId = newTileId;
            }

            return true;
        }

        /// <summary>
        /// Applies the same flame, air-duct and wall tests as CheckLoSAccessibility. For a
        /// non-final tile it asks whether tile1 can enter tile2 with no access flags, while the
        /// diagonal corner test still tests units.
        /// </summary>
        static bool CheckLoSAccessibilityCustom(SHTileModel tile1, SHTileModel tile2, bool finalTile, bool straight)
        {
            // Smoke is no blocker while moving and shooting on target
            if (tile2.Flamed && tile2.FlameType != FlameType.AcidMaw && !finalTile)
            {
                return false;
            }

            if (tile2.IsAirDuct)
            {
                return false;
            }

            if (straight)
            {
                int wallNumber = tile1.GetWallNumber(tile2);

                // A wall blocks ranged attack view !
                if (tile1.TestWall(wallNumber))
                {
                    return false;
                }

                if (!finalTile && !tile1.IsAccessible(tile2, TileAccessFlags.None))
                {
                    return false;
                }
            }
            else
            {
                if (!finalTile && !tile1.IsAccessible(tile2, TileAccessFlags.None))
                {
                    return false;
                }

                // Check for corner walls
                if (!SHTileModel.TestCornerTilesAccess(tile1, tile2, TileAccessFlags.TestUnits, null))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Binomial probability of exactly m successes in n trials with success chance p, computed
        /// as C(n, m) · p^m · (1 − p)^(n − m). Example: m = 1, n = 2, p = 0.5 gives 2 · 0.5 · 0.5 =
        /// 0.5. An m greater than n yields 0.
        /// </summary>
        public double Bernulli(int m, int n, double p)
        {
            if (m > n)
            {
                return 0;
            }

            double comb = Combinations(m, n);

            return comb * Math.Pow(p, m) * Math.Pow(1 - p, n - m);
        }

        private int Combinations(int m, int n)
        {
            if (m > n)
            {
                return 0;
            }

            // The integer division is exact because n! is divisible by m!(n − m)!. An int holds
            // factorials exactly only up to 12!, so this is exact for n of 12 or less.
            return Factorial(n) / (Factorial(m) * Factorial(n - m));
        }

        private int Factorial(int n)
        {
            // Recursive; any n of 1 or less, including negatives, returns 1.
            return n <= 1 ? 1 : Factorial(n - 1) * n;
        }

        public static int RoundToInt(double d)
        {
            // Math.Round without a mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32(Math.Round(d));
        }
    }
}
