/*
 * Groups board tiles into a mission-scripting zone and publishes their state as named numeric
 * child values that scripts read and write through getter and setter delegates set up in the
 * constructor. FromXml loads zone settings, weapon lists and tile entries; in game it also
 * resolves each tile id to a live tile model and registers the zone on that tile. ToXml writes the
 * same layout back, working out each tile id from a world position. Shot counters, AI settings and
 * the enabled flag travel through Serialize and Deserialize as a positional list. ZoneTile holds
 * each tile's offset, facing, order and id.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace EvteLio.MissionControlSystem
{
    [Serializable]
    public class ZoneEntity : Entity
    {
        /// <summary>
        /// Per weapon id shot counter: TrackShot increments it and GetShotsCount reads it.
        /// Serialize packs it into one "id:count;" string.
        /// </summary>
        private Dictionary<string, int> shotCounts = new Dictionary<string, int>();
        /// <summary>
        /// Increased only by TrackHeavyShot and published read-only as HeavyShotCount.
        /// </summary>
        private int shotHeavyCounts;
        /// <summary>
        /// Stays null until FromXml runs; FromXml fills it only in game. Outside the game it is an
        /// empty list, so the tile-based getters see no tiles.
        /// </summary>
        private List<GarroTix.NetworkedCombatSystem.SHTileModel> tiles;
        /// <summary>
        /// Weapon ids read from RestrictedWeaponsIn; IsRestrictedForShotsIn matches against them
        /// with an exact Contains on weapon.Id.
        /// </summary>
        private List<string> restrictedWeaponsIn = new List<string>();
        private List<string> restrictedWeaponsOut = new List<string>();
        /// <summary>
        /// Weapon ids that IsEmptyTileShotsAllowed accepts, loaded from the EmptyTileAllowedWeapons
        /// XML element.
        /// </summary>
        private List<string> emptyTileAllowedWeapons = new List<string>();
        /// <summary>
        /// One entry per XML tile node, in the same index order as the resolved models in tiles.
        /// </summary>
        [SerializeField]
        public ZoneTile[] ZoneTiles;

        private bool _canExtractSample;
        [SerializeField]
        private float aiValue;
        [SerializeField]
        private int moveCostFactor = 1;
        /// <summary>
        /// The field starts at 10, but FromXml uses 0 when the attribute is absent, so a loaded
        /// zone without aiAmount ends up with 0.
        /// </summary>
        [SerializeField]
        private int aiAmount = 10;
        /// <summary>
        /// Starts at 15, but a missing aiRange attribute in FromXml gives 0.
        /// </summary>
        [SerializeField]
        private int aiRange = 15;
        [SerializeField]
        private Game.AI.AIZoneType aiType;

        public ZoneEntity(string id) : base(id)
        {
            // Starts as an empty array so GetZoneTile and the ToXml loop work before any XML is
            // loaded.
            ZoneTiles = new ZoneTile[0];
            BoolEntity enabled = new BoolEntity("Enabled");
            enabled.CustomValueGet = new EntityValue.CustomValueGetDelegate(value => this.Enabled ? 1 : 0);
            enabled.CustomValueSet = (entityValue, value) =>
            {
                // Any value within float.Epsilon of zero disables the zone. For example 0 gives
                // false, while 0.5 or -1 gives true.
                if (Mathf.Abs(value) <= float.Epsilon)
                {
                    Enabled = false;
                }
                else
                {
                    Enabled = true;
                }

                return value;
            };
            AddChild(enabled);


            EntityValue isAtLeastOneBurning = new BoolEntity("IsAtLeastOneBurning");
            AddChild(isAtLeastOneBurning);
            // Reports 1 when any tile is burning; see onGetIsAtLeastOneBurningHandler.
            isAtLeastOneBurning.CustomValueGet = onGetIsAtLeastOneBurningHandler;


            EntityValue assaultCannonShots = new EntityValue("AssaultCannonFiredIntoCount");
            AddChild(assaultCannonShots);
            // Shouldn't be called from MissionControl
            if (Manager.SceneManager == null || Manager.SceneManager.IsInGame)
            {
                // The getter is attached only in game, so elsewhere this child has no custom
                // getter. The key must equal the weapon.Id that TrackShot recorded.
                assaultCannonShots.CustomValueGet = value => this.GetShotsCount("AssaultCannon");
            }


            EntityValue flamerShots = new EntityValue("FlamerFiredIntoCount");
            AddChild(flamerShots);
            // Shouldn't be called from MissionControl
            if (Manager.SceneManager == null || Manager.SceneManager.IsInGame)
            {
                // Looks up the "HeavyFlamer" counter. The setter below lets scripts overwrite that
                // count.
                flamerShots.CustomValueGet = value => this.GetShotsCount("HeavyFlamer");
                flamerShots.CustomValueSet = (entityValue, value) =>
                {
                    // Fractional input is floored, so 2.9 stores 2. The setter then returns 0
                    // instead of the value written.
                    this.SetShotsCount("HeavyFlamer", Mathf.FloorToInt(value));
                    return 0;
                };
            }


            EntityValue heavyShots = new EntityValue("HeavyShotCount");
            AddChild(heavyShots);
            // Read-only child with no setter; it changes only through TrackHeavyShot.
            heavyShots.CustomValueGet = value => this.shotHeavyCounts;


            EntityValue containsObject = new EntityValue("ContainsObject");
            AddChild(containsObject);
            containsObject.CustomValueGet = value => this.ContainsObject() ? 1 : 0;


            EntityValue canExtractSample = new EntityValue("CanExtractSample");
            AddChild(canExtractSample);
            canExtractSample.CustomValueGet = value => this.CanExtractSample ? 1 : 0;


            EntityValue aiValue = new EntityValue("AIValue");
            AddChild(aiValue);
            aiValue.CustomValueGet = value => this.AIValue;
            aiValue.CustomValueSet = (entityValue, value) =>
            {
                this.AIValue = value;
                return value;
            };


            EntityValue aiAmount = new EntityValue("AIAmount");
            AddChild(aiAmount);
            aiAmount.CustomValueGet = value => this.AIAmount;
            aiAmount.CustomValueSet = (entityValue, value) =>
            {
                // The int cast truncates toward zero, so 3.7 stores 3 and -1.5 stores -1. The
                // original float is still returned.
                this.AIAmount = (int)value;
                return value;
            };

            EntityValue aiRange = new EntityValue("AIRange");
            AddChild(aiRange);
            aiRange.CustomValueGet = value => this.AIRange;
            aiRange.CustomValueSet = (entityValue, value) =>
            {
                this.AIRange = (int)value;
                return value;
            };

            EntityValue aiType = new EntityValue("AIType");
            AddChild(aiType);
            aiType.CustomValueGet = value => (int)this.AIType;
            aiType.CustomValueSet = (entityValue, value) =>
            {
                // Rounds before the enum cast, so 1.6 selects the enum member with value 2.
                this.AIType = (Game.AI.AIZoneType)Mathf.RoundToInt(value);
                return value;
            };

            EntityValue moveCostFactor = new EntityValue("MoveCostFactor");
            AddChild(moveCostFactor);
            moveCostFactor.CustomValueGet = value => this.MoveCostFactor;
            moveCostFactor.CustomValueSet = (entityValue, value) =>
            {
                this.MoveCostFactor = (int)value;
                return value;
            };

            EntityValue terminatorCount = new EntityValue("TerminatorsCount");
            AddChild(terminatorCount);
            // Counts occupied tiles whose unit belongs to Faction1; see UnitsInZoneGetter.
            terminatorCount.CustomValueGet =
                value => this.UnitsInZoneGetter(GarroTix.NetworkedCombatSystem.UnitFaction.Faction1);

            EntityValue genestealerCount = new EntityValue("GenestealerCount");
            AddChild(genestealerCount);
            genestealerCount.CustomValueGet =
                value => this.UnitsInZoneGetter(GarroTix.NetworkedCombatSystem.UnitFaction.Faction2);

            EntityValue flamed = new EntityValue("Flamed");
            AddChild(flamed);
            // Judged from the first tile only. A zone with no tiles reads 0.
            flamed.CustomValueGet = value => this.Tiles.Count > 0 && this.Tiles[0].Flamed ? 1 : 0;
            // Any positive value turns the flame on. The result is SetZoneFlamed's 1 or 0.
            flamed.CustomValueSet = (entityValue, value) => this.SetZoneFlamed(FlameType.ZoneFlame, value > 0);

            //////////////////////////////////////////////////
            /// Obstructed
            ////////////////////////////////////////////////////
            EntityValue obstructed = new EntityValue("Obstructed");
            AddChild(obstructed);
            obstructed.CustomValueGet = value => this.IsZoneObstructed() ? 1 : 0;
            obstructed.CustomValueSet = (entityValue, value) => this.SetZoneObstructed(value > 0);

            EntityValue teleportUnit = new EntityValue("TeleportUnit");
            AddChild(teleportUnit);
            // Write-only trigger. A positive write moves the current unit into this zone; see
            // TeleportUnit.
            teleportUnit.CustomValueSet = (entityValue, value) => this.TeleportUnit(value > 0);

            EntityValue electrified = new EntityValue("Electrified");
            AddChild(electrified);
            // True only when the first tile is flamed and its flame type is ZoneElectricity.
            electrified.CustomValueGet = value => this.Tiles.Count > 0 && this.Tiles[0].Flamed && this.Tiles[0].FlameType == FlameType.ZoneElectricity ? 1 : 0;
            // Writing 0 here also clears ZoneFlame tiles, because the "off" branch of
            // SetZoneFlamed ignores flameType.
            electrified.CustomValueSet = (entityValue, value) => this.SetZoneFlamed(FlameType.ZoneElectricity, value > 0);
            
            EntityValue zoneBlocked = new EntityValue("ZoneBlocked");
            AddChild(zoneBlocked);
            // Same test as Flamed, but with no setter.
            zoneBlocked.CustomValueGet = value => this.Tiles.Count > 0 && this.Tiles[0].Flamed ? 1 : 0;

            SpawnEntity spawn = new SpawnEntity("Spawn");
            AddChild(spawn);

            IsSerializable = true;
        }

        /// <summary>
        /// The weapon lists are appended to and never cleared, so a second call adds the same ids
        /// again. The tiles list is replaced on every call.
        /// </summary>
        public virtual void FromXml(XmlNode node)
        {
            Enabled = GarroTix.Core.XmlHelper.GetAttribute<bool>(node, "enabled", true);
            AIValue = GarroTix.Core.XmlHelper.GetAttribute<float>(node, "aiValue", 0F);
            AIAmount = GarroTix.Core.XmlHelper.GetAttribute<int>(node, "aiAmount", 0);
            AIRange = GarroTix.Core.XmlHelper.GetAttribute<int>(node, "aiRange", 0);
            AIType = GarroTix.Core.XmlHelper.GetAttribute<Game.AI.AIZoneType>(node, "aiType", Game.AI.AIZoneType.None);
            MoveCostFactor = GarroTix.Core.XmlHelper.GetAttribute<int>(node, "moveCostFactor", 1);
            // Reads the same Offsets/tile layout that ToXml writes.
            XmlNodeList tilesNodes = node.SelectNodes("Offsets/tile");
            ZoneTiles = new ZoneTile[tilesNodes.Count];
            tiles = new List<GarroTix.NetworkedCombatSystem.SHTileModel>();
            for (int i = 0; i < ZoneTiles.Length; i++)
            {
                XmlNode tileNode = tilesNodes.Item(i);
                this.ZoneTiles[i] = new ZoneTile();
                this.ZoneTiles[i].FromXml(tileNode);
                // Shouldn't be called from MissionControl
                if (Manager.SceneManager == null || Manager.SceneManager.IsInGame)
                {
                    // The tileId attribute comes from ToXml. AddZone gives each tile a reference
                    // back to this zone.
                    GarroTix.NetworkedCombatSystem.SHTileModel tile =
                        Manager.SHModel.GetTile(GarroTix.Core.XmlHelper.GetAttribute<int>(tileNode, "tileId"));
                    tiles.Add(tile);
                    tile.AddZone(this);
                }
            }

            CanExtractSample = GarroTix.Core.XmlHelper.GetAttribute<bool>(node, "canExtractSample", false);

            XmlNodeList weapons = node.SelectNodes("RestrictedWeaponsIn/weapon");
            foreach (XmlNode weaponNode in weapons)
            {
                restrictedWeaponsIn.Add(weaponNode.InnerText);
            }

            weapons = node.SelectNodes("RestrictedWeaponsOut/weapon");
            foreach (XmlNode weaponNode in weapons)
            {
                restrictedWeaponsOut.Add(weaponNode.InnerText);
            }

            weapons = node.SelectNodes("EmptyTileAllowedWeapons/weapon");
            foreach (XmlNode weaponNode in weapons)
            {
                emptyTileAllowedWeapons.Add(weaponNode.InnerText);
            }
        }

        /// <summary>
        /// Outside the game this returns 0 without touching Tiles. Otherwise it returns 1 as soon
        /// as any tile is flamed, and 0 if none is.
        /// </summary>
        private float onGetIsAtLeastOneBurningHandler(EntityValue sender)
        {
            if (Manager.SceneManager != null && !Manager.SceneManager.IsInGame)
            {
                return 0f;
            }

            foreach (GarroTix.NetworkedCombatSystem.SHTileModel tile in this.Tiles)
            {
                if (tile.Flamed)
                {
                    return 1f;
                }
            }

            return 0f;
        }

        /// <summary>
        /// Returns true if any tile carries an ObjectUnit, or if a non-empty tile holds a Faction1
        /// unit for which HasObject is true. Returns false when tiles is null.
        /// </summary>
        private bool ContainsObject()
        {
            if (this.tiles == null)
            {
                return false;
            }

            foreach (GarroTix.NetworkedCombatSystem.SHTileModel tile in this.tiles)
            {
                // This runs before the IsEmpty check, so a tile that counts as empty can still
                // report an object.
                if (tile.ObjectUnit != null)
                {
                    return true;
                }

                // Skipping empty tiles keeps the next line from reading Unit on a tile that has no
                // unit.
                if (tile.IsEmpty())
                {
                    continue;
                }

                GarroTix.NetworkedCombatSystem.Model.SHUnit unit = tile.Unit;
                if (unit.Faction == GarroTix.NetworkedCombatSystem.UnitFaction.Faction1 && unit.HasObject())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns 0 when no SHModel instance exists. Otherwise it counts non-empty tiles whose
        /// unit belongs to the given faction.
        /// </summary>
        private int UnitsInZoneGetter(GarroTix.NetworkedCombatSystem.UnitFaction faction)
        {
            if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance == null)
            {
                return 0;
            }

            int result = 0;
            foreach (GarroTix.NetworkedCombatSystem.SHTileModel tile in this.tiles)
            {
                if (!tile.IsEmpty() && tile.Unit.Faction == faction)
                {
                    result++;
                }
            }

            return result;
        }

        /// <summary>
        /// Turning off clears only tiles with a ZoneElectricity or ZoneFlame type, whatever
        /// flameType was passed, and returns 0. Turning on builds an event marked ZoneFlamed, runs
        /// a flame attack of flameType over every zone tile with door destruction set to Never, and
        /// records the event in ActionResolver.ResultEvents when that list exists.
        /// </summary>
        private float SetZoneFlamed(FlameType flameType, bool state)
        {
            if (!state)
            {
                foreach (GarroTix.NetworkedCombatSystem.SHTileModel tile in this.Tiles)
                {
                    // Tiles with any other flame type keep their state.
                    if (tile.FlameType != FlameType.ZoneElectricity &&
                        tile.FlameType != FlameType.ZoneFlame)
                    {
                        continue;
                    }
                    tile.ClearFlamedState();
                }

                return 0;
            }

           GarroTix.NetworkedCombatSystem.AttackEvent resultEvent = new GarroTix.NetworkedCombatSystem.AttackEvent(null, null, null, false, -1);
            resultEvent.SetSpecialHandled(GarroTix.NetworkedCombatSystem.AttackEvent.SpecialAttackType.ZoneFlamed);

            GarroTix.NetworkedCombatSystem.AttackHelper.DoFlameAttack(
                resultEvent, this.tiles, null, null, true, flameType, 1, WeaponKitStatsBase.DestroyDoorsMode.Never);

            // When ResultEvents is null, the attack still happens but the event is not recorded.
            if (GarroTix.NetworkedCombatSystem.Combat.ActionResolver.ResultEvents != null)
            {
                GarroTix.NetworkedCombatSystem.Combat.ActionResolver.ResultEvents.Add(resultEvent);
            }
            return 1f;
        }

        /// <summary>
        /// Applies the state to every tile and recalculates that tile's object blocks right away.
        /// Returns 1 for on and 0 for off.
        /// </summary>
        private float SetZoneObstructed(bool state)
        {
            foreach (GarroTix.NetworkedCombatSystem.SHTileModel tile in this.Tiles)
            {
                tile.Obstructed = state;
                tile.RecalculateObjectBlocks();
            }

            return state ? 1 : 0;
        }

        /// <summary>
        /// Moves the unit whose turn it is onto a random zone tile, keeping its facing. A false
        /// state returns 0 and does nothing. A missing current unit or an empty zone logs an error
        /// and returns 0.
        /// </summary>
        private float TeleportUnit(bool state)
        {
            if (!state)
            {
                return 0;
            }

            GarroTix.NetworkedCombatSystem.Model.SHUnit unit =
                GarroTix.NetworkedCombatSystem.SHTurnController.Instance.GetCurrentUnit();
            if (unit == null)
            {
                Debug.LogError("Current unit not found !");
                return 0;
            }

            if (this.Tiles.Count == 0)
            {
                Debug.LogError("Tiles not found in the zone " + this.Name);
                return 0;
            }
            // The unit's view object is first moved to ViewManager.FarPosition, and only then does
            // DeployUnit place the model.
            UnitManager manager = UnitManager.GetInstance(unit);
            if (manager != null)
            {
                manager.transform.position = ViewManager.FarPosition;
            }

            // The tile is picked with Combat.Random, the shared combat random source.
            GarroTix.NetworkedCombatSystem.SHTileModel tileModel =
                ExtensionMethods.RandomFromList(GarroTix.NetworkedCombatSystem.Combat.Random, Tiles);
            Game.Model.Actions.PlaceUnitAction.DeployUnit(
                unit,
                tileModel,
                unit.Direction);

            return 1;
        }

        /// <summary>
        /// True only when every tile is obstructed. A zone with no tiles counts as obstructed.
        /// </summary>
        private bool IsZoneObstructed()
        {
            foreach (GarroTix.NetworkedCombatSystem.SHTileModel tile in this.Tiles)
            {
                if (!tile.Obstructed)
                {
                    return false;
                }
            }

            return true;
        }

        public bool Enabled { get; set; }

        public List<GarroTix.NetworkedCombatSystem.SHTileModel> Tiles
        {
            get { return this.tiles; }
        }

        public override string Description
        {
            get { return "Zones are a collection of tiles that can be referenced as a group."; }
        }

        /// <summary>
        /// Linear search on TileId, the value read from XML (-1 if it was missing). Returns null
        /// when there is no match.
        /// </summary>
        public ZoneTile GetZoneTile(int id)
        {
            if (ZoneTiles == null)
            {
                return null;
            }

            foreach (ZoneTile tile in ZoneTiles)
            {
                if (tile.TileId == id)
                {
                    return tile;
                }
            }

            return null;
        }

        public List<string> RestrictedWeaponsIn
        {
            get { return this.restrictedWeaponsIn; }
        }

        public List<string> RestrictedWeaponsOut
        {
            get { return this.restrictedWeaponsOut; }
        }

        public List<string> EmptyTileAllowedWeapons
        {
            get { return this.emptyTileAllowedWeapons; }
        }

        public bool CanExtractSample
        {
            get
            {
                return this._canExtractSample;
            }

            set
            {
                this._canExtractSample = value;
            }
        }

        public float AIValue
        {
            get
            {
                return this.aiValue;
            }
            set
            {
                this.aiValue = value;
            }
        }

        public int MoveCostFactor
        {
            get
            {
                return this.moveCostFactor;
            }
            set
            {
                this.moveCostFactor = value;
            }
        }

        public int AIAmount
        {
            get
            {
                return this.aiAmount;
            }

            set
            {
                this.aiAmount = value;
            }
        }

        public int AIRange
        {
            get
            {
                return this.aiRange;
            }

            set
            {
                this.aiRange = value;
            }
        }

        public Game.AI.AIZoneType AIType
        {
            get
            {
                return this.aiType;
            }

            set
            {
                this.aiType = value;
            }
        }

        /// <summary>
        /// Uses the first ZoneTile's direction, so the zone needs at least one ZoneTile.
        /// </summary>
        public GarroTix.NetworkedCombatSystem.UnitDirections GetDirection()
        {
            return this.ZoneTiles[0].Direction;
        }

        /// <summary>
        /// Writes type "Zone", the AI settings, one Offsets/tile entry per ZoneTile,
        /// canExtractSample and the three weapon lists. The element names mirror what FromXml
        /// reads. Manager.SceneManager must exist, because each tile id comes from a world-position
        /// lookup.
        /// </summary>
        public virtual XmlNode ToXml(XmlNode node, Vector3 position)
        {
            XmlDocument doc = node.OwnerDocument;
            GarroTix.Core.XmlHelper.SetAttribute(node, "type", "Zone");
            GarroTix.Core.XmlHelper.SetAttribute(node, "aiValue", this.AIValue);
            GarroTix.Core.XmlHelper.SetAttribute(node, "aiAmount", this.AIAmount);
            GarroTix.Core.XmlHelper.SetAttribute(node, "aiRange", this.AIRange);
            GarroTix.Core.XmlHelper.SetAttribute(node, "aiType", this.AIType);
            GarroTix.Core.XmlHelper.SetAttribute(node, "moveCostFactor", this.MoveCostFactor);
            XmlNode tilesNode = node.AppendChild(doc.CreateNode(XmlNodeType.Element, "Offsets", string.Empty));
            foreach (ZoneTile tile in this.ZoneTiles)
            {
                XmlNode tileNode = tilesNode.AppendChild(tile.ToXml(doc));
                // The offset is doubled and the height dropped. For example, position (10,0,4)
                // with offset (1,3) gives (12,0,10).
                Vector3 tilePosition = position + tile.Offset3 * 2;
                tilePosition.y = 0;
                int tileId = Manager.SceneManager.GetTileIdByRealWorldPosition(tilePosition);
                GarroTix.Core.XmlHelper.SetAttribute(tileNode, "tileId", tileId);
            }

            GarroTix.Core.XmlHelper.SetAttribute(node, "canExtractSample", this.CanExtractSample);

            XmlNode restrictedNode = node.AppendChild(doc.CreateNode(XmlNodeType.Element, "RestrictedWeaponsIn", string.Empty));
            foreach (string weaponId in this.restrictedWeaponsIn)
            {
                XmlNode weaponNode = restrictedNode.AppendChild(doc.CreateNode(XmlNodeType.Element, "weapon", string.Empty));
                weaponNode.InnerText = weaponId;
            }

            restrictedNode = node.AppendChild(doc.CreateNode(XmlNodeType.Element, "RestrictedWeaponsOut", string.Empty));
            foreach (string weaponId in this.restrictedWeaponsOut)
            {
                XmlNode weaponNode = restrictedNode.AppendChild(doc.CreateNode(XmlNodeType.Element, "weapon", string.Empty));
                weaponNode.InnerText = weaponId;
            }

            restrictedNode = node.AppendChild(doc.CreateNode(XmlNodeType.Element, "EmptyTileAllowedWeapons", string.Empty));
            foreach (string weaponId in this.emptyTileAllowedWeapons)
            {
                XmlNode weaponNode = restrictedNode.AppendChild(doc.CreateNode(XmlNodeType.Element, "weapon", string.Empty));
                weaponNode.InnerText = weaponId;
            }

            return node;
        }


        /// <summary>
        /// A weapon id seen for the first time starts at 0, so its first shot stores 1.
        /// </summary>
        public void TrackShot(GarroTix.NetworkedCombatSystem.SHWeapon weapon)
        {
            int count;
            if (!this.shotCounts.TryGetValue(weapon.Id, out count))
            {
                count = 0;
            }

            count++;
            this.shotCounts[weapon.Id] = count;
        }

        /// <summary>
        /// Only heavy weapons count. For assault cannon variants and the plasma cannon, a shot into
        /// a tile holding a unit that is not an ObjectUnit is ignored. A tile with no unit, or any
        /// other heavy weapon, adds one to shotHeavyCounts.
        /// </summary>
        public void TrackHeavyShot(GarroTix.NetworkedCombatSystem.SHWeapon weapon, GarroTix.NetworkedCombatSystem.SHTileModel tile)
        {
            if (weapon.Heavy)
            {
                if (weapon.GetWeaponKit().Id == GarroTix.NetworkedCombatSystem.WeaponKitID.AssaultCannon.ToString() ||
                    weapon.GetWeaponKit().Id == GarroTix.NetworkedCombatSystem.WeaponKitID.AssaultCannonMod1.ToString() ||
                    weapon.GetWeaponKit().Id == GarroTix.NetworkedCombatSystem.WeaponKitID.AssaultCannonMod2.ToString() ||
                    weapon.GetWeaponKit().Id == GarroTix.NetworkedCombatSystem.WeaponKitID.PlasmaCannon.ToString())
                {
                    GarroTix.NetworkedCombatSystem.Model.SHUnit unit = tile.Unit;
                    if (unit != null && !unit.ObjectUnit)
                    {
                        return;
                    }
                }

                this.shotHeavyCounts++;
            }
        }

        public int GetShotsCount(string weaponId)
        {
            int count;
            if (!this.shotCounts.TryGetValue(weaponId, out count))
            {
                return 0;
            }

            return count;
        }

        /// <summary>
        /// Overwrites or adds the entry with no check on the value.
        /// </summary>
        public void SetShotsCount(string weaponId, int value)
        {
            this.shotCounts[weaponId] = value;
        }

        public bool IsRestrictedForShotsIn(GarroTix.NetworkedCombatSystem.SHWeapon weapon)
        {
            return this.restrictedWeaponsIn.Contains(weapon.Id);
        }

        public bool IsRestrictedForShotsOut(GarroTix.NetworkedCombatSystem.SHWeapon weapon)
        {
            return this.restrictedWeaponsOut.Contains(weapon.Id);
        }

        public bool IsEmptyTileShotsAllowed(GarroTix.NetworkedCombatSystem.SHWeapon weapon)
        {
            return this.emptyTileAllowedWeapons.Contains(weapon.Id);
        }

        /// <summary>
        /// Fixed positions: 0 Enabled, 1 shot counts, 2 aiValue, 3 aiType name, 4 heavy count, 5
        /// aiAmount, 6 aiRange, 7 moveCostFactor. Deserialize reads the same indices, so both must
        /// change together. Tiles, weapon lists and CanExtractSample are not included.
        /// </summary>
        public override List<object> Serialize()
        {
            List<object> result = new List<object>();
            result.Add(this.Enabled);
            string counts = string.Empty;
            foreach (KeyValuePair<string, int> kvp in this.shotCounts)
            {
                // For example, {HeavyFlamer:2, AssaultCannon:1} becomes
                // "HeavyFlamer:2;AssaultCannon:1;", in dictionary enumeration order.
                counts += kvp.Key + ":" + kvp.Value + ";";
            }

            result.Add(counts);
            result.Add(this.aiValue);
            result.Add(this.aiType.ToString());
            result.Add(this.shotHeavyCounts);
            result.Add(this.aiAmount);
            result.Add(this.aiRange);
            result.Add(this.moveCostFactor);
            return result;
        }

        public override void Deserialize(List<object> data)
        {
            this.Enabled = (bool)data[0];
            // Replaces the dictionary, so counts not present in the data are dropped.
            this.shotCounts = new Dictionary<string, int>();
            string counts = (string)data[1];
            string[] tokens = counts.Split(';');
            foreach (string token in tokens)
            {
                // The trailing ';' written by Serialize leaves an empty last token, which is
                // skipped here.
                if (string.IsNullOrEmpty(token))
                {
                    continue;
                }

                string[] sub = token.Split(':');
                this.shotCounts.Add(sub[0], GarroTix.Core.DataHelper.ParseInt(sub[1]));
            }

            this.aiValue = (float)data[2];
            // Parses the enum name that Serialize wrote with ToString.
            this.aiType = (Game.AI.AIZoneType)System.Enum.Parse(typeof(Game.AI.AIZoneType), (string)data[3]);
            this.shotHeavyCounts = (int)data[4];

            this.aiAmount = (int)data[5];
            this.aiRange = (int)data[6];
            this.moveCostFactor = (int)data[7];

            // Finds the level child with this zone's name and writes Enabled through its "Enabled"
            // value. That value's setter then updates that zone's Enabled property.
            ZoneEntity village = Manager.MissionControlManager.Level.GetChild(this.Name) as ZoneEntity;
            if (village != null)
            {
                EntityValue enabled = village.GetChild("Enabled") as EntityValue;
                if (enabled != null)
                {
                    enabled.Value = this.Enabled ? 1 : 0;
                }
            }
        }
    }

    [Serializable]
    public class ZoneTile
    {
        /// <summary>
        /// Stored in 2D. Offset3 maps the 2D y to world z.
        /// </summary>
        public Vector2 Offset = Vector2.zero;
        public GarroTix.NetworkedCombatSystem.UnitDirections Direction;
        public int Order;

        /// <summary>
        /// Set only by FromXml, with -1 when the attribute is missing. ZoneTile.ToXml does not
        /// write it; ZoneEntity.ToXml adds it afterwards.
        /// </summary>
        private int tileId;

        public ZoneTile()
        {
        }

        public Vector3 Offset3
        {
            get
            {
                return new Vector3(Offset.x, 0, Offset.y);
            }

            set
            {
                Offset = new Vector2(value.x, value.z);
            }
        }

        public int TileId
        {
            get
            {
                return tileId;
            }
        }

        /// <summary>
        /// Vector2ToXml creates the "tile" element that holds the offset. Direction and order are
        /// added as attributes.
        /// </summary>
        public XmlNode ToXml(XmlDocument doc)
        {
            XmlNode result = GarroTix.Core.XmlHelper.Vector2ToXml(Offset, "tile", doc);
            GarroTix.Core.XmlHelper.SetAttribute(result, "direction", Direction.ToString());
            GarroTix.Core.XmlHelper.SetAttribute(result, "order", Order);
            return result;
        }

        public void FromXml(XmlNode data)
        {
            Offset = GarroTix.Core.XmlHelper.XmlToVector2(data);
            Direction = GarroTix.Core.XmlHelper.GetAttribute<GarroTix.NetworkedCombatSystem.UnitDirections>(data, "direction",
                GarroTix.NetworkedCombatSystem.UnitDirections.None);
            // Order and tileId both default to -1 when their attributes are absent.
            Order = GarroTix.Core.XmlHelper.GetAttribute<int>(data, "order", -1);
            tileId = GarroTix.Core.XmlHelper.GetAttribute<int>(data, "tileId", -1);
        }

        /// <summary>
        /// Copies only Offset and Direction, so a clone has Order 0 and tileId 0.
        /// </summary>
        public ZoneTile Clone()
        {
            ZoneTile clone = new ZoneTile
            {
                Offset = Offset,
                Direction = Direction
            };
            return clone;
        }
        /// <summary>
        /// Builds a new array of per-element clones, so changing the copy leaves the original tiles
        /// untouched.
        /// </summary>
        public static ZoneTile[] Clone(ZoneTile[] original)
        {
            ZoneTile[] clone = new ZoneTile[original.Length];
            for (int i = 0; i < original.Length; i++)
            {
                clone[i] = original[i].Clone();
            }

            return clone;
        }
    }
}
