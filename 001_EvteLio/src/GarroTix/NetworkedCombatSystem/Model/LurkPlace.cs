/*
 * Holds the units waiting at one map entry point, which is found through a mission-control entity
 * path, and decides whether units, especially blips, may be placed here or leave through the entry
 * tile. The entity, its entry tile and the tiles within lurking range are looked up lazily on
 * first use and cached in non-serialized fields, so they are rebuilt after deserialization.
 * PlaceUnit and RemoveUnit keep the unit list, each unit's LurkPlace back-reference and BlipsCount
 * in step. The availability checks combine global genestealer settings, nearby Faction1 units,
 * line of sight, door state and whether the entry tile is occupied.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using UnityEngine;
using System.Linq;

namespace GarroTix.NetworkedCombatSystem.Model
{
    [Serializable]
    public class LurkPlace : ISerializable
    {
        /// <summary>
        /// Blip cap per place; HasMaxBlips compares BlipsCount to it for equality, and PlaceUnit
        /// refuses further blips once it is reached.
        /// </summary>
        public static readonly int MaxBlipCount = 3;
        /// <summary>
        /// Used for the must-lurk tiles, which are searched to range 3, and by HasMarinesNear,
        /// which tests a floored distance below 4.
        /// </summary>
        public static readonly int MustLurkMarineRange = 4;

        private string entityPath = string.Empty;

        /// <summary>
        /// Written and read explicitly with SerializeList and DeserializeList under the key
        /// "units".
        /// </summary>
        [CustomSerializedAttribute]
        private List<SHUnit> units = new List<SHUnit>();

        private bool discovered = false;

        [NonSerialized]
        private SHTileModel entryPoint;

        [NonSerialized]
        private List<SHTileModel> mustLurkTiles;

        [NonSerialized]
        private GSEntryEntity entity;

        /// <summary>
        /// Deserialization constructor: restores fields through SerializationHelper, then reads the
        /// unit list separately; the cached tiles and entity stay null until first accessed.
        /// </summary>
        protected LurkPlace(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
            units = SerializationHelper.DeserializeList<SHUnit>(info, "units");
        }

        public LurkPlace(string entityPath)
        {
            this.entityPath = entityPath;
            BlipsCount = 0;
            discovered = false;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
            SerializationHelper.SerializeList<SHUnit>(info, "units", units);
        }

        /// <summary>
        /// Counts only the blip units in the list; it changes only in PlaceUnit and RemoveUnit.
        /// </summary>
        public int BlipsCount
        {
            get; private set;
        }

        public bool Discovered
        {
            get { return discovered; }
            set { discovered = value; }
        }

        /// <summary>
        /// Resolved once from the entity's TileId and then cached.
        /// </summary>
        public SHTileModel EntryPoint
        {
            get
            {
                if (entryPoint == null)
                {
                    entryPoint = SHModel.Instance.GetTile(Entity.TileId);
                }

                return entryPoint;
            }
        }

        public List<SHTileModel> MustLurkTiles
        {
            get
            {
                if (mustLurkTiles == null)
                {
                    BuildMustLurkTiles();
                }

                return mustLurkTiles;
            }
        }

        /// <summary>
        /// While the lookup fails, every access searches the path again, logs an error and returns
        /// null.
        /// </summary>
        public GSEntryEntity Entity
        {
            get
            {
                if (entity == null)
                {
                    entity = MissionControlManager.Instance.GetEntity(entityPath) as GSEntryEntity;
                }

                if (entity == null)
                {
                    Debug.LogError("Cannot find SpawnEntity for LurkPlace ! Path: " + entityPath);
                }

                return entity;
            }
        }

        public List<SHUnit> Units
        {
            get { return units; }
        }

        /// <summary>
        /// Collects every tile the path search reaches within MustLurkMarineRange - 1 steps of the
        /// entry point, then adds the entry tile itself if the search result lacked it, so the
        /// entry tile is always included.
        /// </summary>
        private void BuildMustLurkTiles()
        {
            mustLurkTiles = new List<SHTileModel>();
            Dictionary<int, GamePathNode> nodes;
            PathHelper.Instance.SearchForTiles(EntryPoint, null,
                 MustLurkMarineRange - 1, UnitDirections.None,
                 false, null, out nodes);

            foreach (var node in nodes.Values)
            {
                mustLurkTiles.Add(node.Tile);
            }

            if (!mustLurkTiles.Contains(EntryPoint))
            {
                mustLurkTiles.Add(EntryPoint);
            }
        }

        /// <summary>
        /// Returns a copy with blips ahead of other units and leaves the stored list untouched;
        /// List.Sort is not stable, so the order within each group may change.
        /// </summary>
        public List<SHUnit> GetSortedUnits()
        {
            var units = new List<SHUnit>(this.units);
            units.Sort((unit1, unit2) =>
            {
                if (unit1.ClassID == UnitClassID.Blip && unit2.ClassID != UnitClassID.Blip) return -1;
                if (unit1.ClassID != UnitClassID.Blip && unit2.ClassID == UnitClassID.Blip) return 1;
                return 0;
            });

            return units;
        }

        public bool HasMaxBlips()
        {
            return BlipsCount == MaxBlipCount;
        }

        /// <summary>
        /// A blip beyond the cap is rejected with a logged error; adding a unit that is already
        /// present does nothing, so BlipsCount is not raised twice for it.
        /// </summary>
        public void PlaceUnit(SHUnit unit)
        {
            if (unit.ClassID == UnitClassID.Blip && HasMaxBlips())
            {
                Debug.LogError("Trying to add more blips than available count !");
                return;
            }

            if (!units.Contains(unit))
            {
                units.Add(unit);
                unit.LurkPlace = this;
                if (unit.ClassID == UnitClassID.Blip)
                {
                    BlipsCount++;
                }
            }
        }

        /// <summary>
        /// A unit not in the list is ignored; otherwise the method clears its back-reference and
        /// lowers BlipsCount if it is a blip.
        /// </summary>
        public void RemoveUnit(SHUnit unit)
        {
            if (units.Contains(unit))
            {
                units.Remove(unit);
                unit.LurkPlace = null;
                if (unit.ClassID == UnitClassID.Blip)
                {
                    BlipsCount--;
                }
            }
        }

        /// <summary>
        /// Iterates over a copy because RemoveUnit changes the list; each unit is detached before
        /// KillUnit is called.
        /// </summary>
        public void RemoveAll()
        {
            var units = new List<SHUnit>(this.units);
            foreach (var unit in units)
            {
                RemoveUnit(unit);
                unit.KillUnit();
            }
        }

        /// <summary>
        /// True if any Faction1 unit that is alive, not free and has a SafeTile stands closer than
        /// MustLurkMarineRange. The distance is floored, so 3.9 counts as 3 and is near, while 4.0
        /// is not.
        /// </summary>
        public bool HasMarinesNear()
        {
            bool marineNear = false;
            SHModel.Instance.ForeachSHUnit(UnitFaction.Faction1, unit =>
            {
                if (unit.IsDead())
                {
                    return;
                }

                if (unit.IsFree())
                {
                    return;
                }

                if (unit.SafeTile == null)
                {
                    return;
                }

                if (Mathf.FloorToInt((float)unit.SafeTile.PointDistance(EntryPoint)) >= MustLurkMarineRange)
                {
                    return;
                }

                marineNear = true;
            });

            return marineNear;
        }

        /// <summary>
        /// Checks run in this order: the entity is enabled, the blip cap, the one-blip-per-turn
        /// rule, the lurking rule against nearby Faction1 units, and a sealed door on the entry
        /// tile that is neither crashed nor opened.
        /// </summary>
        public bool IsAvailableToPlace()
        {
            if (!Entity.Enabled)
            {
                return false;
            }

            if (HasMaxBlips())
            {
                return false;
            }

            if (SHModel.Instance.GenestealerData.OneBlipInAreaPerTurn && HasPlacedBlipsInThisTurn())
            {
                return false;
            }

            if (!SHModel.Instance.GenestealerData.EnabledLurking && HasMarinesNear())
            {
                return false;
            }

            var door = EntryPoint.GetLevelObject<SHDoor>();
            if (door != null && door.Sealed && !door.Crashed && !door.Opened)
            {
                return false;
            }

            return true;
        }

        public bool IsAvailableToEnterFrom()
        {
            return IsAvailableToEnterFrom(null, null, false);
        }

        public bool IsAvailableToEnterFrom(SHUnit unit)
        {
            return IsAvailableToEnterFrom(unit, null);
        }

        public bool IsAvailableToEnterFrom(SHUnit unit, Dictionary<int, SHTileModel> losTiles)
        {
            return IsAvailableToEnterFrom(unit, losTiles, false);
        }

        /// <summary>
        /// The blip checks run when alwaysBlip is set or the unit is a blip; a null unit without
        /// alwaysBlip gets only the lurking check and the free-entrance check.
        /// </summary>
        public bool IsAvailableToEnterFrom(SHUnit unit, Dictionary<int, SHTileModel> losTiles, bool alwaysBlip)
        {
            if (!SHModel.Instance.GenestealerData.EnabledLurking && HasMarinesNear())
            {
                return false;
            }

            if (alwaysBlip || (unit != null && unit.ClassID == UnitClassID.Blip))
            {
                if (unit != null && unit.MustLurk)
                {
                    return false;
                }

                if (losTiles == null)
                {
                    // Line-of-sight tiles are computed only when none were passed in.
                    losTiles = ActionHelper.Instance.GetMarinesLosTiles();
                }

                if (!EntryPoint.CanPlaceBlip(losTiles))
                {
                    return false;
                }
            }

            if (!IsEntranceFree())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The entry tile must be empty, not blocked by an object and not flamed, and any door on
        /// it must be open, crashed or able to open.
        /// </summary>
        public bool IsEntranceFree()
        {
            if (!EntryPoint.IsEmpty())
            {
                return false;
            }

            if (EntryPoint.MoveBlockedByObject)
            {
                return false;
            }

            if (EntryPoint.Flamed)
            {
                return false;
            }

            var door = EntryPoint.GetLevelObject<SHDoor>();
            if (door != null && !door.Opened && !door.Crashed && !door.CanOpenClose())
            {
                return false;
            }

            return true;
        }

        public bool IsAvailableToEnterBlipFrom(Dictionary<int, SHTileModel> losTiles)
        {
            return IsAvailableToEnterFrom(null, losTiles, true);
        }

        /// <summary>
        /// True if the unit on the entry tile, or any unit stored here, has a PlaceTurn equal to
        /// the current turn.
        /// </summary>
        public bool HasPlacedBlipsInThisTurn()
        {
            if (!EntryPoint.IsEmpty() && EntryPoint.Unit.PlaceTurn == SHTurnController.Instance.CurrentTurn)
            {
                return true;
            }

            foreach (var unit in units)
            {
                if (unit.PlaceTurn == SHTurnController.Instance.CurrentTurn)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
