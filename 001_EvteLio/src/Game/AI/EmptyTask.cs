using GarroTix.NetworkedCombatSystem.GameActions;

namespace Game.AI {
    /// <summary>
    /// Does nothing: lets the plan move on to its next phase.
    /// </summary>
    public class EmptyTask : UnitTask {
        public EmptyTask(BasePlan plan) : base(plan, null, null) {
        }

        public override double GeneralScore {
            get { return 0.0; }
        }

        public override bool Process() {
            this.actions.Add(new EmptyAction());
            return true;
        }
    }
}
