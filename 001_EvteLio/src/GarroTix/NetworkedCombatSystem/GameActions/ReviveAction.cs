/*
 * Revives an unconscious unit, charging APCost to the unit whose turn it is rather than to the
 * revived unit, and reports the result through the combat ActionResolver's event list.
 */
using System;
using System.Runtime.Serialization;

using GarroTix.NetworkedCombatSystem.Model;


namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class ReviveAction : BaseAction
    {
        public static readonly int APCost = 1;

        protected int unitId = -1;

        protected ReviveAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public ReviveAction(SHUnit unit)
            : base(unit.OwnerId)
        {
            this.unitId = unit.Id;
        }

        public override GameUnit Unit
        {
            get { return GameModel.Instance.GetUnit(unitId); }
        }

        public SHUnit SHUnit
        {
            get { return (SHUnit)this.Unit; }
        }

        public override void Execute()
        {
            SHUnit unit = this.SHUnit;

            // Reviving a conscious unit is rejected with an ActionIllegalEvent and takes no AP.
            if (!unit.Unconscious)
            {
                global::Debug.LogError("Attempt to revive a conscious unit: " + unit.Dump());
                Combat.ActionResolver.ResultEvents.Add(new ActionIllegalEvent());
                return;
            }

            // e.g. with APCost 1, a current unit with 4 AP is left with 3, while the revived unit
            // pays nothing for this action.
            SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
            currentUnit.RemoveAP(APCost);
            unit.Revive(true);

            Combat.ActionResolver.ResultEvents.Add(new UnitRevivedEvent(unit));
        }

        public override bool IsUndoable()
        {
            return true;
        }
    }
}
