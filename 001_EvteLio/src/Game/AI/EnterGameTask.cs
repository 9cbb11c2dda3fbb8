using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    /// <summary>
    /// Brings a unit waiting in a lurk zone onto the board at the zone's entry point; the nearer
    /// the marines, the better.
    /// </summary>
    public class EnterGameTask : UnitTask {
        public EnterGameTask(BasePlan plan, SHUnit unit) : base(plan, unit, unit.AIData.Group) {
        }

        public override double GeneralScore {
            get { return 3.0; }
        }

        public override bool Process() {
            if (this.unit.LurkPlace == null || this.unit.AP <= 0) {
                return false;
            }
            double marineDistance = (this.plan as SHPlan).EstimateDistanceToClosestMarine(this.unit.LurkPlace.EntryPoint);
            this.scoreModifier = 1.0 / marineDistance;
            this.actions.Add(new PlaceUnitAction(this.unit));
            return true;
        }
    }
}
