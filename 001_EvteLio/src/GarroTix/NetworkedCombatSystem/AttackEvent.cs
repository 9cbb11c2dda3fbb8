/*
 * Records the outcome of one attack: the attacker, the weapon, the target tile kept as an id, a
 * set of mode flags, and four lists of hit units, doors and flamed tiles. The constructor fixes
 * the basic mode, and the Add and Set methods then fill in results while the attack is resolved.
 * Serialization writes the three target lists through SerializationHelper and sends flamed tiles
 * as tile ids, which are resolved back through SHModel when the event is read. The query methods
 * answer kill and survival questions in two ways. For a close attack they read only MainTarget,
 * the first added target, and for any other attack they scan every entry in the targets list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
    [Serializable]
    public class AttackEvent : BaseEvent, IResultEvent, ISerializable
    {
        public enum AttackEventDirection
        {
            Front,
            Left,
            Right,
            Back
        }
        /// <summary>
        /// -1 marks "no tile", and the tile is looked up from this id on every TargetTile read.
        /// </summary>
        private int targetTileId = -1;

        public enum SpecialAttackType
        {
            Normal,
            Psychic,
            Apothecary,
            ZoneFlamed,
            AcidMaw,
            FeederTendrils,
            FleshHook
        }
        
        [CustomSerialized]
        private readonly List<AttackTarget> targets = new List<AttackTarget>();

        [CustomSerialized]
        private readonly List<AttackTarget> explodedTargets = new List<AttackTarget>();
        [CustomSerialized]
        private readonly List<AttackTarget> volatileTargets = new List<AttackTarget>();
        [CustomSerialized]
        private readonly List<SHTileModel> flamedTiles = new List<SHTileModel>();

        /// <summary>
        /// Deserialization constructor.
        /// </summary>
        protected AttackEvent
            (SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.targets = SerializationHelper.DeserializeList<AttackTarget>(info, "targets");
            this.explodedTargets = SerializationHelper.DeserializeList<AttackTarget>(info, "explodedTargets");
            this.volatileTargets = SerializationHelper.DeserializeList<AttackTarget>(info, "volatileTargets");
            // the flamed tiles travel by id, as the target tile does (tiles are the level's, not serialized)
            this.flamedTiles = SerializationHelper.DeserializeList<int>(info, "flamedTiles").ConvertAll(id => SHModel.Instance.GetTile(id));
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attacker">
        /// A <see cref="SHUnit"/>
        /// </param>
        public AttackEvent(SHUnit attacker,
            SHWeapon weapon,
            SHTileModel targetTile, 
            bool overwatchMode,
            int extendedMode)
        {
            // Only the id is kept, so the tile object itself is never serialized with the event.
            this.targetTileId = (targetTile != null) ? targetTile.Id : -1;
            this.Attacker = attacker;
            this.Weapon = weapon;
            // An attack counts as close when there is no weapon or the weapon has range 1, and the
            // attacker is absent or is not an object unit. A range-1 weapon held by a normal unit
            // gives true, and a range-3 weapon gives false.
            this.CloseAttack = ((this.Weapon == null || this.Weapon.Range == 1) && (attacker == null || attacker.ObjectUnit == false));
            this.Overwatch = overwatchMode;
            this.Jammed = false;
            this.Exploded = false;
            this.MoveBurn = false;
            this.SpecialType = SpecialAttackType.Normal;
            this.ExtendedMode = extendedMode;
            this.ExtendedSoundMode = false;
            this.DefenderHookTile = -1;
            this.Volatile = false;
            this.VolatileStart = false;
            this.VolatileEnd = false;
        }

        // BaseEvent
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            
            // Lists
            SerializationHelper.SerializeList<AttackTarget>(info, "targets", this.targets);            
            SerializationHelper.SerializeList<AttackTarget>(info, "explodedTargets", this.explodedTargets);
            SerializationHelper.SerializeList<AttackTarget>(info, "volatileTargets", this.volatileTargets);
            // Tiles are reduced to ids here, mirroring the id-to-tile conversion in the
            // deserialization constructor.
            SerializationHelper.SerializeList<int>(info, "flamedTiles", this.flamedTiles.ConvertAll(tile => tile.Id));
        }

        // Attacker
        public SHUnit Attacker {get; private set;}
        public SHWeapon Weapon {get; private set;}
        public bool Overwatch { get; private set; }
        public SpecialAttackType SpecialType {get; private set;}
        public string SpecialAttackActionTypeName { get; private set; }
        public string HandlerClass {get; private set;}
        public FlameType FlameType { get; private set; }
        public bool Jammed { get; private set; }
        public bool Exploded {get; private set;}
        public bool MoveBurn { get; private set; }
        public bool FireWallBurn { get; private set; }
        public bool Volatile {get; private set;}
        public bool VolatileStart { get; private set; }
        public bool VolatileEnd { get; private set; }
        public bool CloseAttack {get; private set;}
        public int ExtendedMode { get; private set; }
        public bool ExtendedSoundMode { get; private set; }
        public SHTileModel TargetTile { get { return SHModel.Instance.GetTile(targetTileId); } }
        public int DefenderHookTile { get; private set; }
        public int HookDistance { get; private set; }
        public AttackEventDirection AttackDirection { get; private set; }
        public PsychicAttackType PsychicType { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, so callers attach the turn
        /// event after construction.
        /// </summary>
        public TurnUnitEvent TurnEvent { get; set; }
        // Target

        public bool HasTargets()
        {
            return targets.Count > 0;
        }
        
        /// <summary>
        /// This method is used to calculate how many genestealers were killed during the attack
        /// </summary>
        /// <returns>The killed genestealers count.</returns>
        public int GetKilledGenestealersCount()
        {
            // Close attack means no origin tile
            if (CloseAttack)
            {
                // In a close attack the main target either died (Killed) or beat the attacker
                // (Defended), so whoever died is counted if they are Faction2. A killed Blip with
                // capacity 3 counts as 3, and any other unit counts as 1.
                if (Attacker == null)
                {
                    // NB: All close attacks are now units, but to be safe...
                    return 0;
                }
                if (Weapon == null)
                {
                    return 0;
                }
                //special-case melee
                else if (MainTarget != null && MainTarget.IsUnit())
                {
                    if (MainTarget.Killed)
                    {
                        return MainTarget.Unit.Faction != UnitFaction.Faction2
                            ? 0
                            : (MainTarget.Unit.ClassID == UnitClassID.Blip ? MainTarget.Unit.BlipCapacity : 1);
                    }
                    if (MainTarget.Defended)
                    {
                        return Attacker.Faction != UnitFaction.Faction2
                            ? 0
                            : (Attacker.ClassID == UnitClassID.Blip ? Attacker.BlipCapacity : 1);
                    }
                }

                return 0;
            }

            // For a non-close attack, every Faction2 unit target marked Killed adds to the sum.
            // Exploded and volatile targets are not counted, and entries whose IsUnit() is false
            // are skipped.
            int killedGenestealers = 0;
            foreach (AttackTarget target in this.targets)
            {
                if (target.IsUnit())
                {
                    if(target.Unit.Faction != UnitFaction.Faction2) continue;
                    if(!target.Killed) continue;                
                    if (target.Unit.ClassID == UnitClassID.Blip)
                    {
                        killedGenestealers += target.Unit.BlipCapacity;
                    }
                    else
                    {
                        killedGenestealers++;
                    }
                }
            }
            return killedGenestealers;
        }


        /// <summary>
        /// This returns true in two cases. The attacker's weapon has the given id and killed the
        /// main target, counting Blip capacity or 1. Or a different weapon was used and the main
        /// target defended with a close weapon of that id, counting 1. The CloseAttack flag itself
        /// is not checked.
        /// </summary>
        public bool CheckCloseUnitAttackWinBy(string weaponId, out int killedCount)
        {
            killedCount = 0;

            if (Attacker == null)
            {
                return false;
            }
            if (Weapon == null)
            {
                return false;
            }
            //if attack is with the specified close weapon
            else if (Weapon.Id == weaponId)
            {
                //in case this should never happen
                if (MainTarget == null)
                    return false;
                if (!MainTarget.IsUnit())
                    return false;
                if (!MainTarget.Killed)
                    return false;
                
                killedCount = MainTarget.Unit.ClassID == UnitClassID.Blip ? MainTarget.Unit.BlipCapacity : 1;
                return true;
            }
            //Otherwise, if the defender is the one that killed with the specified close weapon
            else if (MainTarget != null && MainTarget.IsUnit() &&
                     MainTarget.Defended && MainTarget.Unit.GetCloseWeapon().Id == weaponId)
            {
                killedCount = 1;
                return true;
            }

            return false;

        }

        /// <summary>
        /// For non-close attacks, this is true if any killed unit target has the class. For close
        /// attacks it compares the class of whichever side died: the main target if it was killed,
        /// or the attacker if the target defended.
        /// </summary>
        public bool CheckUnitKilled(UnitClassID classId)
        {           
            if (CloseAttack == false)
            {             
                foreach (AttackTarget target in this.targets)
                {
                    if (target.IsUnit())
                    {
                        if (target.Unit.ClassID != classId) continue;
                        if (!target.Killed) continue;
                        return true;
                    }
                }
                return false;
            }
            if (Attacker == null) // No attacker -> No close attack win
            {
                return false;
            }
            if (Weapon == null)
            {
                return false;
            }
            // Else a serie of checks, better done explicit, not opitimized
            // Must be a unit, being killed by unit of classId with his close weapon        
            else if (MainTarget != null && MainTarget.IsUnit()) 
            {
                // Case Unit killed
                if (MainTarget.Killed == true)
                {
                    return MainTarget.Unit.ClassID == classId;
                }
                else if (MainTarget.Defended == true)
                {
                    return Attacker.ClassID == classId;
                }
            }
            return false;
        }

        /// <summary>
        /// This expects a close attack with both Attacker and MainTarget set, since it reads both
        /// without null checks. A Faction1 attacker survives unless the target defended, and a
        /// Faction1 defender survives unless it was killed.
        /// </summary>
        public bool CheckTerminatorSurvivesCloseCombat()
        {   if (Attacker.Faction == UnitFaction.Faction1)
            {
                return !MainTarget.Defended;
            }
            else
            {
                return !MainTarget.Killed;
            }
        }

        /// <summary>
        /// This returns the Faction1 unit on either side of the close fight, or null when neither
        /// side is Faction1.
        /// </summary>
        public SHUnit GetCloseAttackTerminator()
        {
            if (Attacker.Faction == UnitFaction.Faction1)
            {
                return Attacker;
            }
            else if (MainTarget.IsUnit() && MainTarget.Unit.Faction == UnitFaction.Faction1)
            {
                return MainTarget.Unit;
            }
            else return null;
        }


        /// <summary>
        /// The internal lists are returned directly, so a caller that changes them changes the
        /// event's own data.
        /// </summary>
        public List<AttackTarget> ExplodedTargets
        {
            get { return explodedTargets; }
        }

        public List<AttackTarget> VolatileTargets
        {
            get { return volatileTargets; }
        }

        public List<SHTileModel> FlamedTiles
        {
            get { return flamedTiles; }
        }

        public AttackTarget MainTarget
        {
            // The first target added is the main one, so the order of Add calls decides which
            // target the close-attack queries read.
            get { return targets.Count > 0 ? targets[0] : null; }
        }

        public List<AttackTarget> Targets
        {
            get { return targets; }
        }

        private AttackTarget AddTarget(SHUnit unit, SHDoor door, bool killed, bool defended, bool wounded)
        {
            AttackTarget target = new AttackTarget();
            target.Unit = unit;
            target.Door = door;
            // Killed and Defended are made mutually exclusive: if killed=true and defended=true
            // are both passed, both flags end up false.
            target.Killed = killed && !defended;
            target.Defended = !killed && defended;
            target.Wounded = wounded;            
            this.targets.Add(target);
            return target;
        }

        /// <summary>
        /// Exploded targets are always recorded as killed, and they go to their own list, away from
        /// MainTarget and the kill counts.
        /// </summary>
        public void AddExplodedTarget(SHUnit unit, SHDoor door)
        {
            AttackTarget target = new AttackTarget();
            target.Unit = unit;
            target.Door = door;
            target.Killed = true;
            target.Defended = false;
            target.Wounded = false;
            this.explodedTargets.Add(target);
        }

        public void AddVolatileTarget(AttackTarget volatileTarget)
        {
            this.volatileTargets.Add(volatileTarget);
        }

        public void AddFlamedTile(SHTileModel flamedTile)
        {
            this.flamedTiles.Add(flamedTile);
        }

        public AttackTarget AddWoundedTarget(SHUnit unit)
        {
            // Each public Add method picks one outcome: wounded only, killed or not, door, or
            // defended.
            return AddTarget(unit, null, false, false, true);
        }

        public AttackTarget AddTarget(SHUnit unit, bool killed)
        {
            return AddTarget(unit, null, killed, false, false);
        }

        public void AddTarget(SHDoor door, bool killed)
        {
            AddTarget(null, door, killed, false, false);
        }

        public AttackTarget AddDefendedTarget(SHUnit unit)
        {
            return AddTarget(unit, null, false, true, false);
        }

        public void SetJam()
        {
            Jammed = true;
        }
        
        public void SetAttackDirection(AttackEventDirection direction)
        {
            this.AttackDirection = direction;
        }

        public void SetDefenderHookTile(int id, int distance)
        {
            this.DefenderHookTile = id;
            this.HookDistance = distance;
        }

        public void SetSpecialHandled(SpecialAttackType type, string handlerClass = null, string actionClass = null)
        {
            SpecialType = type;
            HandlerClass = handlerClass;
            SpecialAttackActionTypeName = actionClass;
            // Special handling turns off CloseAttack, so the kill queries then take the
            // target-scanning path.
            CloseAttack = false;
        }

        public void SetPsychicType(PsychicAttackType attack)
        {
            this.PsychicType = attack;
        }

        public void SetFlameType(FlameType flameType)
        {
            this.FlameType = flameType;
        }

        public void SetExplosion()
        {
            Exploded = true;
        }

        public void SetMoveBurn()
        {
            MoveBurn = true;
        }

        public void SetFireWallBurn()
        {
            FireWallBurn = true;
        }

        public void SetVolatile()
        {
            Volatile = true;
        }

        public void SetVolatileStart()
        {
            VolatileStart = true;
        }

        /// <summary>
        /// Unlike the other Set methods, this one takes a value, so it can also clear the flag.
        /// </summary>
        public void SetVolatileEnd(bool end)
        {
            VolatileEnd = end;
        }

        public void SetExtendedSoundMode()
        {
            this.ExtendedSoundMode = true;
        }
       
        /// <summary>
        /// This returns the first unit target whose Unit equals the given unit, or null when none
        /// does.
        /// </summary>
        public AttackTarget GetTarget(SHUnit unit)
        {
            foreach (AttackTarget target in targets)
            {
                if (target.IsUnit() && target.Unit == unit)
                {
                    return target;
                }
            }
            return null;
        }
    }
}
