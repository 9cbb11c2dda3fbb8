using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;

namespace Game.AI {
    /// <summary>
    /// What the AI decided: actions to perform, or handing the turn to the next player.
    /// </summary>
    public class Decision {
        public Decision(DecisionType type, List<IAction> actions) {
            this.Type = type;
            this.Actions = actions;
        }

        public DecisionType Type { get; private set; }

        public List<IAction> Actions { get; private set; }
    }
}
