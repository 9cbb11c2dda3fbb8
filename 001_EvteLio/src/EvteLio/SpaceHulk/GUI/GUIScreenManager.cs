using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Keeps a stack of screen states; a state is the set of screens that are shown. Screens
    /// record their Show and Hide in the top state. CreateNewState pushes a copy of the top state
    /// before the screens change, and GotoPreviousState ("Back") pops it and brings the screens of
    /// the state below back: screens that were added are hidden, screens that were hidden are
    /// shown again. The manager lives in the loaded scene, so every scene starts with an empty
    /// stack.
    /// </summary>
    public class GUIScreenManager : MonoBehaviour
    {
        private static GUIScreenManager instance;

        private readonly List<List<GUIScreen>> states = new List<List<GUIScreen>>();

        public static GUIScreenManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("GUIScreenManager").AddComponent<GUIScreenManager>();
                }
                return instance;
            }
        }

        private List<GUIScreen> CurrentState
        {
            get
            {
                if (states.Count == 0)
                {
                    states.Add(new List<GUIScreen>());
                }
                return states[states.Count - 1];
            }
        }

        /// <summary>
        /// Pushes a snapshot of the shown screens; call it before swapping screens so that
        /// GotoPreviousState can undo the swap.
        /// </summary>
        public void CreateNewState()
        {
            states.Add(new List<GUIScreen>(CurrentState));
        }

        /// <summary>
        /// Undoes the last swap. With only one state there is nothing to go back to.
        /// </summary>
        public void GotoPreviousState()
        {
            if (states.Count < 2)
            {
                return;
            }

            List<GUIScreen> leaving = CurrentState;
            states.RemoveAt(states.Count - 1);
            List<GUIScreen> previous = new List<GUIScreen>(CurrentState);

            foreach (GUIScreen screen in leaving)
            {
                if (screen != null && !previous.Contains(screen))
                {
                    screen.Hide();
                }
            }
            foreach (GUIScreen screen in previous)
            {
                if (screen != null)
                {
                    screen.Show();
                }
            }
        }

        /// <summary>
        /// Hides every recorded screen and starts over with one empty state. With immediately set,
        /// the screens are out at once instead of after their transition.
        /// </summary>
        public void ClearAllScreens(bool immediately)
        {
            List<GUIScreen> screens = new List<GUIScreen>();
            foreach (List<GUIScreen> stateScreens in states)
            {
                foreach (GUIScreen screen in stateScreens)
                {
                    if (screen != null && !screens.Contains(screen))
                    {
                        screens.Add(screen);
                    }
                }
            }

            states.Clear();
            foreach (GUIScreen screen in screens)
            {
                screen.Hide();
                if (immediately)
                {
                    screen.CompleteTransition();
                }
            }
            states.Clear();
        }

        public void ScreenShown(GUIScreen screen)
        {
            if (!CurrentState.Contains(screen))
            {
                CurrentState.Add(screen);
            }
        }

        public void ScreenHidden(GUIScreen screen)
        {
            CurrentState.Remove(screen);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
