/*
 * Models one square tile of a multi-floor combat grid: its four walls, ladder links to tiles on
 * other floors, the zones covering it, and per-tile game state (flame, object unit, unit to
 * deploy, obstruction) that lives in a tile data object and is saved after every write. Movement
 * and line-of-sight queries combine these. IsAccessible checks game and obstruction flags,
 * optional flame, door, object and unit tests, and ladder links, then checks the wall between
 * straight neighbours or applies the diagonal corner rules in TestCornerTilesAccess. The remaining
 * helpers map directions to wall numbers, angles and sectors. Neighbour lookups all go through the
 * SHModel.Instance singleton, so its grid must exist before they are called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
    public class SHTileModel : SquareTileModel
    {
        /// <summary>
        /// Starts at 1 and is only raised by AddZone, to the largest MoveCostFactor of the zones
        /// added so far.
        /// </summary>
        public int MoveCostFactor { get { return moveCostFactor; } }

        #region Member Variables

        /// <summary>
        /// Marks the tile as part of the playable area; IsAccessible refuses any move where either
        /// end lacks this flag.
        /// </summary>
        bool isGame;
        /// <summary>
        /// An air-duct tile always blocks line of sight (IsBlockedForLoS) and always allows blip
        /// placement (CanPlaceBlip), unless it holds an object unit.
        /// </summary>
        bool isAirDuct;
        bool isExitZone;

        /// <summary>
        /// Indexed by wall number: the constructor adds North, East, South, West, so 0 = North, 1 =
        /// East, 2 = South, 3 = West, which matches GetWallNumber(UnitDirections) and
        /// GetTileThroughWall.
        /// </summary>
        protected List<TileWall> walls;

        int floor;

        int moveCostFactor = 1;

        /// <summary>
        /// Ladder links to the matching tile on the floor above or below; a tile with either link
        /// set counts as a ladder.
        /// </summary>
        SHTileModel upTile, downTile;

        /// <summary>
        /// Zones covering this tile, in the order AddZone received them; the first-match lookups
        /// such as GetZone depend on that order.
        /// </summary>
        List<ZoneEntity> zones = new List<ZoneEntity>();

        #endregion

        #region Constructor

        public SHTileModel()
        {
            // The insertion order here fixes the wall-number convention that every wall helper in
            // this class relies on.
            walls = new List<TileWall>();
            walls.Add(new TileWall(UnitDirections.North));
            walls.Add(new TileWall(UnitDirections.East));
            walls.Add(new TileWall(UnitDirections.South));
            walls.Add(new TileWall(UnitDirections.West));
            // The meta container is created with this tile as its owner.
            meta = new MetaObjectsContainer(this);
        }

        #endregion

        #region Game variables (that need 2D-representation as well as 3D)

        /// <summary>
        /// Returns null when the stored tile data is not an SHTileData. The state properties below
        /// call AssertTileData before using it.
        /// </summary>
        public SHTileData TileData
        {
            get
            {
                return tileData as SHTileData;
            }
        }

        /// <summary>
        /// Each write goes straight to the tile data and is persisted at once through SaveTileData,
        /// so the shared data never lags behind this model.
        /// </summary>
        protected bool flamed
        {
            get
            {
                AssertTileData();
                return TileData.Flamed;
            }
            set
            {
                AssertTileData();
                TileData.Flamed = value;
                SaveTileData();
            }
        }

        public FlameType FlameType
        {
            get
            {
                AssertTileData();
                return TileData.FlameType;
            }
        }

        /// <summary>
        /// Kept in the tile data rather than a field, so it is saved with the rest of the tile
        /// state; PoseObjectUnit and RemoveObjectUnit are the intended writers.
        /// </summary>
        protected SHUnit objectUnit
        {
            get
            {
                AssertTileData();
                return TileData.ObjectUnit;
            }
            set
            {
                AssertTileData();
                TileData.ObjectUnit = value;
                SaveTileData();
            }
        }

        public SHUnit UnitToDeploy
        {
            get
            {
                AssertTileData();
                return TileData.UnitToDeploy;
            }
            set
            {
                AssertTileData();
                TileData.UnitToDeploy = value;
                SaveTileData();
            }
        }

        public bool Obstructed
        {
            get
            {
                AssertTileData();
                return TileData.Obstructed;
            }
            set
            {
                AssertTileData();
                TileData.Obstructed = value;
                SaveTileData();
            }
        }

        #endregion

        #region Model (2D-representation) variables

        /// <summary>
        /// Each of these properties stores its value in a plain field rather than in the tile data,
        /// so SaveTileData does not persist it.
        /// </summary>
        public ZoneTile ZoneTile { get; set; }

        public bool IsGame
        {
            get { return isGame; }
            set { isGame = value; }
        }

        public bool IsAirDuct
        {
            get { return isAirDuct; }
            set { isAirDuct = value; }
        }

        public bool Flamed
        {
            get { return flamed; }
        }

        public int FlamedById
        {
            get
            {
                AssertTileData();
                return TileData.FlamedById;
            }
        }

        public void SetTileFlamed(FlameType flameType, int flamedById)
        {
            if (flamed)
            {
                return;
            }
            
            AssertTileData();
            TileData.Flamed = true;
            TileData.FlameType = flameType;
            TileData.FlamedById = flamedById;
            SaveTileData();
        }

        public bool IsExitZone
        {
            get { return isExitZone; }
            set { isExitZone = value; }
        }

        /// <summary>
        /// Returns null when no GameManager instance exists, for example when the model runs
        /// without a scene. Otherwise the grid view is looked up by this tile's Id.
        /// </summary>
        public GridTile View
        {
            get
            {
                if(GameManager.Instance == null)
                    return null;
                
                return GameManager.Instance.Grid.GetTile(Id);
            }
        }

        public List<TileWall> Walls
        {
            get
            {
                return walls;
            }
        }

        /// <summary>
        /// Returns null when the base occupant is not an SHUnit.
        /// </summary>
        public SHUnit Unit
        {
            get
            {
                return base.Unit as SHUnit;
            }
        }

        /// <summary>
        /// Adapter for the base-class signature. A non-SHTileModel destination becomes null, and
        /// the integer flags are cast to TileAccessFlags.
        /// </summary>
        public override bool IsAccessible(TileModel dest, int accessFlags)
        {
            SHTileModel shDest = dest as SHTileModel;
            TileAccessFlags accessFlagsEnum = (TileAccessFlags) accessFlags;
            return IsAccessible(shDest, accessFlagsEnum);
        }

        /// <summary>
        /// Checks run in a fixed order, and the first failing rule returns false. Same-tile and
        /// ladder moves return true before the distance check, so a ladder link is accessible even
        /// though it lies on another floor at any grid offset. Adjacent straight moves need both
        /// facing walls passable. Diagonal moves go through the corner rules.
        /// </summary>
        public bool IsAccessible(SHTileModel destTile, TileAccessFlags access)
        {
            if (!destTile.isGame || !isGame)
            {
                return false;
            }

            if (destTile.Obstructed || Obstructed)
            {
                return false;
            }
            
            bool testFlame = ((access & TileAccessFlags.TestFlame) == TileAccessFlags.TestFlame);
            bool testUnits = ((access & TileAccessFlags.TestUnits) == TileAccessFlags.TestUnits);
            bool testObjects = ((access & TileAccessFlags.TestObjects) == TileAccessFlags.TestObjects);
            bool testDoors = ((access & TileAccessFlags.TestDoors) == TileAccessFlags.TestDoors);
            
            // A flame only blocks entry from an unflamed tile, so a unit already standing in flame
            // may move on through flamed tiles.
            if (testFlame && destTile.flamed && !Flamed)
            {
                return false;
            }

            if (testDoors && destTile.moveBlockedByDoor)
            {
                return false;
            }
            
            if (testObjects && destTile.moveBlockedByObject)
            {
                return false;
            }

            // While the current player's faction is Faction1, only a destination unit that is not
            // Hidden blocks the move. For any other faction, any occupant blocks.
            if (testUnits && SHModel.Instance.TurnControllerInstance.GetCurrentPlayer().Faction == UnitFaction.Faction1)
            {
                if (destTile.Unit != null && destTile.Unit.Visibility != UnitVisibility.Hidden)
                {
                    return false;
                }
            }
            else if (testUnits && !destTile.IsEmpty())
            {
                return false;
            }

            // Offsets from this tile: a positive iDif means the destination lies south, a positive
            // jDif means it lies east, going by GetTileThroughWall.
            int iDif = destTile.IPos - iPos;
            int jDif = destTile.JPos - jPos;

            if (destTile == this)
            {
                return true;
            }

            if (IsLadder(destTile))
            {
                return true;
            }

            if (Math.Abs(iDif) > 1 || Math.Abs(jDif) > 1)
            {
                return false;
            }

            if (iDif == 0 || jDif == 0)
            {
                // Both sides are checked because either tile's own wall can close the shared edge.
                return (!GetWallLocked(destTile) && !destTile.GetWallLocked(this));
            }
            
            // Reached only for the four diagonal neighbours, since same-tile, ladder, far and
            // straight cases have already returned.
            return TestCornerTilesAccess(this, destTile, access, null);
        }

        /// <summary>
        /// Decides whether this tile blocks sight, for the corner tests and for callers. Air ducts
        /// and object-blocked tiles always block. Flame blocks only when TestFlame is set and the
        /// flame type is not AcidMaw. A unit blocks only when TestUnits is set, it is not
        /// ignoreUnit, and it is conscious or dormant.
        /// </summary>
        public bool IsBlockedForLoS(TileAccessFlags access, SHUnit ignoreUnit)
        {
            if (isAirDuct)
            {
                return true;
            }
            
            bool testFlame = ((access & TileAccessFlags.TestFlame) == TileAccessFlags.TestFlame);
            bool testUnits = ((access & TileAccessFlags.TestUnits) == TileAccessFlags.TestUnits);

            if (losBlockedByObject || (testFlame && Flamed && FlameType != FlameType.AcidMaw ))
            {
                return true;
            }

            if (testUnits && !IsEmpty(ignoreUnit))
            {
                // Unit is not null here, because IsEmpty(ignoreUnit) returned false, so the tile
                // holds a unit other than ignoreUnit.
                if (Unit.Conscious || Unit.Dormant)
                {
                    return true;
                }
            }

            return false;
        }

        public SHUnit ObjectUnit
        {
            get
            {
                return objectUnit;
            }
        }

        /// <summary>
        /// Returns null unless there is an object unit, it has a logic object, and that logic
        /// object reports itself attackable when asked with a null argument.
        /// </summary>
        public SHUnit AttackableObjectUnit
        {
            get
            {
                var unit = objectUnit;
                if (unit == null)
                {
                    return null;
                }

                var logicObject = unit.LogicObject;
                if (logicObject == null)
                {
                    return null;
                }

                var attackable = logicObject.IsAttackable(null);
                if (!attackable)
                {
                    return null;
                }

                return unit;
            }
        }

        public int Floor
        {
            get
            {
                return floor;
            }
            set
            {
                floor = value;
            }
        }

        /// <summary>
        /// Estimates a path across floors as the distance from tile1 to its closest ladder plus the
        /// distance from that ladder's linked tile (UpTile first, else DownTile) to tile2. If tile1
        /// is itself a ladder, the first part is 0. If the linked tile is tile2, the second part is
        /// 0. Example: ladder 4 away, its upper end 3 from tile2, gives 7.
        /// </summary>
        public static double GetDifferentFloorTilesDistance(SHTileModel tile1, SHTileModel tile2)
        {
            double closestLadderDistance;
            SHTileModel closestLadder = GetClosestLadder(tile1, out closestLadderDistance);

            double ladderFloorDistance = 0;

            SHTileModel ladderTile = closestLadder.UpTile ?? closestLadder.DownTile;
            if (ladderTile.Id != tile2.Id)
            {
                ladderFloorDistance = GridModel.SquarePointDistance(ladderTile, tile2);
            }

            double distance = closestLadderDistance + ladderFloorDistance;
            
            return distance;
        }

        /// <summary>
        /// Builds an Id lookup; when two tiles share an Id, the later one in enumeration order
        /// replaces the earlier.
        /// </summary>
        public static Dictionary<int, SHTileModel> GetTileIdDictionary(ICollection<SHTileModel> tiles)
        {
            Dictionary<int, SHTileModel> dict = new Dictionary<int, SHTileModel>();
            foreach (var tile in tiles)
            {
                dict[tile.Id] = tile;
            }
            return dict;
        }

        /// <summary>
        /// Returns the tile itself with distance 0 when it is a ladder. Otherwise it scans every
        /// grid tile, skipping tile's own Id, and keeps the ladder with the strictly smallest
        /// SquarePointDistance, so on ties the earlier tile in grid order wins. It returns null,
        /// with distance left at Double.MaxValue, when no other ladder exists.
        /// </summary>
        static SHTileModel GetClosestLadder(SHTileModel tile, out double distance)
        {
            distance = 0;

            if (tile.IsLadder())
            {
                return tile;
            }

            distance = Double.MaxValue;
            SHTileModel closestLadder = null;
            
            List<TileModel> tiles = SHModel.Instance.Grid.Tiles;
            int count = tiles.Count;
            for (int index = 0; index < count; ++index)
            {
                // The cast assumes every tile in the grid list is an SHTileModel; any other type
                // would throw here.
                SHTileModel tileInsideLoop = (SHTileModel) tiles[index];
                if (tileInsideLoop.Id == tile.Id)
                {
                    continue;
                }

                if (tileInsideLoop.IsLadder())
                {
                    double tilesDistance = GridModel.SquarePointDistance(tileInsideLoop, tile);
                    if (tilesDistance < distance)
                    {
                        distance = tilesDistance;
                        closestLadder = tileInsideLoop;
                    }
                }
            }

            return closestLadder;
        }

        #endregion

        #region Ladders

        public SHTileModel DownTile
        {
            get
            {
                return downTile;
            }
            set
            {
                downTile = value;
            }
        }

        public SHTileModel UpTile
        {
            get
            {
                return upTile;
            }
            set
            {
                upTile = value;
            }
        }

        /// <summary>
        /// Any tile with an up or down link is treated as a ladder end.
        /// </summary>
        public bool IsLadder()
        {
            return upTile != null || downTile != null;
        }

        /// <summary>
        /// Reference comparison, so only the exact linked tile objects match. A null destTile also
        /// matches when a link is unset.
        /// </summary>
        public bool IsLadder(SHTileModel destTile)
        {
            return (upTile == destTile || downTile == destTile);
        }

        #endregion

        #region Sniper Zones

        /// <summary>
        /// Rejects, with a logged error and no change, a tile that already holds an object unit and
        /// a unit that is not flagged as an object unit. On success it stores the unit, points the
        /// unit at this tile's Id, and recomputes the movement and LoS blocks so the new object
        /// takes effect.
        /// </summary>
        public void PoseObjectUnit(SHUnit unit)
        {
            if (this.objectUnit != null)
            {
                Debug.LogError("This tile (" + Dump() + ") already have object unit: " + this.objectUnit.Dump());
                return;
            }

            if (!unit.ObjectUnit)
            {
                Debug.LogError("This unit is not an object unit: " + unit.Dump());
                return;
            }

            this.objectUnit = unit;
            unit.SetTileId(Id);

            RecalculateObjectBlocks();
        }

        /// <summary>
        /// Only the object unit this tile currently holds can be removed; the unit's tile id is
        /// reset to -1 and the blocks are recomputed without it.
        /// </summary>
        public void RemoveObjectUnit(SHUnit unit)
        {
            if (this.objectUnit != unit)
            {
                Debug.LogError("This tile (" + Dump() + ") doesn't have this object unit: " + unit.Dump());
                return;
            }

            this.objectUnit = null;
            unit.SetTileId(-1);
            RecalculateObjectBlocks();
        }

        /// <summary>
        /// Clear the flame state of the tile and unjams the doors around that tile
        /// </summary>
        public void ClearFlamedState()
        {
            // Resets only the Flamed flag (saved through the setter); FlameType and FlamedById
            // keep their last values.
            flamed = false;
            // Every door on a neighbouring tile whose direction lies along the axis toward that
            // neighbour is unjammed.
            List<SHDoor> doors = GetAdjoiningDoors();
            foreach (var door in doors)
            {
                door.UnjamFlame();
            }
        }
        #endregion
        
        #region Zones

        /// <summary>
        /// Returns the first zone, in insertion order, that is of type T, or null.
        /// </summary>
        public T GetZone<T>() where T : ZoneEntity
        {
            foreach (var zone in zones)
            {
                T t = zone as T;
                if (t != null)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first zone whose AI type is anything other than None, or null.
        /// </summary>
        public ZoneEntity GetAIZone()
        {
            foreach (var zone in zones)
            {
                if (zone.AIType != Game.AI.AIZoneType.None)
                {
                    return zone;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Starts from the base computation and only adds blocks on top of it. An object unit
        /// contributes its own movement and LoS flags, a tile hit by the active fire wall blocks
        /// both, and an obstructed tile also blocks movement.
        /// </summary>
        public override void RecalculateObjectBlocks()
        {
            base.RecalculateObjectBlocks();
            if (ObjectUnit != null)
            {
                moveBlockedByObject |= ObjectUnit.BlockMovement;
                losBlockedByObject |= ObjectUnit.BlockLoS;
            }

            FireWallObject fireWall = SHModel.Instance.FireWall;
            if (fireWall != null && fireWall.IsTileAffected(this))
            {
                moveBlockedByObject = true;
                losBlockedByObject = true;
            }

            moveBlockedByObject |= (Obstructed);
        }

        /// <summary>
        /// A shot through wall wallNum is blocked if this tile's wall blocks shots, if there is no
        /// tile beyond it, or if the neighbour's wall facing back toward this tile blocks shots.
        /// </summary>
        public override bool TestWall(int wallNum)
        {
            bool shotBlocked = GetWall(wallNum).IsShotBlocker();

            SHTileModel tile = GetTileThroughWall(wallNum);
            // tile.GetWallNumber(this) gives the neighbour's wall that faces this tile, the
            // opposite of wallNum.
            shotBlocked = shotBlocked || tile == null || tile.GetWall(tile.GetWallNumber(this)).IsShotBlocker();

            return shotBlocked;
        }

        public bool HasDoor()
        {
            SHDoor door = GetLevelObject<SHDoor>();
            return door != null;
        }

        public SHDoor GetDoor()
        {
            return GetLevelObject<SHDoor>();
        }

        public TileWall GetWall(int num)
        {
            return walls[num];
        }

        /// <summary>
        /// For each direction except None, it looks at the neighbouring tile's door. The door
        /// counts only when it faces along that direction or its opposite, and missing tiles and
        /// tiles without doors are skipped. The result can be empty.
        /// </summary>
        public List<SHDoor> GetAdjoiningDoors()
        {
            List<SHDoor> doors = new List<SHDoor>();

            foreach (UnitDirections dir in Enum.GetValues(typeof(UnitDirections)))
            {
                if (dir == UnitDirections.None)
                {
                    continue;
                }

                SHTileModel tile = GetTileInDirection(dir);
                if (tile == null)
                {
                    continue;
                }

                SHDoor door = tile.GetDoor();
                if (door == null)
                {
                    continue;
                }

                if (door.Direction == dir || door.Direction == GetOppositeDirection(dir))
                {
                    doors.Add(door);
                }
            }

            return doors;
        }

        /// <summary>
        /// Checks the eight grid neighbours plus the ladder links, adding each link only if it is
        /// not already listed. A tile counts if its unit belongs to faction and IsAccessible with
        /// no optional tests allows the step, so walls, corners, obstruction and game flags still
        /// apply.
        /// </summary>
        public bool IsAdjacentToUnit(UnitFaction faction)
        {
            ArrayList neighbors = GetNeighbours();

            if (UpTile != null && !neighbors.Contains(UpTile))
            {
                neighbors.Add(UpTile);
            }
            if (DownTile != null && !neighbors.Contains(DownTile))
            {
                neighbors.Add(DownTile);
            }

            foreach (SHTileModel tile in neighbors)
            {
                if (!tile.IsEmpty() && tile.Unit.Faction == faction && IsAccessible(tile, TileAccessFlags.None))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// With a null ignoreUnit this is the plain base test. Otherwise a tile whose only occupant
        /// is ignoreUnit also counts as empty.
        /// </summary>
        public bool IsEmpty(SHUnit ignoreUnit)
        {
            if (ignoreUnit == null)
            {
                return base.IsEmpty();
            }

            if (!base.IsEmpty())
            {
                SHUnit unit = Unit;
                if (unit == ignoreUnit)
                {
                    return true;
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// True as soon as any covering zone restricts shots into this tile with the given weapon;
        /// false with no zones.
        /// </summary>
        public bool IsRestrictedForShotsIn(SHWeapon weapon)
        {
            foreach (ZoneEntity sniperZone in zones)
            {
                if (sniperZone.IsRestrictedForShotsIn(weapon))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any covering zone restricts shots out of this tile with the given
        /// weapon; false with no zones.
        /// </summary>
        public bool IsRestrictedForShotsOut(SHWeapon weapon)
        {
            foreach (ZoneEntity sniperZone in zones)
            {
                if (sniperZone.IsRestrictedForShotsOut(weapon))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any covering zone allows this weapon to fire at this tile while it is
        /// empty; false with no zones.
        /// </summary>
        public bool IsEmptyTileShotsAllowed(SHWeapon weapon)
        {
            foreach (ZoneEntity sniperZone in zones)
            {
                if (sniperZone.IsEmptyTileShotsAllowed(weapon))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when any covering zone allows sample extraction.
        /// </summary>
        public bool IsExtractionZone()
        {
            foreach (var zone in zones)
            {
                if (zone.CanExtractSample)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A unit can be placed only on an empty tile that is not flamed and is not blocked for
        /// movement by an object or a door.
        /// </summary>
        public bool CanPlaceUnit()
        {
            return IsEmpty() && !Flamed && !MoveBlockedByObject && !MoveBlockedByDoor;
        }

        /// <summary>
        /// An object unit always forbids placement, and an air duct otherwise always allows it.
        /// Other tiles are refused when their Id is a key in marineLosTiles or when a Faction1 unit
        /// is reachable next to them. Occupancy by a unit is not checked here.
        /// </summary>
        public bool CanPlaceBlip(Dictionary<int, SHTileModel> marineLosTiles)
        {
            if (ObjectUnit != null)
            {
                return false;
            }
            
            if (isAirDuct)
            {
                return true;
            }
            
            SHTileModel tile;
            if (marineLosTiles.TryGetValue(Id, out tile))
            {
                return false;
            }
            if (IsAdjacentToUnit(UnitFaction.Faction1))
            {
                return false;
            }
            return true;
        }

        public void AddZone(ZoneEntity zone)
        {
            if (!zones.Contains(zone))
            {
                // The cost factor only grows. Example: adding zones with factors 2 and then 3
                // leaves 3, and adding a factor-1 zone afterwards keeps it at 3.
                moveCostFactor = Math.Max(moveCostFactor, zone.MoveCostFactor);
                zones.Add(zone);
            }
        }

        #region Directions and angles

        /// <summary>
        /// Picks the wall facing destTile, with the column offset taking priority. With the same
        /// column it returns 2 (south) for a larger i and otherwise 0 (north), including for the
        /// same tile. With any column change it returns 1 (east) or 3 (west), even for diagonals.
        /// </summary>
        public int GetWallNumber(SHTileModel destTile)
        {
            int iDif = destTile.IPos - iPos;
            int jDif = destTile.JPos - jPos;
            int num = 0;
            if (jDif == 0)
            {
                if (iDif > 0)
                {
                    num = 2;
                }
                else
                {
                    num = 0;
                }
            }
            else if (jDif > 0)
            {
                num = 1;
            }
            else
            {
                num = 3;
            }
            return num;
        }

        /// <summary>
        /// Measures degrees from the +j (east) axis, increasing toward +i (south): east 0, south
        /// 90, west 180, north 270, and the same tile gives 0. Each quadrant uses
        /// atan(|iDif|/|jDif|). Example: iDif = -1, jDif = 2 gives 360 - 26.57 = 333.43.
        /// </summary>
        public double GetAngleTo(SHTileModel tile)
        {
            int iDif = tile.IPos - iPos;
            int jDif = tile.JPos - jPos;
            if (iDif == 0 && jDif == 0)
            {
                return 0;
            }

            if (iDif == 0)
            {
                if (jDif > 0)
                {
                    return 0;
                }
                else
                {
                    return 180;
                }
            }

            if (jDif == 0)
            {
                if (iDif > 0)
                {
                    return 90;
                }
                else
                {
                    return 270;
                }
            }

            double specCel = (double) Math.Abs(iDif)/Convert.ToDouble(Math.Abs(jDif));

            // 180/pi, converting Math.Atan's radians to degrees.
            double DEGREE = 57.2957795130823209;

            if (iDif > 0 && jDif > 0)
            {
                return Math.Atan(specCel)*DEGREE;
            }
            if (iDif > 0 && jDif < 0)
            {
                return 180 - Math.Atan(specCel)*DEGREE;
            }
            if (iDif < 0 && jDif < 0)
            {
                return Math.Atan(specCel)*DEGREE + 180;
            }
            else
            {
                return 360 - Math.Atan(specCel)*DEGREE;
            }
        }

        /// <summary>
        /// Plain integer difference of the two enum values; None is rejected with an exception, and
        /// no wrap-around is applied.
        /// </summary>
        public static int GetDirectionDifference(UnitDirections dir1, UnitDirections dir2)
        {
            if (dir1 == UnitDirections.None || dir2 == UnitDirections.None)
            {
                throw new Exception("NONE direction passed!");
            }

            int res = ((int) dir1) - ((int) dir2);
            return res;
        }

        /// <summary>
        /// Adds dif to the direction's integer value and corrects once by 4, so only results from
        /// -4 to 7 land back in 0..3. Example: value 3 plus 2 is 5, which becomes 1.
        /// </summary>
        public static UnitDirections AppendDirection(UnitDirections oldDir, int dif)
        {
            int newDir = ((int)oldDir) + dif;
            if (newDir > 3)
            {
                newDir -= 4;
            }
            else if (newDir < 0)
            {
                newDir += 4;
            }

            return (UnitDirections) newDir;
        }

        /// <summary>
        /// Same angle convention as GetAngleTo, but the caller passes in the absolute offsets and
        /// the maths uses float.
        /// </summary>
        static float GetAngleToFast(int idif, int jdif, int idifAbs, int jdifAbs)
        {
            if (idif == 0 && jdif == 0)
            {
                return 0;
            }

            if (idif == 0)
            {
                if (jdif > 0)
                {
                    return 0;
                }
                else
                {
                    return 180;
                }
            }

            if (jdif == 0)
            {
                if (idif > 0)
                {
                    return 90;
                }
                else
                {
                    return 270;
                }
            }

            double specCel = (float)idifAbs / (jdifAbs);

            const float DEGREE = 57.2957795130823209f;

            if (idif > 0 && jdif > 0)
            {
                return (float)Math.Atan(specCel) * DEGREE;
            }
            if (idif > 0 && jdif < 0)
            {
                return 180 - (float)Math.Atan(specCel) * DEGREE;
            }
            if (idif < 0 && jdif < 0)
            {
                return (float)Math.Atan(specCel) * DEGREE + 180;
            }
            else
            {
                return 360 - (float)Math.Atan(specCel) * DEGREE;
            }
        }

        /// <summary>
        /// Returns all grid tiles other than this one within range along each axis (a square, not a
        /// circle) whose angle, by GetAngleTo's convention, falls between turnAngle+startAngle and
        /// turnAngle+endAngle. Each bound is wrapped once into 0..360. Example: turnAngle 0 with
        /// -45..45 gives 315..45, which is treated as wrapping past 0.
        /// </summary>
        public List<SHTileModel> GetTilesInSector(SHModel model, float startAngle, float endAngle, int range, float turnAngle)
        {
            List<TileModel> tiles = model.Grid.Tiles;
            int count = tiles.Count;
            const float DEGREE = 57.2957795130823209f;

            int idif, jdif, idifAbs = 0, jdifAbs = 0;
            float angle = 0;

            float minAngle, maxAngle;

            List<SHTileModel> tilesInSector = new List<SHTileModel>(count);

            for (int index = 0; index < count; ++index)
            {
                SHTileModel tile = (SHTileModel) tiles[index];

                if (tile == this)
                {
                    continue;
                }

                idif = tile.IPos - iPos;
                idifAbs = Math.Abs(idif);

                // The cheap per-axis range check runs before any angle maths, so distant tiles are
                // skipped early.
                if (idifAbs > range)
                {
                    continue;
                }
                
                jdif = tile.JPos - jPos;
                jdifAbs = Math.Abs(jdif);

                if (jdifAbs > range)
                {
                    continue;
                }

                if (idif == 0 && jdif == 0)
                {
                    angle = 0;
                }
                else
                {
                    bool hit = false;
                    if (idif == 0)
                    {
                        if (jdif > 0)
                        {
                            angle = 0;
                        }
                        else
                        {
                            angle = 180;
                        }

                        hit = true;
                    }

                    if (jdif == 0)
                    {
                        if (idif > 0)
                        {
                            angle = 90;
                        }
                        else
                        {
                            angle = 270;
                        }

                        hit = true;
                    }

                    if (!hit)
                    {
                        double specCel = (float) idifAbs/jdifAbs;

                        if (idif > 0 && jdif > 0)
                        {
                            angle = (float) Math.Atan(specCel)*DEGREE;
                        }
                        else if (idif > 0 && jdif < 0)
                        {
                            angle = 180 - (float) Math.Atan(specCel)*DEGREE;
                        }
                        else if (idif < 0 && jdif < 0)
                        {
                            angle = (float) Math.Atan(specCel)*DEGREE + 180;
                        }
                        else
                        {
                            angle = 360 - (float) Math.Atan(specCel)*DEGREE;
                        }
                    }
                }

                float startAngle1 = turnAngle + startAngle;
                if (startAngle1 > 360)
                {
                    startAngle1 -= 360;
                }
                else if (startAngle1 < 0)
                {
                    startAngle1 += 360;
                }

                float angle20 = turnAngle + endAngle;
                if (angle20 > 360)
                {
                    angle20 -= 360;
                }
                else if (angle20 < 0)
                {
                    angle20 += 360;
                }

                minAngle = startAngle1;
                maxAngle = angle20;

                // The wrap case is recognised only when the start bound is at least 270 and the
                // end bound at most 90; the tile must then be above the start or below the end.
                if (minAngle >= 270 && maxAngle <= 90)
                {
                    if ((angle >= minAngle) || (angle <= maxAngle))
                    {
                        tilesInSector.Add(tile);
                    }
                }
                else if (angle >= minAngle && angle <= maxAngle)
                {
                    tilesInSector.Add(tile);
                }
            }
            return tilesInSector;
        }

        /// <summary>
        /// Builds a 90-degree sector, 45 degrees either side of the angle GetDirectionAngle gives
        /// for dir, using the global model.
        /// </summary>
        public List<SHTileModel> GetTilesInSector(int range, UnitDirections dir)
        {
            double angle = GetDirectionAngle(dir);
            return GetTilesInSector(SHModel.Instance, -45, 45, range, (float)angle);
        }

        /// <summary>
        /// Same 90-degree sector as GetTilesInSector(range, dir), but without a range limit and for
        /// a single tile.
        /// </summary>
        public bool IsTileInSector(SHTileModel tile, UnitDirections dir)
        {
            double angle = GetDirectionAngle(dir);
            return IsTileInSector(tile, -45, 45, (float)angle);
        }

        /// <summary>
        /// The tile itself always counts as inside. Otherwise the tile's angle is compared against
        /// the wrapped bounds with the same rule GetTilesInSector uses.
        /// </summary>
        public bool IsTileInSector(SHTileModel tile, float startAngle, float endAngle, float turnAngle)
        {
            if (tile == this)
            {
                return true;
            }

            float tileAngle = (float)GetAngleTo(tile);

            float minAngle = SumAngles(turnAngle, startAngle);
            float maxAngle = SumAngles(turnAngle, endAngle);
            return AngleInSector(minAngle, maxAngle, tileAngle);
        }

        /// <summary>
        /// Applies a single 360 correction, so only sums from -360 to 720 end up in 0..360; a sum
        /// of exactly 360 stays 360.
        /// </summary>
        private static float SumAngles(float a1, float a2)
        {
            float res = a1 + a2;
            if (res > 360)
            {
                res -= 360;
            }
            else if (res < 0)
            {
                res += 360;
            }

            return res;
        }

        /// <summary>
        /// Returns the two directions at right angles to dir, or an empty list for None.
        /// </summary>
        public static List<UnitDirections> GetPerpDirections(UnitDirections dir)
        {
            if (dir == UnitDirections.None)
            {
                return new List<UnitDirections>();
            }

            if (dir == UnitDirections.North || dir == UnitDirections.South)
            {
                return new List<UnitDirections> {UnitDirections.East, UnitDirections.West};
            }
            return new List<UnitDirections> {UnitDirections.North, UnitDirections.South};
        }

        #endregion

        /// <summary>
        /// Chebyshev distance, where diagonal steps cost 1; a ladder link also counts as 1.
        /// Example: (0,0) to (3,1) gives 3.
        /// </summary>
        public override int GetBoxDistance(TileModel t)
        {
            SHTileModel tile = t as SHTileModel;
            if (IsLadder(tile))
            {
                return 1;
            }
            int iDist = Math.Abs(tile.IPos - IPos);
            int jDist = Math.Abs(tile.JPos - JPos);
            return Math.Max(iDist, jDist);
        }

        /// <summary>
        /// Euclidean distance over grid offsets, with no ladder special case. Example: offsets 3
        /// and 4 give 5.
        /// </summary>
        public override double GetRealDistance(TileModel t)
        {
            int idif = t.IPos - iPos;
            int jdif = t.JPos - jPos;
            return Math.Sqrt(idif * idif + jdif * jdif);
        }

        /// <summary>
        /// Rules for a diagonal step or sight line between tile1 and tile2. Corner walls are each
        /// tile's two walls facing the other, and a wall counts when either side of that edge is
        /// locked. The step fails if either tile has both corner walls closed, or if the two single
        /// closed walls are opposite and so form one straight wall across the corner. Otherwise a
        /// corner tile must stay open.
        /// </summary>
        public static bool TestCornerTilesAccess(SHTileModel tile1, SHTileModel tile2, TileAccessFlags flags, SHUnit ignoreUnit)
        {
            int[] cornerWallNumbers1 = tile1.GetCornerWallNumbers(tile2);
            int[] cornerWallNumbers2 = tile2.GetCornerWallNumbers(tile1);

            bool bothWallsEnabled1;
            int lastWallEnabled1;
            tile1.TestCornerWalls(cornerWallNumbers1, out bothWallsEnabled1, out lastWallEnabled1);
            if (bothWallsEnabled1)
            {
                return false;
            }

            bool bothWallsEnabled2;
            int lastWallEnabled2;
            tile2.TestCornerWalls(cornerWallNumbers2, out bothWallsEnabled2, out lastWallEnabled2);
            if (bothWallsEnabled2)
            {
                return false;
            }

            // Opposite wall numbers, for example tile1's east (1) and tile2's west (3), lie on the
            // same grid line, so together they seal the corner.
            if (lastWallEnabled1 != -1 && lastWallEnabled2 != -1 &&
                lastWallEnabled2 == GetOppositeWallNumber(lastWallEnabled1))
            {
                return false;
            }

            if (lastWallEnabled1 != -1 && lastWallEnabled2 == -1)
            {
                // Only tile1 has a closed wall, so the path must pass the corner tile behind
                // tile1's other, open corner wall, which must not block sight.
                SHTileModel tile = tile1.GetTileThroughWall(GetOtherCornerWall(cornerWallNumbers1, lastWallEnabled1));
                if (tile.IsBlockedForLoS(flags, ignoreUnit))
                {
                    return false;
                }
            }
            else if (lastWallEnabled1 == -1 && lastWallEnabled2 != -1)
            {
                // Mirror of the case above, taking the open corner tile from tile2's side.
                SHTileModel tile = tile2.GetTileThroughWall(GetOtherCornerWall(cornerWallNumbers2, lastWallEnabled2));
                if (tile.IsBlockedForLoS(flags, ignoreUnit))
                {
                    return false;
                }
            }
            else if (lastWallEnabled1 != -1 && lastWallEnabled2 != -1)
            {
                // Both tiles have one closed wall that do not line up; the open corner tile is
                // taken from tile1's side.
                SHTileModel tile = tile1.GetTileThroughWall(GetOtherCornerWall(cornerWallNumbers1, lastWallEnabled1));
                if (tile.IsBlockedForLoS(flags, ignoreUnit))
                {
                    return false;
                }
            }
            else
            {
                // With no corner walls, the step fails only if both corner tiles are closed,
                // meaning each is LoS-blocked, obstructed or outside the game. Example: from (0,0)
                // to (1,1), the tiles (0,1) and (1,0) are checked.
                var bothTilesObstructed = true;

                foreach (var num in cornerWallNumbers1)
                {
                    SHTileModel tile3 = tile1.GetTileThroughWall(num);

                    if (!tile3.IsBlockedForLoS(flags, ignoreUnit) && !tile3.Obstructed && tile3.IsGame)
                    {
                        bothTilesObstructed = false;
                    }
                }

                if (bothTilesObstructed)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Steps one tile across the numbered wall (0: i-1, 1: j+1, 2: i+1, otherwise j-1) and
        /// looks the result up in the global model; callers such as TestWall treat a null result as
        /// no tile.
        /// </summary>
        SHTileModel GetTileThroughWall(int wallNum)
        {
            int ni = iPos;
            int nj = jPos;

            if (wallNum == 0)
            {
                ni--;
            }
            else if (wallNum == 1)
            {
                nj++;
            }
            else if (wallNum == 2)
            {
                ni++;
            }
            else
            {
                nj--;
            }

            SHTileModel testTile = SHModel.Instance.GetTile(ni, nj);
            return testTile;
        }

        /// <summary>
        /// Returns the wall on the neighbour's side of the shared edge, or null when there is no
        /// neighbour.
        /// </summary>
        TileWall GetAdjoiningWall(int num)
        {
            SHTileModel tile = GetTileThroughWall(num);
            if (tile == null)
            {
                return null;
            }

            return tile.GetWall(GetOppositeWallNumber(num));
        }

        /// <summary>
        /// A wall is locked when it is not passable; indexes run from 0 to 3.
        /// </summary>
        bool GetWallLocked(int num)
        {
            return !walls[num].IsPassable();
        }

        bool GetWallLocked(SHTileModel tile)
        {
            return GetWallLocked(GetWallNumber(tile));
        }

        /// <summary>
        /// An edge with no tile beyond it counts as not locked on that side.
        /// </summary>
        bool GetAdjoiningWallLocked(int num)
        {
            SHTileModel tile = GetTileThroughWall(num);
            if (tile == null)
            {
                return false;
            }

            return tile.GetWallLocked(GetOppositeWallNumber(num));
        }

        /// <summary>
        /// An edge counts as closed when the wall on either side of it is locked.
        /// </summary>
        public bool IsWallEnabled(int num)
        {
            return GetWallLocked(num) || GetAdjoiningWallLocked(num);
        }

        /// <summary>
        /// Sets bothWallsEnabled only when every listed wall is closed, and lastWallEnabled to the
        /// last closed wall in list order, or -1 if none. With two closed walls, callers rely on
        /// bothWallsEnabled rather than on the index.
        /// </summary>
        void TestCornerWalls(int[] numbers, out bool bothWallsEnabled, out int lastWallEnabled)
        {
            lastWallEnabled = -1;
            bothWallsEnabled = true;

            foreach (int num in numbers)
            {
                if (IsWallEnabled(num))
                {
                    lastWallEnabled = num;
                }
                else
                {
                    bothWallsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Returns the pair of walls facing a diagonal destination, for example {1, 2} (east,
        /// south) for a tile to the south-east; straight or same-tile offsets give an empty array.
        /// </summary>
        int[] GetCornerWallNumbers(SHTileModel destTile)
        {
            int iDif = destTile.IPos - iPos;
            int jDif = destTile.JPos - jPos;

            int[] numbers = new int[0];

            if (iDif > 0 && jDif > 0)
            {
                numbers = new [] {1, 2};
            }
            else if (iDif > 0 && jDif < 0)
            {
                numbers = new [] { 2, 3 };
            }
            else if (iDif < 0 && jDif < 0)
            {
                numbers = new [] { 0, 3 };
            }
            else if (iDif < 0 && jDif > 0)
            {
                numbers = new[] { 0, 1 };
            }

            return numbers;
        }

        /// <summary>
        /// Returns the first entry that differs from num, or -1 if there is none.
        /// </summary>
        static int GetOtherCornerWall(int[] numbers, int num)
        {
            foreach (int number in numbers)
            {
                if (number != num)
                {
                    return number;
                }
            }

            return -1;
        }

        #region Comparer

        /// <summary>
        /// Compares tiles by Id alone, so distinct objects for the same grid tile are treated as
        /// equal in hashed collections. A null equals only another null.
        /// </summary>
        public class SHTileModelComparer : IEqualityComparer<SHTileModel>
        {
            public bool Equals(SHTileModel x, SHTileModel y)
            {
                if (x == null || y == null)
                {
                    return x == y;
                }
                return x.Id == y.Id;
            }

            public int GetHashCode(SHTileModel tile)
            {
                return tile.Id;
            }
        }

        #endregion

        #region Directions
        
        /// <summary>
        /// Returns the tile one step from here in the direction GetDirection reports for tile.
        /// </summary>
        public SHTileModel GetNeighbourTo(SHTileModel tile)
        {
            UnitDirections dir = GetDirection(tile);
            return GetTileInDirection(dir);
        }

        /// <summary>
        /// The step offsets come from GridLogic for dir; the lookup in the global model returns its
        /// own result at the grid edge.
        /// </summary>
        public SHTileModel GetTileInDirection(UnitDirections dir)
        {
            int iStep, jStep;
            GridLogic.GetStepInDirection(dir, out iStep, out jStep);
            return SHModel.Instance.GetTile(iPos + iStep, jPos + jStep);
        }
        
        /// <summary>
        /// The eight compass directions map to fixed offsets, with north at i-1 and east at j+1.
        /// Any other value returns this tile itself.
        /// </summary>
        public SHTileModel GetTileInDirection8(UnitDirections8 dir)
        {
            var model = SHModel.Instance;
            
            switch (dir)
            {
                case UnitDirections8.North:
                    return model.GetTile(iPos-1, jPos);
                
                case UnitDirections8.South:
                    return model.GetTile(iPos+1, jPos);
                
                case UnitDirections8.East:
                    return model.GetTile(iPos, jPos+1);
                
                case UnitDirections8.West:
                    return model.GetTile(iPos, jPos-1);
                
                case UnitDirections8.NE:
                    return model.GetTile(iPos-1, jPos+1);
                
                case UnitDirections8.NW:
                    return model.GetTile(iPos-1, jPos-1);
                
                case UnitDirections8.SE:
                    return model.GetTile(iPos+1, jPos+1);
                
                case UnitDirections8.SW:
                    return model.GetTile(iPos+1, jPos-1);
                
                default:
                    return this;
            }
        }

        /// <summary>
        /// For None it returns this tile; otherwise it returns the neighbour in the direction
        /// TurnLeft gives for dir.
        /// </summary>
        public SHTileModel GetLeftTile(UnitDirections dir)
        {
            if (dir == UnitDirections.None)
            {
                return this;
            }

            UnitDirections newDir = TurnLeft(dir);
            return GetTileInDirection(newDir);
        }

        /// <summary>
        /// For None it returns this tile; otherwise it returns the neighbour in the direction
        /// TurnRight gives for dir.
        /// </summary>
        public SHTileModel GetRightTile(UnitDirections dir)
        {
            if (dir == UnitDirections.None)
            {
                return this;
            }

            UnitDirections newDir = TurnRight(dir);
            return GetTileInDirection(newDir);
        }

        /// <summary>
        /// Returns the tile in front plus the tiles on either side of it. Example: facing North
        /// from (5,5) gives (4,5), then (4,6) and (4,4). The list is empty when the front tile is
        /// missing, and it omits side tiles that are missing.
        /// </summary>
        public ArrayList Get3FacingTiles(UnitDirections dir)
        {
            ArrayList facingTiles = new ArrayList();

            SHTileModel frontTile = GetTileInDirection(dir);
            if (frontTile == null)
            {
                return facingTiles;
            }

            facingTiles.Add(frontTile);
            List<UnitDirections> perpDirs = GetPerpDirections(dir);
            foreach (UnitDirections perpDir in perpDirs)
            {
                SHTileModel perpTile = frontTile.GetTileInDirection(perpDir);
                if (perpTile != null)
                {
                    facingTiles.Add(perpTile);
                }
            }
            return facingTiles;
        }

        /// <summary>
        /// True only for the four immediate diagonal neighbours; a ladder link never counts.
        /// </summary>
        public bool IsCorner(SHTileModel destTile)
        {
            if (IsLadder(destTile))
            {
                return false;
            }
            int iDif = Math.Abs(destTile.IPos - iPos);
            int jDif = Math.Abs(destTile.JPos - jPos);
            return iDif == 1 && jDif == 1;
        }

        /// <summary>
        /// True for any tile on an exact diagonal at any distance, for example offsets (3, 3);
        /// ladder links and the same tile are excluded.
        /// </summary>
        public bool IsDiagonal(SHTileModel destTile)
        {
            if (IsLadder(destTile))
            {
                return false;
            }

            int iDif = Math.Abs(destTile.IPos - iPos);
            int jDif = Math.Abs(destTile.JPos - jPos);
            return iDif == jDif && iDif > 0 && jDif > 0;
        }

        /// <summary>
        /// Keeps GetDirection's answer only when tile shares exactly one coordinate with this tile;
        /// diagonal, offset and same-tile cases become None.
        /// </summary>
        public UnitDirections GetStraightDirection(SHTileModel tile)
        {
            UnitDirections dir = GetDirection(tile);
            if (dir != UnitDirections.None)
            {
                if ((jPos != tile.jPos && iPos != tile.iPos) || (jPos == tile.jPos && iPos == tile.iPos))
                {
                    dir = UnitDirections.None;
                }
            }

            return dir;
        }
        
        /// <summary>
        /// Keeps GetDirection8's answer for exact diagonals and straight lines, including the same
        /// tile, because 0 equals 0. Other offsets, such as (1, 2), return None.
        /// </summary>
        public UnitDirections8 GetStrictDirection8(SHTileModel tile)
        {
            UnitDirections8 dir = GetDirection8(tile);

            if (Math.Abs(jPos - tile.jPos) == Math.Abs(iPos - tile.iPos))
            {
                return dir;
            }
            if (jPos != tile.jPos && iPos == tile.iPos)
            {
                return dir;
            }
            if (jPos == tile.jPos && iPos != tile.iPos)
            {
                return dir;
            }

            return UnitDirections8.None;
        }

        /// <summary>
        /// True when destTile lies anywhere in the half-plane behind the facing, diagonals
        /// included. Example: facing North (toward smaller i), any tile with a larger i is behind.
        /// Ladder links and None facing give false.
        /// </summary>
        public bool IsBack(UnitDirections dir, SHTileModel destTile)
        {
            int iDif = destTile.IPos - iPos;
            int jDif = destTile.JPos - jPos;

            if (IsLadder(destTile))
            {
                return false;
            }

            if (dir == UnitDirections.North)
            {
                if (iDif > 0)
                {
                    return true;
                }
            }
            else if (dir == UnitDirections.South)
            {
                if (iDif < 0)
                {
                    return true;
                }
            }
            else if (dir == UnitDirections.East)
            {
                if (jDif < 0)
                {
                    return true;
                }
            }
            else if (dir == UnitDirections.West)
            {
                if (jDif > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when destTile is in the same row across the facing axis, including the same tile
        /// and distant tiles. right is set only for the adjacent tile on the clockwise side (east
        /// when facing North, south when facing East) and stays false for tiles further out.
        /// </summary>
        public bool IsSide(UnitDirections unitDirection, SHTileModel destTile, out bool right)
        {
            right = false;
            if (IsLadder(destTile))
            {
                return false;
            }
            int iDif = destTile.IPos - iPos;
            int jDif = destTile.JPos - jPos;

            if (unitDirection == UnitDirections.North || unitDirection == UnitDirections.South)
            {
                if (iDif == 0)
                {
                    right = (jDif == 1 && unitDirection == UnitDirections.North) || (jDif == -1 && unitDirection == UnitDirections.South);
                    return true;
                }
            }
            else if (unitDirection == UnitDirections.East || unitDirection == UnitDirections.West)
            {
                if (jDif == 0)
                {
                    right = (iDif == 1 && unitDirection == UnitDirections.East) || (iDif == -1 && unitDirection == UnitDirections.West);
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Classifies destTile relative to facing dir. left and right come from the cross-axis
        /// offset, diagonal is set when both offsets are non-zero, and back is set when the tile
        /// lies behind. Example: facing North with offset (1, -1) gives left, diagonal and back.
        /// Ladder links and None leave all four false.
        /// </summary>
        public void CheckRelation(SHTileModel destTile, UnitDirections dir, out bool left, out bool right, out bool diagonal, out bool back)
        {
            diagonal = left = right = back = false;

            int iDif = destTile.IPos - iPos;
            int jDif = destTile.JPos - jPos;

            if (IsLadder(destTile))
            {
                return;
            }

            if (dir == UnitDirections.North)
            {
                if (jDif > 0)
                {
                    right = true;
                }
                else if (jDif < 0)
                {
                    left = true;
                }

                if (iDif != 0)
                {
                    diagonal = (jDif != 0);
                    back = iDif > 0;
                }
            }
            else if (dir == UnitDirections.South)
            {
                if (jDif > 0)
                {
                    left = true;
                }
                else if (jDif < 0)
                {
                    right = true;
                }

                if (iDif != 0)
                {
                    diagonal = (jDif != 0);
                    back = iDif < 0;
                }
            }
            else if (dir == UnitDirections.West)
            {
                if (iDif < 0)
                {
                    right = true;
                }
                else if (iDif > 0)
                {
                    left = true;
                }

                if (jDif != 0)
                {
                    diagonal = (iDif != 0);
                    back = jDif > 0;
                }
            }
            else if (dir == UnitDirections.East)
            {
                if (iDif < 0)
                {
                    left = true;
                }
                else if (iDif > 0)
                {
                    right = true;
                }

                if (jDif != 0)
                {
                    diagonal = (iDif != 0);
                    back = jDif < 0;
                }
            }
        }

        #endregion

        /// <summary>
        /// Up to eight surrounding tiles from the global model, skipping positions where no tile is
        /// returned; ladder links are not included.
        /// </summary>
        public override ArrayList GetNeighbours()
        {
            var neighbours = new ArrayList();

            for (int i = -1; i <= 1; i++)
            {
                for ( int j = -1; j <= 1; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }

                    SHTileModel tile = SHModel.Instance.GetTile(iPos + i, jPos + j);
                    if ( tile != null )
                    {
                        neighbours.Add(tile);
                    }
                }
            }
            return neighbours;
        }
        
        /// <summary>
        /// Only the up to four edge-sharing neighbours; diagonal offsets are skipped.
        /// </summary>
        public List<SHTileModel> GetSquareNeighbours()
        {
            var neighbours = new List<SHTileModel>();

            for (int i = -1; i <= 1; i++)
            {
                for ( int j = -1; j <= 1; j++)
                {
                    if (i == 0 && j == 0)
                    {
                        continue;
                    }
                    
                    if (i != 0 && j != 0)
                    {
                        continue;
                    }

                    SHTileModel tile = SHModel.Instance.GetTile(iPos + i, jPos + j);
                    if ( tile != null )
                    {
                        neighbours.Add(tile);
                    }
                }
            }
            return neighbours;
        }

        /// <summary>
        /// Inverse of GetWallDirection for the four compass values; any other direction throws.
        /// </summary>
        public static int GetWallNumber(UnitDirections dir)
        {
            if (dir == UnitDirections.North)
            {
                return 0;
            }
            if (dir == UnitDirections.East)
            {
                return 1;
            }

            if (dir == UnitDirections.South)
            {
                return 2;
            }

            if (dir == UnitDirections.West)
            {
                return 3;
            }

            throw new ArgumentException("Cannot determine wall number for the direction: " + dir);
        }

        /// <summary>
        /// Maps each wall to the one across the tile; any value other than 0, 1 or 2 is treated as
        /// 3 and gives 1.
        /// </summary>
        public static int GetOppositeWallNumber(int wallNumber)
        {
            if (wallNumber == 0)
            {
                return 2;
            }

            if (wallNumber == 1)
            {
                return 3;
            }

            if (wallNumber == 2)
            {
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Any value other than 0, 1 or 2 maps to West.
        /// </summary>
        public static UnitDirections GetWallDirection(int wallNumber)
        {
            if (wallNumber == 0)
            {
                return UnitDirections.North;
            }

            if (wallNumber == 1)
            {
                return UnitDirections.East;
            }

            if (wallNumber == 2)
            {
                return UnitDirections.South;
            }

            return UnitDirections.West;
        }

        /// <summary>
        /// The sector wraps past 0 only when a1 is at least 270 and a2 at most 90. Example: a1 =
        /// 315, a2 = 45 contains 350 and 30 but not 100.
        /// </summary>
        static bool AngleInSector(float a1, float a2, float ang)
        {
            if (a1 >= 270 && a2 <= 90)
            {
                return (ang >= a1 || ang <= a2);
            }
            return (ang >= a1 && ang <= a2);
        }

        /// <summary>
        /// Turn types other than Left, Right and Turn180 return dir unchanged.
        /// </summary>
        public static UnitDirections Turn(TurnType turnType, UnitDirections dir)
        {
            if (turnType == TurnType.Left)
            {
                return TurnLeft(dir);
            }
            if (turnType == TurnType.Right)
            {
                return TurnRight(dir);
            }
            if (turnType == TurnType.Turn180)
            {
                return Turn180(dir);
            }

            return dir;
        }

        /// <summary>
        /// After the base copy, the walls are replaced with fresh copies of the other tile's four
        /// walls, so the two tiles never share wall objects. otherTile must be an SHTileModel with
        /// at least four walls.
        /// </summary>
        public override void CopyValuesFrom(TileModel otherTile)
        {
            base.CopyValuesFrom(otherTile);
            SHTileModel shOtherTile = otherTile as SHTileModel;
            walls = new List<TileWall>();
            for (int i = 0; i < 4; ++i)
            {
                walls.Add(shOtherTile.Walls[i].CreateCopy());
            }
        }

        public string Dump()
        {
            // Prints the grid position, whether the tile is empty, and its id, for the error logs
            // above.
            string dump = string.Format("[{0}; {1}] empty: {2}; id: {3}", IPos, JPos, IsEmpty(), id);
            return dump;
        }
    }
}
