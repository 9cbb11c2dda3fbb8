/*
 * Turns a zone-level mission entity into a set of spawn triggers: setting any of its named count
 * values places that many units of one kind on random placeable tiles of the parent zone. Every
 * trigger goes through Spawn, which needs the entity's parent to be a ZoneEntity and otherwise
 * does nothing after logging. Each placed unit is wrapped as a child entity with id "Last",
 * replacing the previous one, and GetChild exposes it under the path "LastSpawn". Only that last
 * unit's id is saved and restored through Serialize and Deserialize; the count values are excluded
 * from serialization.
 */
using EvteLio.TXEditor.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.MissionControlSystem
{
    [Serializable]
    public class SpawnEntity : Entity
    {
        /// <summary>
        /// Backing field for the most recently spawned unit. It is null until the first spawn, and
        /// again after Deserialize receives an empty list.
        /// </summary>
        UnitEntity _lastSpawnUnitEntity = null;
        /// <summary>
        /// Setting this swaps the child entity as well: the old wrapper is removed and the new one
        /// added, so at most one "Last" unit child is attached at a time. Assigning null only
        /// removes the old child.
        /// </summary>
        UnitEntity lastSpawnUnitEntity { get
            {
                return _lastSpawnUnitEntity;
            }
            set
            {
                if (_lastSpawnUnitEntity != null)
                {
                    RemoveChild(_lastSpawnUnitEntity);
                }
                _lastSpawnUnitEntity = value;
                if (value != null)
                {
                    AddChild(_lastSpawnUnitEntity);
                }
            }
        }        

        /// <summary>
        /// Each count value follows the same pattern: the set value is rounded with
        /// Mathf.RoundToInt and passed to Spawn with one unit kind, so setting Genestealers to 2.6
        /// spawns three. Unity rounds exact halves to the even integer, so 2.5 spawns two. Adding a
        /// new spawnable kind means repeating the block with a new child name and UnitSHID.
        /// </summary>
        public SpawnEntity(string id) : base(id)
        {
            EntityValue genestealerCount = new EntityValue("Genestealers");
            AddChild(genestealerCount);
            Description = "Spawn X number of Genestealers at random free tiles withing the zone.";
            // No getter is bound here, so only an assignment triggers a spawn; reading the value
            // spawns nothing.
            genestealerCount.CustomValueSet = delegate (EntityValue sender, float value) {
                Spawn(UnitSHID.Genestealer_Small, Mathf.RoundToInt(value));
                return 0;
            };
            // Every count below is marked the same way; the saved state of this entity is only the
            // last spawned unit id returned by Serialize.
            genestealerCount.IsSerializable = false;

            EntityValue broodlordCount = new EntityValue("Broodlords");
            AddChild(broodlordCount);
            Description = "Spawn X number of Broodlords at random free tiles withing the zone.";
            broodlordCount.CustomValueSet = delegate (EntityValue sender, float value) {
                Spawn(UnitSHID.Broodlord, Mathf.RoundToInt(value));
                return 0;
            };
            broodlordCount.IsSerializable = false;

            EntityValue blipCount = new EntityValue("Blips");
            AddChild(blipCount);
            Description = "Spawn X number of Blips at random free tiles withing the zone.";
            blipCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.Blip, Mathf.RoundToInt(value));
                return 0;
            };
            blipCount.IsSerializable = false;

            EntityValue deadSpaceMarineCount = new EntityValue("DeadSpaceMarine");
            AddChild(deadSpaceMarineCount);
            Description = "Spawn X number of dead Space Marines at random free tiles withing the zone.";
            deadSpaceMarineCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.DeadSpaceMarine, Mathf.RoundToInt(value));
                return 0;
            };
            deadSpaceMarineCount.IsSerializable = false;

            EntityValue exitTileCount = new EntityValue("ExitTile");
            AddChild(exitTileCount);
            Description = "Spawn X number of Exits at random free tiles withing the zone.";
            exitTileCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.ExitTile, Mathf.RoundToInt(value));
                return 0;
            };
            exitTileCount.IsSerializable = false;

            EntityValue levelGainCount = new EntityValue("LevelGain");
            AddChild(levelGainCount);
            Description = "Spawn X number of Level Gain at random free tiles withing the zone.";
            levelGainCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.LevelGain, Mathf.RoundToInt(value));
                return 0;
            };
            levelGainCount.IsSerializable = false;

            EntityValue battleStandardCount = new EntityValue("BattleStandard");
            AddChild(battleStandardCount);
            Description = "Spawn X number of BattleStandards at random free tiles withing the zone.";
            battleStandardCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.BattleStandard, Mathf.RoundToInt(value));
                return 0;
            };
            battleStandardCount.IsSerializable = false;

            EntityValue broodLordSampleCount = new EntityValue("BroodLordSample");
            AddChild(broodLordSampleCount);
            Description = "Spawn X number of BroodLordSample at random free tiles withing the zone.";
            broodLordSampleCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.BroodLordSample, Mathf.RoundToInt(value));
                return 0;
            };
            broodLordSampleCount.IsSerializable = false;

            EntityValue artifactObjectCount = new EntityValue("ArtifactObject");
            AddChild(artifactObjectCount);
            Description = "Spawn X number of PagesObject at random free tiles withing the zone.";
            artifactObjectCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.ArtifactObject, Mathf.RoundToInt(value));
                return 0;
            };
            artifactObjectCount.IsSerializable = false;

            EntityValue pagesObjectCount = new EntityValue("PagesObject");
            AddChild(pagesObjectCount);
            Description = "Spawn X number of Artifacts at random free tiles withing the zone.";
            pagesObjectCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.PagesObject, Mathf.RoundToInt(value));
                return 0;
            };
            pagesObjectCount.IsSerializable = false;

            EntityValue salamanderObjectCount = new EntityValue("SalamanderObject");
            AddChild(salamanderObjectCount);
            Description = "Spawn X number of Salamander Artifacts at random free tiles withing the zone.";
            salamanderObjectCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.SalamanderObject, Mathf.RoundToInt(value));
                return 0;
            };
            salamanderObjectCount.IsSerializable = false;

            EntityValue genestealerObjectCount = new EntityValue("GenestealerObject");
            AddChild(genestealerObjectCount);
            Description = "Spawn X number of Genestealer Artifacts at random free tiles withing the zone.";
            genestealerObjectCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.GenestealerObject, Mathf.RoundToInt(value));
                return 0;
            };
            genestealerObjectCount.IsSerializable = false;

            EntityValue CATCount = new EntityValue("CAT");
            AddChild(CATCount);
            Description = "Spawn X number of CAT at random free tiles withing the zone.";
            CATCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.CAT, Mathf.RoundToInt(value));
                return 0;
            };
            CATCount.IsSerializable = false;

            EntityValue ChaliceCount = new EntityValue("Chalice");
            AddChild(ChaliceCount);
            Description = "Spawn X number of Chalice at random free tiles withing the zone.";
            ChaliceCount.CustomValueSet = delegate (EntityValue sender, float value)
            {
                Spawn(UnitSHID.Chalice, Mathf.RoundToInt(value));
                return 0;
            };
            ChaliceCount.IsSerializable = false;

            IsSerializable = true;
        }

        /// <summary>
        /// Places numUnits units of one kind on random placeable tiles of the parent zone. A count
        /// of zero or less runs no iterations. A parent that is not a ZoneEntity ends the call
        /// right after the log line.
        /// </summary>
        private void Spawn(UnitSHID unitClass, int numUnits)
        {
            Debug.LogInfo(1, "Spawning units by trigger: " + unitClass.ToString() + " x " + numUnits);
            ZoneEntity zone = Parent as ZoneEntity;
            if (zone == null)
            {
                return;
            }

            for (int i = 0; i < numUnits; i++)
            {
                // The free-tile list is rebuilt from zone.Tiles on every iteration. Each pick
                // therefore uses CanPlaceUnit as it stands after the previous spawn, not a list
                // taken once before the loop.
                SHTileModel freeTile = Combat.Random.RandomFromList(new List<SHTileModel>(zone.Tiles.Where((tile) => { return tile.CanPlaceUnit(); })));
                // Running out of placeable tiles stops the loop early. Units already spawned in
                // this call remain, and lastSpawnUnitEntity points at the last of them.
                if (freeTile == null)
                {
                    Debug.LogError("Free tile to spawn unit not found ! Terminating deploy.");
                    return;
                }
                SHUnit unit = SHModel.Instance.SpawnUnit(unitClass, freeTile);
                // This is replaced on every iteration, so after spawning three units only the
                // third is reachable through LastSpawn.
                lastSpawnUnitEntity = new UnitEntity(unit.Id, "Last");
            }
        }

        /// <summary>
        /// Resolves dotted paths such as "LastSpawn.IsAlive" or "Broodlords". A custom resolver,
        /// when set, takes over completely.
        /// </summary>
        public override IEntity GetChild(string path)
        {
            if (CustomGetChildMethod != null)
            {
                return CustomGetChildMethod(path);
            }
            else
            {
                char[] splitChars = { '.' };
                // Only the first '.' splits the path; the remainder, which may hold further dots,
                // is handed to the child. A path starting with '.' gives index 0 and is looked up
                // whole, without trimming.
                int indexOfSplit = path.IndexOfAny(splitChars);
                string id = path;
                if (indexOfSplit > 0)
                {
                    id = path.Substring(0, indexOfSplit).Trim();
                }
                // "LastSpawn" is matched before the children dictionary because the last-spawn
                // entity is stored under the id "Last", not "LastSpawn". The remainder of the path
                // is resolved by the unit entity, so "LastSpawn.X" returns its child X.
                if (id == "LastSpawn")
                {
                    return (indexOfSplit > 0 && lastSpawnUnitEntity != null) ? lastSpawnUnitEntity.GetChild(path.Substring(indexOfSplit + 1)) : lastSpawnUnitEntity;
                }
                // A matching child that is not an Entity resolves to null, as does an unknown id.
                if (children.ContainsKey(id))
                {
                    if (children[id] is Entity)
                    {
                        return indexOfSplit > 0 ? children[id].GetChild(path.Substring(indexOfSplit + 1)) : children[id];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// No XML state is read or written; ToXml returns the given node unchanged.
        /// </summary>
        public virtual void FromXml(XmlNode node)
        {
        }

        public virtual XmlNode ToXml(XmlNode node)
        {
            return node;
        }

        /// <summary>
        /// Produces an empty list when nothing has been spawned. Otherwise it holds a single
        /// element: the id of the last spawned unit, read through its Unit property.
        /// </summary>
        public override List<object> Serialize()
        {
            List<object> result = new List<object>();
            if (lastSpawnUnitEntity != null)
            {
                result.Add(lastSpawnUnitEntity.Unit.Id);
            }
            return result;
        }

        public override void Deserialize(List<object> data)
        {
            // An empty list clears the last spawn, and the setter detaches its child entity.
            if (data.Count == 0)
            {
                lastSpawnUnitEntity = null;
                return;
            }

            // The element is unboxed as int, so it must hold a boxed int; any other numeric type
            // throws InvalidCastException.
            int lastSpawnUnitId = (int)data[0];
            // A wrapper for the same unit id is kept rather than recreated, so restoring unchanged
            // state leaves the existing child in place.
            if (lastSpawnUnitEntity == null || lastSpawnUnitEntity.GetUnitId() != lastSpawnUnitId)
            {
                lastSpawnUnitEntity = new UnitEntity(lastSpawnUnitId, "Last");
            }
        }
    }
}
