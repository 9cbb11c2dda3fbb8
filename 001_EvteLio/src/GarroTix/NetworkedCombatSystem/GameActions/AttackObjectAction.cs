/*
 * Spends a unit's weapon AP to attack another unit's logic object, leaving the outcome to that
 * object's Attack method. The attack goes ahead only when the object unit has a logic object that
 * reports itself attackable by the chosen weapon. Otherwise an ActionIllegalEvent is added and no
 * AP is spent.
 */
using System;
using System.Runtime.Serialization;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class AttackObjectAction : BaseAction
	{
		private int unitId = -1;
		private int objectUnitId = -1;
		private string unitItemId;
		
        protected AttackObjectAction(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }

		public AttackObjectAction(SHUnit unit, SHUnit objectUnit, SHUnitItem unitItem)
            : base(unit.OwnerId)
		{
			this.unitId = unit.Id;
            this.objectUnitId = objectUnit.Id;
            this.unitItemId = unitItem.Id;
		}

		public override void Execute ()
		{
			SHUnit unit = SHModel.Instance.GetUnit(unitId);
            SHUnit objUnit = SHModel.Instance.GetUnit(objectUnitId);
			SHUnitItem unitItem = unit.GetItem(unitItemId);
			SHWeapon weapon = unitItem as SHWeapon;

			if (objUnit.LogicObject == null ||
				objUnit.LogicObject.IsAttackable(weapon) == false )
            {
                global::Debug.LogError("Only active logic object can be attacked!");
                resultEvents.Add(new ActionIllegalEvent());
                return;
            }

            // AP is removed before Attack runs, using the weapon's own cost.
            unit.RemoveAP(weapon.ApCost);
            AttackEvent aEvent = objUnit.LogicObject.Attack(unit, weapon);
			resultEvents.Add(aEvent);
		}

        public override bool IsUndoable()
        {
            return true;
        }
	}
}
