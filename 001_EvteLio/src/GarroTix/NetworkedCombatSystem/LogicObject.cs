/*
 * Behaviour objects for static battlefield units, each built around one SHUnit and driven through
 * AfterAction, Attack and IsAttackable. The abstract base does nothing in these calls: it returns
 * no attack event, is never attackable, and hands serialization to SerializationHelper. The power
 * field generator, and the high variant of the sentry gun, scan the tiles in range for the nearest
 * visible, living Faction2 unit. They turn toward it, and they add a turn event to
 * Combat.ActionResolver.ResultEvents only when the facing actually changes. The proximity mine
 * notes the turn it is placed, arms one turn later, and once armed explodes when a qualifying
 * Faction2 unit stands next to it.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.GameActions;

namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// Base for per-unit logic; subclasses override only the hooks they need and keep their own
	/// reference to the unit.
	/// </summary>
	[Serializable]
	public abstract class LogicObject:ISerializable
	{		
		/// <summary>
		/// The unit argument is ignored here, so each subclass must store it itself for its
		/// overrides to work.
		/// </summary>
		public LogicObject(SHUnit unit)
		{
		}
		
		/// <summary>
		/// Deserialization path: field values are restored through SerializationHelper, matching
		/// what GetObjectData writes.
		/// </summary>
		protected LogicObject(SerializationInfo info, StreamingContext context) {
            SerializationHelper.Deserialize(this, info, context);
        }
		
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
        	SerializationHelper.Serialize(this, info, context);
		}
				
		/// <summary>
		/// Default hook is a no-op, so objects without post-action behaviour need no override.
		/// </summary>
		public virtual void AfterAction()
		{
		}
	
		/// <summary>
		/// Null means no attack happened; callers get an event only from subclasses that override
		/// this.
		/// </summary>
		public virtual AttackEvent Attack(SHUnit attacker, SHWeapon weapon)
		{
			return null;
		}
	
		/// <summary>
		/// Base objects are never attackable by any weapon.
		/// </summary>
		public virtual bool IsAttackable(SHWeapon weapon)
		{
			return false;
		}
	}

    [Serializable]
    public class PowerFieldGeneratorLogicObject : LogicObject
    {
        /// <summary>
        /// Unit whose facing and health this object controls; set by the public constructor.
        /// </summary>
        SHUnit thisUnit;
        bool activated;

        protected PowerFieldGeneratorLogicObject(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public PowerFieldGeneratorLogicObject(SHUnit unit)
            : base(unit)
        {
            thisUnit = unit;
        }

        public override void AfterAction()
        {
            // Dead units, and units for which IsFree() is true, do nothing, so no scan or turn
            // event is produced for them.
            if (thisUnit.IsDead() || thisUnit.IsFree())
            {
                return;
            }

            if (!activated && !thisUnit.IsFree())
            {
                activated = true;
            }

            SHTileModel thisTile = thisUnit.SafeTile;
            ArrayList tiles = SHModel.Instance.GetTilesInRange(thisTile, GameConstants.PowerFieldGeneratorRange);
            SHTileModel targetTile = null;
            int bestDistance = int.MaxValue;
            // One cache is passed by ref to every SHLoSCheck in this scan and is discarded when
            // the method returns.
            var visibilityCache = new Dictionary<int, bool>();
            foreach (SHTileModel curTile in tiles)
            {
                // The filters below keep only tiles other than the generator's own that pass
                // IsEmpty, hold no object unit and hold a living Faction2 unit.
                if (curTile.Id == thisTile.Id)
                {
                    continue;
                }
                if (curTile.IsEmpty())
                {
                    continue;
                }
                if (curTile.ObjectUnit != null)
                {
                    continue;
                }
                if (curTile.Unit == null)
                {
                    continue;
                }
                if (curTile.Unit.Faction != UnitFaction.Faction2)
                {
                    continue;
                }
                if (curTile.Unit.IsDead())
                {
                    continue;
                }

                // Line of sight is checked last, after the cheaper filters have already dropped
                // most tiles.
                if (!ActionHelper.SHLoSCheck(thisTile, curTile, null, ref visibilityCache))
                {
                    continue;
                }

                int curDist = curTile.Distance(thisTile);
                // Strict less-than keeps the first tile found at the minimum distance; with tiles
                // at distances 3, 2, 2 in list order, the first tile at 2 wins.
                if (curDist < bestDistance)
                {
                    bestDistance = curDist;
                    targetTile = curTile;
                }
            }

            if (targetTile == null)
            {
                return;
            }

            UnitDirections targetDir = thisTile.GetDirection(targetTile);
            bool directionChanged = false;
            if (targetDir != thisUnit.Direction)
            {
                thisUnit.Direction = targetDir;
                directionChanged = true;
            }

            // No event is queued when the unit already faces the target, so the result list only
            // records real turns.
            if (directionChanged)
            {
                Combat.ActionResolver.ResultEvents.Add(new SimpleTurnUnitEvent(thisUnit));
            }
        }

        public override bool IsAttackable(SHWeapon weapon)
        {
            // Alive and either no weapon or a range-1 weapon: a Range 1 weapon qualifies, a Range
            // 3 weapon does not.
            return !thisUnit.IsDead() && ((weapon == null) || (weapon.Range == 1));
        }

        public override AttackEvent Attack(SHUnit attacker, SHWeapon weapon)
        {
            // Every attack deals exactly 1 damage whatever the weapon; on death the unit exits and
            // its tile recomputes object blocks so blocking reflects the removed unit.
            thisUnit.Hit(1, attacker);
            if (thisUnit.IsDead())
            {
                thisUnit.Exit();
                thisUnit.SafeTile.RecalculateObjectBlocks();
            }
            AttackEvent result = new AttackEvent(attacker, weapon, thisUnit.SafeTile, false, -1);
            // The target entry carries whether this hit killed the unit.
            result.AddTarget(thisUnit, thisUnit.IsDead());

            return result;
        }
    }


    [Serializable]
    public class ProximityMineLogicObject : LogicObject
    {
        #region Private fields

        private SHUnit mineUnit;            
        /// <summary>
        /// TurnsCount value from which the mine counts as armed; set once on placement.
        /// </summary>
        private int armTurn;
        /// <summary>
        /// Latches true the first time AfterAction sees the unit with IsFree() false.
        /// </summary>
        private bool placed;
        /// <summary>
        /// Once true, every later AfterAction returns immediately, so a mine explodes at most once.
        /// </summary>
        private bool exploded;

        #endregion Private fields

        #region Constructors

        protected ProximityMineLogicObject(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ProximityMineLogicObject(SHUnit unit)
            : base(unit)
        {
            mineUnit = unit;
            Armed = false;                                          
        }

        #endregion Constructors

        #region Properties

        public bool Armed { get; private set; }

        #endregion Properties

        #region Public methods

        public override void AfterAction()
        {
            if(exploded)
            {
                return;
            }
            // Arming is delayed one turn: placed while TurnsCount is 4 gives armTurn 5, and Armed
            // becomes true on the first AfterAction with TurnsCount at least 5.
            if(!placed && !mineUnit.IsFree())
            {
                placed = true;
                armTurn = SHTurnController.Instance.TurnsCount + 1;
            }

            if(placed && !Armed && (armTurn <= SHTurnController.Instance.TurnsCount))
            {
                Armed = true;
            }
            
            if (Armed)
            {
                SHTileModel curTile = mineUnit.SafeTile;
                // Only adjacent tiles are checked, not a wider range.
                System.Collections.ArrayList neighs = curTile.GetNeighbours();
                foreach (SHTileModel neighTile in neighs)
                {
                    // A neighbour triggers the mine only if it holds a living, non-dormant,
                    // non-frozen Faction2 unit.
                    SHUnit targetUnit = neighTile.Unit;
                    if(targetUnit == null)
                    {
                        continue;
                    }
                    if (targetUnit.IsDead())
                    {
                        continue;
                    }
                    if (targetUnit.Faction != UnitFaction.Faction2)
                    {
                        continue;
                    }
                    if(targetUnit.Dormant)
                    {
                        continue;
                    }
                    if(targetUnit.Frozen)
                    {
                        continue;
                    }

                    // One qualifying neighbour is enough; scanning stops at the first.
                    exploded = true;
                    break;
                }

                if (exploded)
                {
                    // The event is built at the mine's tile before Exit removes the mine, and the
                    // blast is then applied from that tile.
                    AttackEvent blastAttack = new AttackEvent(mineUnit, null, curTile, false, -1);
                    //Make the mine desappear
                    mineUnit.Exit();
                    // Only the ProximityMineFlamer variant passes multiDamage as true; the blast
                    // never destroys doors.
                    bool multiDamage = (mineUnit.SHID == UnitSHID.ProximityMineFlamer);
                    AttackHelper.DoBlastAttack(blastAttack, mineUnit, curTile, multiDamage, 1, 1, WeaponKitStatsBase.DestroyDoorsMode.Never);
                    // The event is reported to achievements before being queued as a combat
                    // result.
                    Game.Model.Achievements.AchievementsHelper.SendAttackMessage(blastAttack);
                    Combat.ActionResolver.ResultEvents.Add(blastAttack);
                }
            }
        }

        #endregion Public methods
    }

    [Serializable]
    public class TarantulaSentryGunLogicObject : LogicObject
    {
        SHUnit thisUnit;
        bool activated;

        protected TarantulaSentryGunLogicObject(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public TarantulaSentryGunLogicObject(SHUnit unit)
            : base(unit)
        {
            thisUnit = unit;
        }

        public override void AfterAction()
        {
            if (thisUnit.IsDead() || thisUnit.IsFree())
            {
                return;
            }

            if (!activated && !thisUnit.IsFree())
            {
                activated = true;
            }

            // Only the TarantulaSentryGunHigh variant tracks targets here; the other variants
            // never turn during AfterAction.
            if(thisUnit.SHID == UnitSHID.TarantulaSentryGunHigh)
            {
                SHTileModel thisTile = thisUnit.SafeTile;
                ArrayList tiles = SHModel.Instance.GetTilesInRange(thisTile, GameConstants.TarantulaSentryGunRange);
                SHTileModel targetTile = null;
                int bestDistance = int.MaxValue;
                var visibilityCache = new Dictionary<int, bool>();
                // Same target search as the power field generator: the nearest visible, living
                // Faction2 unit on a tile that passes IsEmpty and holds no object unit, with ties
                // kept in list order.
                foreach (SHTileModel curTile in tiles)
                {
                    if (curTile.Id == thisTile.Id)
                    {
                        continue;
                    }
                    if (curTile.IsEmpty())
                    {
                        continue;
                    }
                    if (curTile.ObjectUnit != null)
                    {
                        continue;
                    }
                    if (curTile.Unit == null)
                    {
                        continue;
                    }
                    if (curTile.Unit.Faction != UnitFaction.Faction2)
                    {
                        continue;
                    }
                    if (curTile.Unit.IsDead())
                    {
                        continue;
                    }

                    if (!ActionHelper.SHLoSCheck(thisTile, curTile, null, ref visibilityCache))
                    {
                        continue;
                    }

                    int curDist = curTile.Distance(thisTile);
                    if (curDist < bestDistance)
                    {
                        bestDistance = curDist;
                        targetTile = curTile;
                    }
                }

                if (targetTile != null)
                {
                    TurnTowards(targetTile);
                }
            }

        }

        /// <summary>
        /// Public so the gun can also be turned from outside AfterAction; the direction is measured
        /// from the gun's current tile.
        /// </summary>
        public void TurnTowards(SHTileModel targetTile)
        {
            UnitDirections targetDir = thisUnit.SafeTile.GetDirection(targetTile);
            bool directionChanged = false;
            if (targetDir != thisUnit.Direction)
            {
                thisUnit.Direction = targetDir;
                directionChanged = true;
            }

            if (directionChanged) 
            {
                // A turn event is emitted only on an actual change of facing.
                Combat.ActionResolver.ResultEvents.Add(new TarantulaSentryGunTurnEvent(thisUnit));          
            }
        }

        /// <summary>
        /// Gives the same result as the generator: false when dead, otherwise true for no weapon or
        /// a range-1 weapon.
        /// </summary>
        public override bool IsAttackable(SHWeapon weapon)
        {
            bool result = false;
            if (thisUnit.IsDead())
            {
                result = false;
            }
            else if ((weapon == null) || (weapon.Range == 1))
            {
                result = true;
            }

            return result;
        }

        public override AttackEvent Attack(SHUnit attacker, SHWeapon weapon)
        {
            // One damage per attack; on death, exit and recompute the tile's object blocks before
            // building the event.
            thisUnit.Hit(1, attacker);
            if (thisUnit.IsDead())
            {
                thisUnit.Exit();
                thisUnit.SafeTile.RecalculateObjectBlocks();
            }
            AttackEvent result = new AttackEvent(attacker, weapon, thisUnit.SafeTile, false, -1);
            result.AddTarget(thisUnit, thisUnit.IsDead());

            return result;
        }
    }
}
