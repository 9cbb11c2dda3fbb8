using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.AI {
    /// <summary>
    /// Something the AI could do with a unit (or without one). Process works out the actions and
    /// the score modifier and tells whether the task can be done; the score is the task type's
    /// GeneralScore plus the modifier.
    /// </summary>
    public abstract class UnitTask {
        protected BasePlan plan;
        protected SHUnit unit;
        protected AIGroup group;
        protected List<IAction> actions = new List<IAction>();
        protected double scoreModifier;

        protected UnitTask(BasePlan plan, SHUnit unit, AIGroup group) {
            this.plan  = plan;
            this.unit  = unit;
            this.group = group;
        }

        public abstract double GeneralScore { get; }

        public double Score {
            get { return this.GeneralScore + this.scoreModifier; }
        }

        public SHUnit Unit {
            get { return this.unit; }
        }

        /// <summary>
        /// The actions to perform, in order.
        /// </summary>
        public List<IAction> Actions {
            get { return this.actions; }
        }

        public abstract bool Process();

        public override string ToString() {
            return this.GetType().Name + " (" + (this.unit != null ? this.unit.Dump() : "no unit") + ") score " + this.Score;
        }
    }
}
