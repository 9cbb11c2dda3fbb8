using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    /// <summary>
    /// Moves a genestealer to a tile it can reach. Enraged units close in on the marines and the
    /// attack zones; defensive units keep to the waiting zones while the map has any. Only moves
    /// that improve the tile value are proposed, and the gain becomes the score modifier.
    /// </summary>
    public class GSMoveTask : UnitTask {
        private SHPlan shPlan;
        private SHTileModel tile;

        public GSMoveTask(BasePlan plan, SHUnit unit, GamePathNode node) : base(plan, unit, unit.AIData.Group) {
            this.shPlan = this.plan as SHPlan;
            this.tile   = node.Tile;
        }

        public override double GeneralScore {
            get { return 2.0; }
        }

        public override bool Process() {
            if (this.tile.Id == this.unit.SafeTileId) {
                return false;
            }
            double currentValue = this.EstimateTileValue(this.unit.SafeTile);
            double targetValue  = this.EstimateTileValue(this.tile);
            if (targetValue <= currentValue) {
                return false;
            }
            this.scoreModifier = targetValue - currentValue;
            this.actions.Add(new SHMoveAction(this.unit, this.tile, TurnType.None));
            return true;
        }

        private double EstimateTileValue(SHTileModel target) {
            if (this.unit.AIData.State == AIUnitState.Defensive && this.shPlan.HasWaitingZones) {
                return 1.0 / this.shPlan.EstimateDistanceToClosestWaitingZone(target);
            }
            double value = 1.0 / this.shPlan.EstimateDistanceToClosestMarine(target);
            if (this.shPlan.HasAttackZones) {
                value += 2.0 / this.shPlan.EstimateDistanceToClosestAttackZone(target);
            }
            return value;
        }
    }
}
