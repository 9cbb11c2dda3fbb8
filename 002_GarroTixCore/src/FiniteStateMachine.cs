using System;
using System.Collections.Generic;

namespace GarroTix.Core
{
    /// <summary>
    /// States and transitions are enum members, kept by number. A transition moves the machine
    /// only from a state it was registered for; from any other state it does nothing.
    /// </summary>
    public class FiniteStateMachine
    {
        /// <summary>
        /// Called after each change with the old state, the new state and the transition; -1 as
        /// transition marks a state set directly with SetCurrentState.
        /// </summary>
        public delegate void StateChangeDelegate(int fromState, int toState, int transition);

        public StateChangeDelegate onStateChange;

        // transition -> (from state -> to state)
        private readonly Dictionary<int, Dictionary<int, int>> transitions = new Dictionary<int, Dictionary<int, int>>();

        private readonly List<int> states = new List<int>();

        private int currentState = -1;

        /// <summary>
        /// Registers every member of the enum; the first one is the state until one is set.
        /// </summary>
        public void AddStates(Type statesEnum)
        {
            foreach (object state in Enum.GetValues(statesEnum))
            {
                states.Add(Convert.ToInt32(state));
            }
            if (currentState == -1 && states.Count > 0)
            {
                currentState = states[0];
            }
        }

        public void AddStateTransition(Enum fromState, Enum toState, Enum transition)
        {
            int trans = Convert.ToInt32(transition);
            Dictionary<int, int> routes;
            if (!transitions.TryGetValue(trans, out routes))
            {
                routes = new Dictionary<int, int>();
                transitions[trans] = routes;
            }
            routes[Convert.ToInt32(fromState)] = Convert.ToInt32(toState);
        }

        /// <summary>
        /// The same transition from each of fromStates to toState.
        /// </summary>
        public void AddGroupTransition(Enum transition, Enum toState, params Enum[] fromStates)
        {
            foreach (Enum fromState in fromStates)
            {
                AddStateTransition(fromState, toState, transition);
            }
        }

        public void SetCurrentState(Enum state)
        {
            int oldState = currentState;
            currentState = Convert.ToInt32(state);
            if (onStateChange != null)
            {
                onStateChange(oldState, currentState, -1);
            }
        }

        public int GetCurrentState()
        {
            return currentState;
        }

        /// <summary>
        /// False, with the state unchanged, when the transition has no route from the current state.
        /// </summary>
        public bool ApplyTransition(Enum transition)
        {
            int trans = Convert.ToInt32(transition);
            Dictionary<int, int> routes;
            int toState;
            if (!transitions.TryGetValue(trans, out routes) || !routes.TryGetValue(currentState, out toState))
            {
                return false;
            }
            int oldState = currentState;
            currentState = toState;
            if (onStateChange != null)
            {
                onStateChange(oldState, toState, trans);
            }
            return true;
        }
    }
}
