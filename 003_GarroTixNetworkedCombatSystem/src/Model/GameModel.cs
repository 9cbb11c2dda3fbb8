using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem.Model
{
    /// <summary>
    /// The state of one combat: the grid, the units and level objects on it, per-tile runtime
    /// data, and the players, turn controller and action resolver. The game's model derives from
    /// it and fills the hooks ActionResolver calls around each action.
    /// </summary>
    [Serializable]
    public class GameModel : ISerializable
    {
        // Protected, so that SerializationHelper sees them on the game's subclass as well.
        [CustomSerialized]
        protected List<GameUnit> units = new List<GameUnit>();
        [CustomSerialized]
        protected List<GameUnit> objectUnits = new List<GameUnit>();
        [CustomSerialized]
        protected Dictionary<int, LevelObject> levelObjects = new Dictionary<int, LevelObject>();
        // Only tiles whose data differ from the default are kept.
        [CustomSerialized]
        protected Dictionary<int, TileData> tileDatas = new Dictionary<int, TileData>();
        // Rebuilt from the level after loading.
        [NonSerialized]
        protected GridModel grid = null;
        [NonSerialized]
        protected MetaObjectsContainer meta = null;
        protected string levelName = "";
        protected CombatTypes combatType = CombatTypes.Single;
        protected CombatState state = CombatState.Challenge;
        protected int lastLevelObjectId = 0;
        protected PlayerManager playerManager = new PlayerManager();
        protected ActionResolver actionResolver = new ActionResolver();
        protected TurnController turnController = new TurnController();

        protected GameModel(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            units = SerializationHelper.DeserializeList<GameUnit>(info, "units");
            objectUnits = SerializationHelper.DeserializeList<GameUnit>(info, "objectUnits");
            levelObjects = SerializationHelper.DeserializeDictionary<int, LevelObject>(info, "levelObjects");
            tileDatas = SerializationHelper.DeserializeDictionary<int, TileData>(info, "tileDatas");
        }

        public GameModel()
        {
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
            SerializationHelper.SerializeList<GameUnit>(info, "units", units);
            SerializationHelper.SerializeList<GameUnit>(info, "objectUnits", objectUnits);
            SerializationHelper.SerializeDictionary<int, LevelObject>(info, "levelObjects", levelObjects);
            SerializationHelper.SerializeDictionary<int, TileData>(info, "tileDatas", tileDatas);
        }

        /// <summary>
        /// The model the program holds (Combat.Model).
        /// </summary>
        public static GameModel Instance
        {
            get { return Combat.Model; }
        }

        // ------------------ PROPERTIES ------------------ //

        public CombatState State
        {
            get { return state; }
            set { state = value; }
        }

        public CombatTypes CombatType
        {
            get { return combatType; }
        }

        public string LevelName
        {
            get { return levelName; }
        }

        public GridModel Grid
        {
            get { return grid; }
            set { grid = value; }
        }

        /// <summary>
        /// The fighting units, in the order they were added.
        /// </summary>
        public List<GameUnit> Units
        {
            get { return units; }
        }

        public List<GameUnit> ObjectUnits
        {
            get { return objectUnits; }
        }

        public Dictionary<int, LevelObject> LevelObjects
        {
            get { return levelObjects; }
        }

        public PlayerManager PlayerManagerInstance
        {
            get { return playerManager; }
        }

        public TurnController TurnControllerInstance
        {
            get { return turnController; }
        }

        internal ActionResolver ActionResolverInstance
        {
            get { return actionResolver; }
        }

        // ------------------ UNITS ------------------ //

        /// <summary>
        /// Object units go to ObjectUnits, the others to Units.
        /// </summary>
        public void AddUnit(GameUnit unit)
        {
            if (unit.ObjectUnit)
            {
                objectUnits.Add(unit);
            }
            else
            {
                units.Add(unit);
            }
        }

        /// <summary>
        /// Looks in Units, then ObjectUnits; null when no unit has the id.
        /// </summary>
        public GameUnit GetUnit(int id)
        {
            GameUnit unit = units.Find(u => u.Id == id);
            if (unit == null)
            {
                unit = objectUnits.Find(u => u.Id == id);
            }
            return unit;
        }

        /// <summary>
        /// The player's units (dead ones too), in the order of Units.
        /// </summary>
        public ArrayList GetUnitsByPlayer(Player player)
        {
            ArrayList res = new ArrayList();
            foreach (GameUnit unit in units)
            {
                if (unit.OwnerId == player.Id)
                {
                    res.Add(unit);
                }
            }
            return res;
        }

        public ArrayList GetAliveUnitsByPlayer(Player player)
        {
            ArrayList res = new ArrayList();
            foreach (GameUnit unit in units)
            {
                if (unit.OwnerId == player.Id && !unit.IsDead())
                {
                    res.Add(unit);
                }
            }
            return res;
        }

        public ArrayList GetAliveUnitsForFaction(UnitFaction faction)
        {
            ArrayList res = new ArrayList();
            foreach (GameUnit unit in units)
            {
                if (unit.Faction == faction && !unit.IsDead())
                {
                    res.Add(unit);
                }
            }
            return res;
        }

        /// <summary>
        /// Living enemies of the unit on the board within range (tile distance) of its tile.
        /// </summary>
        public ArrayList FindEnemiesInRange(GameUnit unit, int range)
        {
            ArrayList res = new ArrayList();
            TileModel tile = unit.SafeTile;
            foreach (GameUnit other in units)
            {
                if (other.IsDead() || other.IsFree() || !unit.IsEnemy(other))
                {
                    continue;
                }
                if (tile.Distance(other.SafeTile) <= range)
                {
                    res.Add(other);
                }
            }
            return res;
        }

        // ------------------ TILES ------------------ //

        public TileModel GetTile(int id)
        {
            return grid.GetTile(id);
        }

        public TileModel GetTile(int i, int j)
        {
            return grid.GetTile(i, j);
        }

        /// <summary>
        /// The tile next to the unit's tile in the direction (North is row i-1, East column j+1);
        /// null off the grid.
        /// </summary>
        public TileModel GetTileInDirection(GameUnit unit, UnitDirections8 dir)
        {
            TileModel tile = unit.SafeTile;
            int di = 0;
            int dj = 0;
            if (dir == UnitDirections8.North || dir == UnitDirections8.NE || dir == UnitDirections8.NW)
            {
                di = -1;
            }
            if (dir == UnitDirections8.South || dir == UnitDirections8.SE || dir == UnitDirections8.SW)
            {
                di = 1;
            }
            if (dir == UnitDirections8.East || dir == UnitDirections8.NE || dir == UnitDirections8.SE)
            {
                dj = 1;
            }
            if (dir == UnitDirections8.West || dir == UnitDirections8.NW || dir == UnitDirections8.SW)
            {
                dj = -1;
            }
            return grid.GetTile(tile.IPos + di, tile.JPos + dj);
        }

        /// <summary>
        /// Tiles at tile Distance up to range from the tile, itself included.
        /// </summary>
        public ArrayList GetTilesInRange(TileModel tile, int range)
        {
            return TilesWhere(t => tile.Distance(t) <= range);
        }

        /// <summary>
        /// Tiles in the square of half-width range around the tile, itself included.
        /// </summary>
        public ArrayList GetTilesInBoxRange(TileModel tile, int range)
        {
            return TilesWhere(t => tile.GetBoxDistance(t) <= range);
        }

        /// <summary>
        /// Tiles at straight-line distance up to range from the tile, itself included.
        /// </summary>
        public ArrayList GetTilesInRealRange(TileModel tile, double range)
        {
            return TilesWhere(t => tile.GetRealDistance(t) <= range);
        }

        private ArrayList TilesWhere(Func<TileModel, bool> inRange)
        {
            ArrayList res = new ArrayList();
            foreach (TileModel t in grid.Tiles)
            {
                if (inRange(t))
                {
                    res.Add(t);
                }
            }
            return res;
        }

        /// <summary>
        /// The runtime data of the tile, created with NewTileData the first time it is asked for.
        /// </summary>
        public TileData GetTileData(TileModel tile)
        {
            TileData data;
            if (!tileDatas.TryGetValue(tile.Id, out data))
            {
                data = NewTileData(tile.Id);
                tileDatas[tile.Id] = data;
            }
            return data;
        }

        /// <summary>
        /// Stores the tile's data; data back at its defaults is dropped from the store.
        /// </summary>
        public void UpdateTileData(TileModel tile)
        {
            TileData data = tile.TileData;
            if (data.IsDefault())
            {
                tileDatas.Remove(tile.Id);
            }
            else
            {
                tileDatas[tile.Id] = data;
            }
        }

        protected virtual TileData NewTileData(int tileId)
        {
            return new TileData(tileId);
        }

        // ------------------ LEVEL OBJECTS ------------------ //

        public int GenerateLevelObjectId()
        {
            return ++lastLevelObjectId;
        }

        public void AddLevelObject(LevelObject levelObject)
        {
            levelObjects[levelObject.Id] = levelObject;
        }

        public LevelObject GetLevelObject(int id)
        {
            LevelObject levelObject;
            levelObjects.TryGetValue(id, out levelObject);
            return levelObject;
        }

        /// <summary>
        /// The level objects the unit can use from where it stands.
        /// </summary>
        public List<LevelObject> GetUsableLevelObjects(GameUnit unit)
        {
            List<LevelObject> res = new List<LevelObject>();
            foreach (LevelObject levelObject in levelObjects.Values)
            {
                if (levelObject.CanBeUsed(unit))
                {
                    res.Add(levelObject);
                }
            }
            return res;
        }

        /// <summary>
        /// After a use the object may block its tile differently, so the tile is recalculated.
        /// </summary>
        public virtual void OnLevelObjectUsed(GameUnit unit, LevelObject levelObject)
        {
            if (!levelObject.IsFree())
            {
                levelObject.Tile.RecalculateObjectBlocks();
            }
        }

        // ------------------ ACTION HOOKS ------------------ //

        /// <summary>
        /// Called by ActionResolver before the action executes.
        /// </summary>
        public virtual void BeforeAction()
        {
        }

        /// <summary>
        /// Called by ActionResolver after the action, before the turn controller's queue runs.
        /// </summary>
        public virtual void AfterAction()
        {
        }

        /// <summary>
        /// Called by ActionResolver last; checks whether the combat is over.
        /// </summary>
        public virtual void LateAfterAction()
        {
            CheckGameOver();
        }

        /// <summary>
        /// Called when the turn passes from oldPlayer to newPlayer.
        /// </summary>
        public virtual void OnNextPlayerTurn(Player oldPlayer, Player newPlayer, bool forced)
        {
        }

        /// <summary>
        /// During the game, a side without living units loses (both: a draw).
        /// </summary>
        protected virtual void CheckGameOver()
        {
            if (state == CombatState.Game)
            {
                turnController.CheckGameOverByPlayersDeadState();
            }
        }
    }
}
