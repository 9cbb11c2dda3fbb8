/*
 * Reloads a unit's weapon, charging the weapon's ReloadCost in AP and emitting a
 * WeaponReloadedEvent, unless the action is flagged as a cheat.
 */
using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;


namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class ReloadAction : BaseAction
    {
        private int unitId = -1;
        /// <summary>
        /// Not serialized, so a deserialized action always reloads normally.
        /// </summary>
        [NonSerialized]
        bool cheat = false;

        protected ReloadAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ReloadAction(SHUnit unit, SHWeapon weapon)
            : base(unit.OwnerId)
        {
            this.unitId = unit.Id;
            this.Weapon = weapon;
        }
        public SHWeapon Weapon { get; private set; }

        /// <summary>
        /// The unit is looked up by id on each access rather than held.
        /// </summary>
        public override GameUnit Unit
        {
            get { return GameModel.Instance.GetUnit(unitId); }
        }

        public bool Cheat
        {
            get { return cheat; }
            set { cheat = value; }
        }
        
        public override void Execute()
        {
            SHUnit unit = (SHUnit)this.Unit;
            this.Weapon.Reload(this.Cheat);
			
            // A cheat reload still calls Reload with the flag set, but takes no AP and emits no
            // event.
            if (this.Cheat)
                return;

            unit.RemoveAP(this.Weapon.ReloadCost);
            
            this.resultEvents.Add(new WeaponReloadedEvent(unit, Weapon));
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
