using System;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
    /// <summary>
    /// A unit on the board: who owns it, where it stands and faces, its life and action points.
    /// A tile id of -1 means the unit is not on the board. The game's unit class supplies the
    /// stat values (MaxAP, MaxHealth, Initiative, ObjectUnit).
    /// </summary>
    [Serializable]
    public abstract class GameUnit : IUnit, IContainerHolder, ISerializable
    {
        // Protected, so that SerializationHelper sees them on the game's subclass as well.
        protected int id = -1;
        protected int ownerId = -1;
        protected string name = "";
        protected string unitClass = "";
        protected string prefab = "";
        // A new unit is alive with one wound until its game sets its life: object units (the game's AddObjectUnit sets none) must
        // not count as dead once placed, as the servo skull's perception and the mines' logic skip dead ones.
        protected int life = 1;
        protected int ap = 0;
        protected UnitFaction faction = UnitFaction.None;
        protected UnitControllerType controller = UnitControllerType.None;
        protected UnitDirections direction = UnitDirections.None;
        protected int tileId = -1;
        protected int oldTileId = -1;
        protected ObjectContainer container = null;

        protected GameUnit(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Deserialize(this, info, context);
        }

        public GameUnit(string unitClass)
        {
            this.unitClass = unitClass;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            SerializationHelper.Serialize(this, info, context);
        }

        // ------------------ IDENTITY ------------------ //

        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public int OwnerId
        {
            get { return ownerId; }
            set { ownerId = value; }
        }

        public Player OwnerPlayer
        {
            get { return Combat.PlayerManager.GetPlayerById(ownerId); }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Class
        {
            get { return unitClass; }
        }

        public string Prefab
        {
            get { return prefab; }
            set { prefab = value; }
        }

        public int Life
        {
            get { return life; }
            set { life = value; }
        }

        public UnitFaction Faction
        {
            get { return faction; }
            set { faction = value; }
        }

        public UnitControllerType Controller
        {
            get { return controller; }
            set { controller = value; }
        }

        public UnitDirections Direction
        {
            get { return direction; }
            set { direction = value; }
        }

        public ObjectContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// Gives the unit its item container and makes the unit the container's holder.
        /// </summary>
        public void LoadContainer(ObjectContainer container)
        {
            this.container = container;
            container.Assign(this);
        }

        // ------------------ STATS ------------------ //

        public abstract int MaxAP { get; }

        public abstract int MaxHealth { get; }

        public abstract int Initiative { get; }

        /// <summary>
        /// Objects placed as units (mines, sentry guns ...) are kept apart from the fighting units.
        /// </summary>
        public abstract bool ObjectUnit { get; }

        public virtual int AP
        {
            get { return ap; }
        }

        public void SetAP(int value)
        {
            ap = value;
        }

        /// <summary>
        /// Spends AP; it never drops below 0.
        /// </summary>
        public virtual void RemoveAP(int val)
        {
            ap -= val;
            if (ap < 0)
            {
                ap = 0;
            }
        }

        public void ResetAP(bool nextTurn)
        {
            OnAPReset(nextTurn);
        }

        /// <summary>
        /// Refills AP to MaxAP; nextTurn is false when the AP are set at placement or start.
        /// </summary>
        public virtual void OnAPReset(bool nextTurn)
        {
            ap = MaxAP;
        }

        /// <summary>
        /// Called when the turn controller makes this the unit to act.
        /// </summary>
        public virtual void OnTurnStarted()
        {
        }

        // ------------------ TILE ------------------ //

        public int SafeTileId
        {
            get { return tileId; }
        }

        /// <summary>
        /// The tile the unit stands on; for a unit taken off the board by its death or exit the tile
        /// it stood on (oldTileId), which the views of its last event still use; null when it never stood on one.
        /// </summary>
        public TileModel SafeTile
        {
            get
            {
                int id = tileId != -1 ? tileId : oldTileId;
                if (id == -1)
                {
                    return null;
                }
                return Combat.Model.GetTile(id);
            }
        }

        public void SetTileId(int id)
        {
            SetTileIdCallback(id);
            tileId = id;
        }

        /// <summary>
        /// Called with the new tile id before it is stored, so tileId still holds the old one.
        /// </summary>
        public virtual void SetTileIdCallback(int tileId)
        {
        }

        // ------------------ RULES ------------------ //

        public bool CanGo()
        {
            return Combat.TurnController.UnitCanGo(this);
        }

        public bool IsDead()
        {
            return life <= 0;
        }

        public bool IsFree()
        {
            return tileId == -1;
        }

        /// <summary>
        /// Units of the two opposing factions are enemies; a unit of no faction is nobody's enemy.
        /// </summary>
        public bool IsEnemy(GameUnit unit)
        {
            return faction != UnitFaction.None && unit.Faction != UnitFaction.None && faction != unit.Faction;
        }

        public UnitFaction GetEnemyFaction()
        {
            if (faction == UnitFaction.Faction1)
            {
                return UnitFaction.Faction2;
            }
            if (faction == UnitFaction.Faction2)
            {
                return UnitFaction.Faction1;
            }
            return UnitFaction.None;
        }

        /// <summary>
        /// Takes damage off life, down to 0.
        /// </summary>
        public void Hit(int damage, GameUnit attacker)
        {
            life -= damage;
            if (life < 0)
            {
                life = 0;
            }
        }

        /// <summary>
        /// Restores life up to MaxHealth and returns how much was restored.
        /// </summary>
        public virtual int Heal(int hp, GameUnit healer)
        {
            int healed = Math.Max(0, Math.Min(hp, MaxHealth - life));
            life += healed;
            return healed;
        }

        public void KillUnit()
        {
            life = 0;
        }

        /// <summary>
        /// Takes a dead unit off its tile (remembering the tile in oldTileId) and, with
        /// finishTurn, ends its turn if it was the unit to act. False when there was nothing to
        /// process: the unit lives or is already off the board. A unit the tile does not hold as
        /// its unit (an object unit) is left for the subclass to remove.
        /// </summary>
        public virtual bool ProcessDeath(bool finishTurn)
        {
            if (!IsDead() || IsFree())
            {
                return false;
            }
            oldTileId = tileId;
            TileModel tile = SafeTile;
            if (tile.UnitId == id)
            {
                tile.RemoveUnit(this);
            }
            if (finishTurn && Combat.TurnController.GetCurrentUnit() == this)
            {
                Combat.TurnController.FinishUnitTurnQueued();
            }
            return true;
        }

        // ------------------ DIRECTION ------------------ //

        public void TurnLeft()
        {
            direction = TileModel.TurnLeft(direction);
        }

        public void TurnRight()
        {
            direction = TileModel.TurnRight(direction);
        }

        public void Turn180()
        {
            direction = TileModel.Turn180(direction);
        }

        /// <summary>
        /// The direction from the unit's tile towards the tile.
        /// </summary>
        public UnitDirections GetDirection(TileModel tile)
        {
            return SafeTile.GetDirection(tile);
        }

        /// <summary>
        /// One of the four directions, drawn with Combat.Random.
        /// </summary>
        public static UnitDirections RandomDirection
        {
            get { return (UnitDirections)Combat.Random.Next(4); }
        }

        /// <summary>
        /// The four directions and None have the same numbers in both enums.
        /// </summary>
        public static UnitDirections8 DirToDir8(UnitDirections dir)
        {
            return (UnitDirections8)dir;
        }

        public virtual string Dump()
        {
            return string.Format("[{0} id={1} name={2} class={3} owner={4} faction={5} tile={6} dir={7} life={8} ap={9}]",
                GetType().Name, id, name, unitClass, ownerId, faction, tileId, direction, life, AP);
        }
    }
}
