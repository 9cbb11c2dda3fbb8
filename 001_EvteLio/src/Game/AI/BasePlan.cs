using System.Collections.Generic;

namespace Game.AI {
    /// <summary>
    /// The task/score loop of an AI plan. Each pass prepares the plan's view of the game, lets it
    /// propose tasks, has every task work out its actions and picks the task with the best score.
    /// </summary>
    public abstract class BasePlan {
        /// <summary>
        /// Called when the AI's turn starts.
        /// </summary>
        public virtual void ResetTurn() {
        }

        /// <summary>
        /// Gathers what the tasks of this pass need.
        /// </summary>
        protected abstract void Prepare();

        protected abstract List<UnitTask> CreateTasks();

        /// <summary>
        /// False while something the plan waits for is still going on, so the turn must not end
        /// even though no task can be done.
        /// </summary>
        protected virtual bool CheckFinal() {
            return true;
        }

        public bool IsFinal {
            get { return this.CheckFinal(); }
        }

        /// <summary>
        /// The task with the highest score among those whose Process succeeded; the first one wins
        /// ties. Null when no task can be done.
        /// </summary>
        public UnitTask FindBestTask() {
            this.Prepare();
            UnitTask best = null;
            foreach (UnitTask task in this.CreateTasks()) {
                if (!task.Process()) {
                    continue;
                }
                if (best == null || task.Score > best.Score) {
                    best = task;
                }
            }
            return best;
        }
    }
}
