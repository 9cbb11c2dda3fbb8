using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;

namespace Game.AI {
    /// <summary>
    /// Asks the plan for the best task and turns it into a decision. The last handler created is
    /// the current one.
    /// </summary>
    public class AIDecisionHandler {
        private static AIDecisionHandler instance;

        private SHPlan plan;
        private Decision decision;
        private bool decisionMakerCalled;

        public AIDecisionHandler(SHPlan plan) {
            this.plan = plan;
            this.NeedThinkingIndicator = true;
            instance = this;
        }

        public static AIDecisionHandler Instance {
            get { return instance; }
        }

        public SHPlan Plan {
            get { return this.plan; }
        }

        /// <summary>
        /// Null until MakeDecision has run, and again after ClearDecision.
        /// </summary>
        public Decision Decision {
            get { return this.decision; }
        }

        /// <summary>
        /// A decision was made and not cleared yet.
        /// </summary>
        public bool DecisionMakerCalled {
            get { return this.decisionMakerCalled; }
        }

        /// <summary>
        /// Set at the start of each turn, so the thinking indicator shows once per turn.
        /// </summary>
        public bool NeedThinkingIndicator { get; set; }

        public void ClearDecision() {
            this.decision = null;
            this.decisionMakerCalled = false;
        }

        public void ResetTurn() {
            this.plan.ResetTurn();
            this.NeedThinkingIndicator = true;
        }

        public bool IsAIPlayer(Player player) {
            return player != null && player.Controller == UnitControllerType.AI;
        }

        /// <summary>
        /// The best task's actions. Without one the turn ends, unless the plan still waits for
        /// something; then the AI waits with an empty action and decides again.
        /// </summary>
        public void MakeDecision() {
            this.decisionMakerCalled = true;
            UnitTask task = this.plan.FindBestTask();
            if (task != null) {
                List<IAction> actions = new List<IAction>(task.Actions);
                // The unit acted with is selected first, as a player does: the actions read the
                // current unit (ActivateItemAction through ResetSelectedWeaponIfRequired).
                if (task.Unit != null && task.Unit != Combat.TurnController.GetCurrentUnit()) {
                    actions.Insert(0, new SelectUnitAction(task.Unit, false));
                }
                this.decision = new Decision(DecisionType.Action, actions);
            } else if (!this.plan.IsFinal) {
                this.decision = new Decision(DecisionType.Action, new List<IAction> { new EmptyAction() });
            } else {
                this.decision = new Decision(DecisionType.NextPlayer, new List<IAction>());
            }
        }
    }
}
