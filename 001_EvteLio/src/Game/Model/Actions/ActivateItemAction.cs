/*
 * Carries out one unit's use of an item on a target tile as an undoable action. It stores only the
 * unit, tile and item ids and looks them up in the model singletons when Execute runs. Execute
 * passes the overwatch, auto-fire and extended flags to the item's Activate. It then either
 * publishes the resulting attack events or keeps them in SavedEvents. The static helpers build
 * nested actions for overwatch and free shots, and they can suppress events so callers get them
 * back directly.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Serialization;
using System.Linq;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;

namespace Game.Model.Actions
{
	using GarroTix.Achievements;

    //Use item
    [Serializable]
    public class ActivateItemAction : BaseAction
    {
        /// <summary>
        /// The ids default to -1 and an empty string until the public constructor fills them. Unit,
        /// Target and GetUnitItem look them up again on every access.
        /// </summary>
        protected int unitId = -1;
        protected int targetTileId = -1;
        protected string unitItemId = String.Empty;

        protected bool overwatchMode = false;
        protected bool autoFireMode = false;
        protected int extendedMode = -1; // extended mode for attack events

        /// <summary>
        /// When true, Execute appends attack events to resultEvents. When false, it stores them in
        /// SavedEvents for the static helpers to return.
        /// </summary>
        protected bool sendEvents = true;

        /// <summary>
        /// This field is not serialized, so saved events exist only on the instance that executed.
        /// </summary>
        [NonSerialized]
        private List<AttackEvent> savedEvents;

        protected ActivateItemAction(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }

        public ActivateItemAction(SHUnit unit, SHTileModel targetTile, SHUnitItem unitItem)
            : base(unit.OwnerId)
        {
            unitId = unit.Id;
            targetTileId = targetTile.Id;
            unitItemId = unitItem.Id;
            sendEvents = true;
        }

        public List<AttackEvent> SavedEvents
        {
            get { return savedEvents; }
            private set { savedEvents = value; }
        }

        /// <summary>
        /// Runs an overwatch shot nested in the current action, aimed at the target unit's tile or
        /// else the door's tile. Returns null when sendEvents is true. Otherwise it returns the
        /// saved events, which stay null if Activate fails or yields no event list.
        /// </summary>
        public static List<AttackEvent> ProcessOverwatchAttack(SHUnit unit, object target, bool sendEvents)
        {
            var targetUnit = target as SHUnit;
            var targetDoor = target as SHDoor;
            SHTileModel targetTile = (targetUnit != null) ? targetUnit.SafeTile : targetDoor.Tile;
            var unitItem = unit.GetOverwatchWeapon();
            ActivateItemAction action = new ActivateItemAction(unit, targetTile, unitItem);
            action.OverwatchMode = true;
            action.sendEvents = sendEvents;
            action.ExecuteNested();
            return sendEvents ? null : action.SavedEvents;
        }

        /// <summary>
        /// Fires the free-shot weapon in auto-fire mode at the target from GetFreeShotTarget.
        /// Returns null when there is no target, when events were sent, or when none were saved.
        /// Otherwise it returns only the first saved event.
        /// </summary>
        public static AttackEvent ProcessFreeShot(SHUnit unit, bool sendEvents)
        {
            object target = GetFreeShotTarget(unit);
            if (target == null)
                return null;

            var targetUnit = target as SHUnit;
            var targetDoor = target as SHDoor;
            SHTileModel targetTile = (targetUnit != null) ? targetUnit.SafeTile : targetDoor.Tile;
            var unitItem = unit.GetFreeShotWeapon();
            ActivateItemAction action = new ActivateItemAction(unit, targetTile, unitItem);
            action.AutoFireMode = true;
            action.sendEvents = sendEvents;
            action.ExecuteNested();
            if (sendEvents || action.SavedEvents == null || action.SavedEvents.Count == 0)
                return null;
            return action.SavedEvents[0];
        }

        /// <summary>
        /// Checks the weapon's available tiles in order: first the unit's current free-shot unit,
        /// then its current door, then the first enemy unit found in list order. Returns null when
        /// none of these is in those tiles.
        /// </summary>
        private static object GetFreeShotTarget(SHUnit unit)
        {
            SHWeapon weapon = unit.GetFreeShotWeapon();
            ArrayList enemyTiles = weapon.GetAvailableTiles();
            SHUnit unitTiger;
            SHDoor doorTiger;
            unit.GetCurrentFreeShotTarget(out unitTiger, out doorTiger);
            if (unitTiger != null && enemyTiles.Contains(unitTiger.SafeTile))
                return unitTiger;
            if (doorTiger != null && enemyTiles.Contains(doorTiger.Tile))
                return doorTiger;

            foreach (SHTileModel tile in enemyTiles)
            {
                if (tile.IsEmpty() == false && tile.Unit.IsEnemy(unit))
                    return tile.Unit;
            }

            return null;
        }

        public bool SendEvents
        {
            get { return sendEvents; }
        }

        public bool OverwatchMode
        {
            get { return overwatchMode; }
            set { overwatchMode = value; }
        }

        public bool AutoFireMode
        {
            get { return autoFireMode; }
            set { autoFireMode = value; }
        }

        public int ExtendedMode
        {
            get { return extendedMode; }
            set { extendedMode = value; }
        }

        //---------------------------------------------
		public override GameUnit Unit
        {
            get { return GameModel.Instance.GetUnit(unitId); }
        }

        public SHUnit SHUnit
        {
            get { return Unit as SHUnit; }
        }

        public SHTileModel Target
        {
            get { return SHModel.Instance.GetTile(targetTileId); }
        }

        public string UnitItemId
        {
            get { return unitItemId; }
        }

        protected SHUnitItem GetUnitItem()
        {
            return SHUnit.GetItem(unitItemId);
        }

        /// <summary>
        /// Returns null both when the unit has no item with this id and when the item is not an
        /// SHWeapon.
        /// </summary>
        public SHWeapon GetUnitItemAsWeapon()
        {
            var unitItem = SHUnit.GetItem(unitItemId);
            if (unitItem == null)
                return null;
            return unitItem as SHWeapon;
        }

		//---------------------------------------------------
        public override void Execute()
        {
            SHUnit unit = SHUnit;
            SHTileModel targetTile = Target;
            SHUnitItem unitItem = GetUnitItem();

            // A missing item makes the action illegal before anything is activated, so no
            // free-shot or overwatch state changes.
            if (unitItem == null)
            {
                Debug.LogError("ActivateItemAction: unit item is null for unit: " + unit.Dump());
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            object info;
            // Activate receives the flags positionally, in this order: overwatch, auto-fire,
            // extended mode.
            object[] arguments = new object[] { overwatchMode, autoFireMode, extendedMode };
            bool result = unitItem.Activate(targetTile, out info, arguments);

            // A failed activation returns at once, with no events, no free-shot reset, no
            // overwatch check and no cursor change.
            if (result == false)
                return;

            List<AttackEvent> events = info as List<AttackEvent>;
            if (events != null)
            {
                if (sendEvents == true)
                {
                    // Each attack event is followed directly by its TurnEvent, when it has one.
                    foreach (AttackEvent anEvent in events)
                    {
                        resultEvents.Add(anEvent);
                        if (anEvent.TurnEvent != null)
                            resultEvents.Add(anEvent.TurnEvent);
                    }
                }
                else
                    SavedEvents = events;
            }

            if (unit.HasFreeShot() == true)
                unit.ResetFreeShot();

            // Only a living Faction2 unit that is not a Blip triggers the overwatch check against
            // itself after acting. The hit events it reports are discarded here.
            if (unit.IsDead() == false && unit.Faction == UnitFaction.Faction2 && unit.ClassID != UnitClassID.Blip)
            {
                List<AttackEvent> hitEvents;
                unit.CheckOverwatchAttacksOnMe(true, out hitEvents);
            }

            unit.ResetSelectedWeaponIfRequired();

            CursorManager.Instance.SetDefaultCursor();
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
