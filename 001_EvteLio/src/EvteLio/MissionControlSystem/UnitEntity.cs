/*
 * Presents one game unit to the mission system as an entity tree: alive, conscious, dormant,
 * stuck, exited and object flags, plus two weapon branches with ammo, reload, loaded and heat
 * values. Init builds the tree with fixed defaults. GameInit then binds getters and setters that
 * read or change the live SHUnit, so mission values track the game rather than stored numbers. The
 * unit is found either by a known id or, while the id is still -1, by its SHID on first access,
 * after which the id is cached.
 */
using EvteLio.TXEditor.Units;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.MissionControlSystem
{
    public class UnitEntity : Entity
    {
        /// <summary>
        /// Known-id path: the unit is fetched once only to learn its SHID for GameInit. unitID is
        /// assigned after GameInit, and Unit resolves by this id from then on.
        /// </summary>
        public UnitEntity(int unitId, string id) : base(id)
        {
            SHUnit unit = SHModel.Instance.GetUnit(unitId);
            Init();
            GameInit(unit.SHID);
            unitID = unitId;
        }

        /// <summary>
        /// SHID-only path: unitID stays -1, so the first read of Unit searches the model by this
        /// SHID.
        /// </summary>
        public UnitEntity(UnitSHID shid) : base(shid.ToString())
        {
            Init();
            GameInit(shid);
        }
        /// <summary>
        /// Editor path: GameInit is not called, so the flags and weapon values keep their Init
        /// defaults and plain storage. Only the weapon Type branches get a child, named after the
        /// editor unit's weapons.
        /// </summary>
        public UnitEntity(TXEditor.Units.Unit unit) : base(unit.SHID)
        {
            EditorUnit = unit;
            Init();
            Weapon1.GetChild("Type").AddChild(new Entity(EditorUnit.Weapon1.ToString()));
            Weapon2.GetChild("Type").AddChild(new Entity(EditorUnit.Weapon2.ToString()));
        }

        public PlayerUnit PlayerUnit { get; private set; }
        /// <summary>
        /// With no cached id, the unit is looked up by SHID, which yields one SHUnit; hence the
        /// warning for Broodlords and the refusal for Blips and Genestealers. A successful lookup
        /// stores the id, so later reads go straight to GetUnit. A failed lookup returns null and
        /// leaves the id at -1, so the next read tries again.
        /// </summary>
        public SHUnit Unit {
            get {
                if (unitID < 0) {
                    if (PlayerUnit.SHID == UnitSHID.Broodlord)
                    {
                        Debug.LW("DANGEROUS: using UnitEntity passing Broodlors SHID. Ambiguity may occur. If you have more than 1 broodlord in the mission - consider using something else.");
                    } else if (PlayerUnit.SHID == UnitSHID.Blip || GenestealerHelper.IsGenestealer(PlayerUnit.ClassID))
                    {
                        Debug.LogError("FATAL: using UnitEntity passing Blip or Genestealer SHID. Cannot find a unit from this.");
                        return null;
                    }
                    SHUnit unit = SHModel.Instance.GetUnitBySHID(PlayerUnit.SHID);
                    if (unit == null)
                    {
                        return null;
                    }
                    unitID = unit.Id;
                    return unit;
                }
                return SHModel.Instance.GetUnit(unitID);
            }
        }
        public TXEditor.Units.Unit EditorUnit { get; set; }
        /// <summary>
        /// Setting zero (within float.Epsilon) kills the unit. Any other value does nothing, so a
        /// dead unit cannot be revived through this value. The value is returned unchanged.
        /// </summary>
        public float setIsAlive(EntityValue sender, float value)
        {
            if (Mathf.Abs(value) <= float.Epsilon)
            {
                Unit.KillUnit();
            }
            return value;
        }
        /// <summary>
        /// Zero hibernates a conscious unit and nonzero revives an unconscious one; a state that
        /// already matches is left alone.
        /// </summary>
        public float SetConscious(EntityValue sender, float value)
        {
            if(Mathf.Abs(value) <= float.Epsilon)
            {
                if (Unit.Conscious)
                {
                    Unit.Hibernate();
                }
            } else
            {
                if (Unit.Unconscious)
                {
                    Unit.Revive(false);
                }
            }
            return value;
        }
        /// <summary>
        /// Zero wakes a dormant unit and nonzero puts an awake unit into dormancy; a state that
        /// already matches causes no call.
        /// </summary>
        public float SetDormant(EntityValue sender, float value)
        {
            if (Mathf.Abs(value) <= float.Epsilon)
            {
                if (Unit.Dormant)
                {
                    Unit.SetWake();
                }
            }
            else
            {
                if (!Unit.Dormant)
                {
                    Unit.SetDormant();
                }
            }
            return value;
        }
        /// <summary>
        /// Binds the live getters and setters. Init must have run first, because the weapon values
        /// are found by child name and cast to EntityValue. With no SHModel instance the method
        /// returns before anything is bound.
        /// </summary>
        private void GameInit(UnitSHID shid)
        {
            if(SHModel.Instance == null)
            {
                return;
            }
            PlayerUnit = UnitsLoader.Instance.PlayerUnits[shid];
            IsAlive.CustomValueGet = getIsAlive;
            IsAlive.CustomValueSet = setIsAlive;
            IsAlive.IsSerializable = false;

            IsConscious.CustomValueGet = getIsConscious;
            IsConscious.CustomValueSet = SetConscious;

            IsDormant.CustomValueGet = getIsDormant;
            IsDormant.CustomValueSet = SetDormant;

            IsStuck.CustomValueGet = getIsStuck;
            IsStuck.CustomValueSet = setIsStuck;

            HasExited.CustomValueGet = getHasExited;
            HasExited.CustomValueSet = setHasExited;
            // Units of the Object class stop here, so HasObject and the weapon values keep plain
            // storage.
            if (this.PlayerUnit.ClassID == UnitClassID.Object) {
                return;
            }
            HasObject.CustomValueGet = getHasObject;
            HasObject.IsSerializable = false;

            EntityValue weapon;
            // Weapon bindings are made only for a non-null, non-empty kit id. Weapon1 maps to
            // GetWeapon(0) and Weapon2 to GetWeapon(1).
            if(PlayerUnit.WeaponKitId1 != null && PlayerUnit.WeaponKitId1 != string.Empty)
            {
                Weapon1.GetChild("Type").AddChild(new Entity(PlayerUnit.WeaponKit1.Id));

                // TotalAmmoLeft and Heat get only getters; ReloadsLeft and LoadedAmmo can also be
                // set.
                weapon = (EntityValue)Weapon1.GetChild("TotalAmmoLeft");
                weapon.CustomValueGet = getWeapon1TotalAmmoLeft;
                weapon.IsSerializable = false;

                weapon = (EntityValue)Weapon1.GetChild("ReloadsLeft");
                weapon.CustomValueGet = getWeapon1ReloadsLeft;
                weapon.CustomValueSet = setWeapon1ReloadsLeft;
                weapon.IsSerializable = false;

                weapon = (EntityValue)Weapon1.GetChild("LoadedAmmo");
                weapon.CustomValueGet = getWeapon1LoadedAmmo;
                weapon.CustomValueSet = setWeapon1LoadedAmmo;
                weapon.IsSerializable = false;

                weapon = (EntityValue)Weapon1.GetChild("Heat");
                weapon.CustomValueGet = getWeapon1Heat;
                weapon.IsSerializable = false;
            }
            if (PlayerUnit.WeaponKitId2 != null && PlayerUnit.WeaponKitId2 != string.Empty)
            {
                Weapon2.GetChild("Type").AddChild(new Entity(PlayerUnit.WeaponKit2.Id));

                weapon = (EntityValue)Weapon2.GetChild("TotalAmmoLeft");
                weapon.CustomValueGet = getWeapon2TotalAmmoLeft;
                weapon.IsSerializable = false;

                weapon = (EntityValue)Weapon2.GetChild("ReloadsLeft");
                weapon.CustomValueGet = getWeapon2ReloadsLeft;
                weapon.CustomValueSet = setWeapon2ReloadsLeft;
                weapon.IsSerializable = false;

                weapon = (EntityValue)Weapon2.GetChild("LoadedAmmo");
                weapon.CustomValueGet = getWeapon2LoadedAmmo;
                weapon.CustomValueSet = setWeapon2LoadedAmmo;
                weapon.IsSerializable = false;

                weapon = (EntityValue)Weapon2.GetChild("Heat");
                weapon.CustomValueGet = getWeapon2Heat;
                weapon.IsSerializable = false;
            }

        }
        /// <summary>
        /// -1 means no unit has been resolved yet; the Unit getter fills it in after a successful
        /// SHID lookup.
        /// </summary>
        int unitID = -1;
        /// <summary>
        /// Creates every child with its default: IsConscious and IsDormant start true, while
        /// IsStuck, HasExited and HasObject start false. These defaults are what readers see
        /// wherever GameInit binds nothing.
        /// </summary>
        private void Init()
        {
            IsAlive = (BoolEntity)AddChild(new BoolEntity("IsAlive"));
            IsAlive.IsSerializable = false;
            IsConscious = (BoolEntity)AddChild(new BoolEntity("IsConscious", true));
            IsDormant = (BoolEntity)AddChild(new BoolEntity("IsDormant", true));
            IsStuck = (BoolEntity)AddChild(new BoolEntity("IsStuck", false));
            HasExited = (BoolEntity)AddChild(new BoolEntity("HasExited", false));
            HasObject = (BoolEntity)AddChild(new BoolEntity("HasObject", false));

            Weapon1 = (Entity)AddChild(new Entity("Weapon1"));
            Weapon1.AddChild(new Entity("Type"));
            Weapon1.AddChild(new EntityValue("TotalAmmoLeft"));
            Weapon1.AddChild(new EntityValue("ReloadsLeft"));
            Weapon1.AddChild(new EntityValue("LoadedAmmo"));
            Weapon1.AddChild(new EntityValue("Heat"));
            
            Weapon2 = (Entity)AddChild(new Entity("Weapon2"));
            Weapon2.AddChild(new Entity("Type"));
            Weapon2.AddChild(new EntityValue("TotalAmmoLeft"));
            Weapon2.AddChild(new EntityValue("ReloadsLeft"));
            Weapon2.AddChild(new EntityValue("LoadedAmmo"));
            Weapon2.AddChild(new EntityValue("Heat"));
}
        public int GetUnitId()
        {
            return unitID;
        }

        public BoolEntity IsAlive { get; private set; }
        public Entity Weapon1 { get; private set; }
        public Entity Weapon2 { get; private set; }
        public BoolEntity IsConscious { get; private set; }
        public BoolEntity IsDormant { get; private set; }
        public BoolEntity IsStuck { get; private set; }
        public BoolEntity HasExited { get; private set; }
        public BoolEntity HasObject { get; private set; }
        #region EV
        /// <summary>
        /// A missing unit reads as alive (1), unlike the other flags below, which read 0 when the
        /// unit is missing.
        /// </summary>
        float getIsAlive(EntityValue sender)
        {
            if (Unit == null)
            {
                return 1;
            }
            return Unit.IsDead() == true ? 0 : 1;
        }
        float getIsConscious(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.Conscious == true ? 1 : 0;
        }
        float getIsDormant(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.Dormant == true ? 1 : 0;
        }
        float getIsStuck(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.Stuck == true ? 1 : 0;
        }
        /// <summary>
        /// Any value whose magnitude exceeds float.Epsilon sets Stuck, so 0.5 counts as true.
        /// </summary>
        float setIsStuck(EntityValue sender, float value)
        {
            Unit.Stuck = Mathf.Abs(value) > float.Epsilon;
            return value;
        }
        float getHasExited(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.ExitedMap == true ? 1 : 0;
        }
        /// <summary>
        /// Nonzero makes the unit exit. Zero does nothing, so an exit cannot be undone here.
        /// </summary>
        float setHasExited(EntityValue sender, float value)
        {
            if (Mathf.Abs(value) > float.Epsilon) {
                Unit.Exit();
            }
            return value;
        }
        float getHasObject(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.HasObject() == true ? 1 : 0;
        }
        float getWeapon1TotalAmmoLeft(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(0).GetTotalAmmoLeft();
        }
        float getWeapon1ReloadsLeft(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(0).RemainClips;
        }
        /// <summary>
        /// The int cast truncates toward zero, so 2.9 sets two clips. The setter returns 0 whatever
        /// value was given.
        /// </summary>
        float setWeapon1ReloadsLeft(EntityValue sender, float value)
        {
            if (Unit == null)
            {
                return 0;
            }
            Unit.GetWeapon(0).RemainClips = (int)value;
            return 0;
        }
        float getWeapon1LoadedAmmo(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(0).LoadedAmmo;
        }
        /// <summary>
        /// Truncates like the reload setter, so 3.7 loads three rounds and -0.5 becomes 0.
        /// </summary>
        float setWeapon1LoadedAmmo(EntityValue sender, float value)
        {
            if (Unit == null)
            {
                return 0;
            }
            Unit.GetWeapon(0).LoadedAmmo = (int)value;
            return 0;
        }
        float getWeapon1Heat(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(0).Heat;
        }
        /// <summary>
        /// The Weapon2 accessors mirror the Weapon1 ones, using weapon index 1.
        /// </summary>
        float getWeapon2TotalAmmoLeft(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(1).GetTotalAmmoLeft();
        }
        float getWeapon2ReloadsLeft(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(1).RemainClips;
        }
        float setWeapon2ReloadsLeft(EntityValue sender, float value)
        {
            if (Unit == null)
            {
                return 0;
            }
            Unit.GetWeapon(1).RemainClips = (int)value;
            return 0;
        }
        float getWeapon2LoadedAmmo(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(1).LoadedAmmo;
        }
        float setWeapon2LoadedAmmo(EntityValue sender, float value)
        {
            if (Unit == null)
            {
                return 0;
            }
            Unit.GetWeapon(1).LoadedAmmo = (int)value;
            return 0;
        }
        float getWeapon2Heat(EntityValue sender)
        {
            if (Unit == null)
            {
                return 0;
            }
            return Unit.GetWeapon(1).Heat;
        }
        #endregion
    }
}
