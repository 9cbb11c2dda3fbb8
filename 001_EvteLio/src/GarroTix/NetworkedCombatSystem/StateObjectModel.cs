/*
 * Keeps a level object whose tile footprint depends on a named state, with the states read from a
 * component configuration XML. States, the first state name and the full set of tiles the object
 * can ever cover are loaded lazily from that config the first time States, FirstState or
 * TotalTiles is read. Footprints are flat lists of offset pairs relative to the pivot tile; they
 * are rotated by the object's direction and resolved to board tiles through SHModel. ChangeState
 * moves units off the old footprint onto the new one by pair index, then sets the Obstructed flag
 * on every tile of the total footprint and posts an update event to the combat action resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class StateObjectModel : LevelObject, ISerializable
    {
        /// <summary>
        /// Name of the current state; a key into States, so ChangeState and SwitchObstructedTiles
        /// fail on a name the config does not define.
        /// </summary>
        protected string state;
        protected string config;

        /// <summary>
        /// Cache filled by LoadStatesFromConfig on first access through States or FirstState.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, ObjectStateDefinition> states;
        /// <summary>
        /// Flat list of offset pairs {i,j} from the TotalTiles/Tile nodes of the config, loaded on
        /// first access through TotalTiles.
        /// </summary>
        [NonSerialized]
        private List<int> totalTiles;
        /// <summary>
        /// Name of the first State node in the config; stays null when the config yields no states,
        /// so FirstState reloads the config on every read.
        /// </summary>
        [NonSerialized]
        private string firstState;

        /// <summary>
        /// This constructor should only be used for new objects. For existing objects, the state should be loaded first.
        /// </summary>
        public StateObjectModel(XmlNode node)
        {
            ClientID = XmlHelper.GetAttribute<string>(node, "ID");
            state = XmlHelper.GetAttribute<string>(node, "currentState", string.Empty);
            direction = XmlHelper.GetAttribute<UnitDirections>(node, "direction", UnitDirections.None);
            // A missing state is logged but not fatal; the fallback below only runs when a config
            // is given.
            if (string.IsNullOrEmpty(state))
            {
                Debug.LogError("The initial state is not set for object " + ClientID);
            }
            config = XmlHelper.GetAttribute<string>(node, "config", string.Empty);
            if (string.IsNullOrEmpty(config))
            {
                Debug.LW("Component configuration not specified for the state object: " + ClientID);
                // Without a config there is nothing to load, so the state stays empty rather than
                // falling back to FirstState.
                return;
            }

            if (string.IsNullOrEmpty(state))
            {
                // Reading FirstState here loads the config during construction.
                state = FirstState;
            }
        }

        /// <summary>
        /// Only base data is restored; the NonSerialized caches stay null and refill lazily from
        /// config on first use.
        /// </summary>
        protected StateObjectModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {}

        private XmlDocument LoadConfig()
        {
            // Callers treat a null result as an empty configuration, so a missing config or a
            // failed load never throws from here.
            if (string.IsNullOrEmpty(config))
            {
                Debug.LogError("Config string is not defined for object " + ClientID);
                return null;
            }
            try
            {
                XmlDocument asset = SceneComponent.GetComponentConfig(config);
                return asset;
            }
            catch (Exception e)
            {
                Debug.LogError("Exception loading component config " + config + " ==> " + e.Message + " " + e.StackTrace);
                return null;
            }
        }

        private void LoadStatesFromConfig()
        {
            // The dictionary is assigned before loading, so a failed load leaves States empty
            // rather than null.
            states = new Dictionary<string, ObjectStateDefinition>();
            XmlDocument asset = LoadConfig();
            if (asset == null)
            {
                return;
            }
            XmlNode rootNode = asset.SelectSingleNode("//AssetConfiguration");
            XmlNodeList stateNodes = rootNode.SelectNodes("State");
            foreach (XmlNode stateNode in stateNodes)
            {
                var newState = new ObjectStateDefinition(stateNode);
                // A repeated state name overwrites the earlier definition, while firstState keeps
                // the first name seen.
                states[newState.StateName] = newState;
                if (firstState == null)
                {
                    firstState = newState.StateName;
                }
            }
        }

        private void LoadTotalTilesFromConfig()
        {
            // Assigned before loading, so a missing config or absent TotalTiles leaves an empty
            // list and is not retried.
            totalTiles = new List<int>();
            XmlDocument asset = LoadConfig();
            if (asset == null)
            {
                return;
            }
            XmlNodeList tilesNodes = asset.SelectNodes("//AssetConfiguration/TotalTiles/Tile");
            if(tilesNodes.Count == 0)
            {
                return;
            }

            // The node list and the list to fill are handed to ObjectStateDefinition, which fills
            // totalTiles in place.
            ObjectStateDefinition.LoadTileDefinitions(tilesNodes, totalTiles);
        }

        //List must concist of pair of coordinates {i,j}. No null entries are allowed
        private Dictionary<int, SHTileModel> GetOccupiedTiles(ObjectStateDefinition state)
        {
            List<int> tileOffsets = state.TileOffsets;
            return GetTilesFromOffsets(tileOffsets);
        }

        private  Dictionary<int, SHTileModel> GetTotalTiles()
        {
            return GetTilesFromOffsets(TotalTiles);
        }

        private  Dictionary<int, SHTileModel> GetTilesFromOffsets(List<int> tileOffsets)
        {
            // Offsets are relative to the tile the object stands on, so the object must already be
            // placed.
            var pivotTile = Tile as SHTileModel;
            if(pivotTile == null)
            {
                Debug.LogError("Object is not posed on a pivot tile: " + ClientID);
                return null;
            }
            var result = new Dictionary<int, SHTileModel>();
            // Walks the list two entries at a time. Example: offsets [1,0,0,2], pivot (5,5),
            // direction East gives key 0 = tile (5,6) and key 1 = tile (3,5).
            for (int k = 0; k < tileOffsets.Count; k += 2)
            {
                int iPos, jPos;
                RotateTileOffsets(tileOffsets[k], tileOffsets[k + 1], out iPos, out jPos);
                int i = pivotTile.IPos + iPos;
                int j = pivotTile.JPos + jPos;
                SHTileModel tile = SHModel.Instance.GetTile(i, j);
                if (tile == null)
                {
                    // Offsets that fall off the board are skipped, leaving a gap in the keys
                    // rather than shifting later pairs.
                    continue;
                }
                // Keyed by pair index (k/2), so tiles of two states with the same pair index
                // correspond to each other.
                result[k >> 1] = tile;
            }
            return result;
        }

        /// <summary>
        /// N and Random keep the offset. Otherwise S turns it half round and E and W a quarter
        /// each way: for offset (1,0), S gives (-1,0), E gives (0,1), W gives (0,-1).
        /// </summary>
        private void RotateTileOffsets(int i, int j, out int newI, out int newJ)
        {
            newI = i;
            newJ = j;
            // None is handled like North; any direction not matched below also keeps the offset
            // unchanged.
            if ((direction == UnitDirections.None) || (direction == UnitDirections.North))
            {
                return;
            }

            if (direction == UnitDirections.South)
            {
                newI = -i;
                newJ = -j;
                return;
            }

            if (direction == UnitDirections.East)
            {
                newI = -j;
                newJ = i;
                return;
            }

            if (direction == UnitDirections.West)
            {
                newI = j;
                newJ = -i;
                return;
            }
        }            


        private  Dictionary<int, SHUnit> CheckUnitsChangeTiles(string fromStateStr, string toStateStr)
        {
            var result = new Dictionary<int, SHUnit>();
            ObjectStateDefinition oldState = States[fromStateStr];
            ObjectStateDefinition newState = States[toStateStr];
            // If either state has no footprint there is nothing to map between them, so no unit
            // moves.
            if (oldState.TileOffsets == null || oldState.TileOffsets.Count == 0 ||
                newState.TileOffsets == null || newState.TileOffsets.Count == 0)
            {
                return result;
            }

            Dictionary<int, SHTileModel> oldTiles = GetOccupiedTiles(oldState);
            Dictionary<int, SHTileModel> newTiles = GetOccupiedTiles(newState);
            foreach (int itileId in oldTiles.Keys)
            {
                SHTileModel oldTile = oldTiles[itileId];
                if (oldTile.IsEmpty()) //No unit on this tile to move out. 
                {
                    continue;
                }

                SHUnit unitToMove = oldTile.Unit; 
                // The unit is recorded and turned even when its matching new tile is missing and
                // it stays where it is.
                result[unitToMove.Id] = unitToMove;
                // Facing is taken from the target state before the move.
                unitToMove.Turn(newState.Turn);
                SHTileModel newTile;
                if (!newTiles.TryGetValue(itileId, out newTile))
                {
                    Debug.LogError(
                        "New tile not found when changing the object state for object " + ClientID +
                        " from " + oldState.StateName + " to " + newState.StateName +
                        "; Old tile is " + oldTile.Dump());
                    continue;
                }

                oldTile.RemoveUnit(unitToMove);
                newTile.PoseUnit(unitToMove);
            }

            return result;
        }

        #region Interface Impl Properties

        public string State
        {
            get { return state; }
        }

        public Dictionary<string, ObjectStateDefinition> States
        {
            get 
            {
                // Lazy load on first access; also reloads if the cache is reset to null.
                if (states == null)
                {
                    LoadStatesFromConfig();
                }
                return states; 
            }
        }

        public List<int> TotalTiles
        {
            get
            {
                if (totalTiles == null)
                {
                    LoadTotalTilesFromConfig();
                }
                return totalTiles;
            }
        }

        public string FirstState 
        {
            get
            {
                if(firstState == null)
                {
                    LoadStatesFromConfig();
                }
                return firstState;
            }
        }

        #endregion Interface Impl Properties

        #region Interface Impl

        public override bool CanBeUsed(GameUnit gameUnit, UnitDirections dir)
        {
            // Objects of this type can never be used by a unit, whatever the direction.
            return false;
        }

        public ObjectStateDefinition GetState(string stateName)
        {
            if (States == null)
            {
                return null;
            }

            ObjectStateDefinition result;
            // Unlike the States indexer used elsewhere, an unknown name yields null instead of
            // throwing.
            if (!States.TryGetValue(stateName, out result))
            {
                return null;
            }

            return result;
        }

        public void ChangeState(string st)
        {
            string fromState = State;
            if (st == fromState)
            {
                Debug.LW("Object " + ClientID + " is already in this state: " + State);
                return;
            }
            // Must run while the state field still holds the old name; an unknown target name
            // throws from the States indexer before anything changes.
            Dictionary<int, SHUnit> unitsMoved = CheckUnitsChangeTiles(state, st);
            // Set before SwitchObstructedTiles, which reads the footprint of the current state.
            state = st;
            SwitchObstructedTiles();
            // The event carries the previous state and the units moved, keyed by unit id.
            Combat.ActionResolver.ResultEvents.Add(new StateObjectUpdatedEvent(this, fromState, unitsMoved));
        }

        public void SwitchObstructedTiles()
        {
            Dictionary<int, SHTileModel> totalTiles = GetTotalTiles();
            // Objects without a TotalTiles section leave tile flags untouched.
            if(totalTiles.Count == 0)
            {
                return;
            }

            var curState = States[state];
            Dictionary<int, SHTileModel> occupiedTiles = GetOccupiedTiles(curState);
            // Re-keys both footprints by tile id, since their pair-index keys come from different
            // offset lists and do not refer to the same tiles.
            occupiedTiles = SHTileModel.GetTileIdDictionary(occupiedTiles.Values);
            totalTiles = SHTileModel.GetTileIdDictionary(totalTiles.Values); //recreting dictionaries here with SHTileModel.Equals implementation in mind.
            foreach (int id in totalTiles.Keys)
            {
                SHTileModel totTile = totalTiles[id];
                SHTileModel occTile;
                if(occupiedTiles.TryGetValue(id, out occTile))
                {
                    // Tiles in the current footprint get Obstructed false; every other tile of the
                    // total footprint gets true.
                    totTile.Obstructed = false;
                }
                else
                {
                    totTile.Obstructed = true;
                }
                // Recomputed after each flag change so the tile's block data follows the new
                // state.
                totTile.RecalculateObjectBlocks();
            }
        }


        #endregion Interface Impl


    }
}
