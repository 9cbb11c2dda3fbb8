/*
 * Gives a unit the tile chosen as its free-shot target. The constructor keeps only the unit's and
 * the tile's ids, plus the unit's owner. Execute looks both ids up again in SHModel.Instance and
 * passes the tile to the unit.
 */
using System.Runtime.Serialization;
using System;
using GarroTix.NetworkedCombatSystem.Model;
namespace GarroTix.NetworkedCombatSystem.GameActions
{
    [Serializable]
    public class SelectFreeShotTargetAction : BaseAction, ISerializable
    {
        private int unitId = -1, tileId = -1;

        protected SelectFreeShotTargetAction(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public SelectFreeShotTargetAction(SHUnit unit, SHTileModel targetTile) 
            : base(unit.OwnerId)
        {
            this.unitId = unit.Id;
            this.tileId = targetTile.Id;
        }

        public override void Execute()
        {
            // The unit and tile are found again by id when the action runs, not held from when it
            // was built.
            SHUnit unit = SHModel.Instance.GetUnit(this.unitId);
            SHTileModel targetTile = SHModel.Instance.GetTile(this.tileId);
            unit.SetFreeShotTarget(targetTile);
        }

        public override bool IsService()
        {
            return true;
        }
    }
}
