using System.Collections;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Base of the menu screens. Show activates the screen's GameObject and lets it grow in,
    /// Hide lets it shrink and deactivates it; State follows Out → TransitioningIn → In →
    /// TransitioningOut → Out. Every Show and Hide is recorded in GUIScreenManager's current state,
    /// so GotoPreviousState can bring the previous set of screens back. Subclasses hook in through
    /// the On* methods instead of Awake.
    /// </summary>
    public class GUIScreen : MonoBehaviour
    {
        /// <summary>
        /// Scale the screen grows from (and shrinks to) during a transition.
        /// </summary>
        private const float TransitionScale = 0.9f;

        [SerializeField]
        private float transitionTime = 0.2f;

        private ScreenStates state = ScreenStates.Out;

        public ScreenStates State
        {
            get { return state; }
        }

        private void Awake()
        {
            OnAwake();
        }

        /// <summary>
        /// Showing a screen that is already in (or coming in) only records it again.
        /// </summary>
        public virtual void Show()
        {
            GUIScreenManager.Instance.ScreenShown(this);

            if ((state == ScreenStates.In || state == ScreenStates.TransitioningIn) && gameObject.activeInHierarchy)
            {
                return;
            }

            StopCoroutine("TransitionOut");
            gameObject.SetActive(true);
            state = ScreenStates.TransitioningIn;
            OnShowHandler();

            if (gameObject.activeInHierarchy && transitionTime > 0f)
            {
                StartCoroutine("TransitionIn");
            }
            else
            {
                FinishTransitionIn();
            }

            OnAfterShow();
        }

        /// <summary>
        /// Hiding a screen that is out only makes sure its GameObject is inactive.
        /// </summary>
        public virtual void Hide()
        {
            GUIScreenManager.Instance.ScreenHidden(this);

            if (state == ScreenStates.Out)
            {
                gameObject.SetActive(false);
                return;
            }
            if (state == ScreenStates.TransitioningOut)
            {
                return;
            }

            StopCoroutine("TransitionIn");
            state = ScreenStates.TransitioningOut;
            OnHideHandler();

            if (gameObject.activeInHierarchy && transitionTime > 0f)
            {
                StartCoroutine("TransitionOut");
            }
            else
            {
                FinishTransitionOut();
            }
        }

        /// <summary>
        /// Ends a running transition at once, e.g. when all screens are cleared for a full-screen
        /// briefing.
        /// </summary>
        public void CompleteTransition()
        {
            if (state == ScreenStates.TransitioningIn)
            {
                StopCoroutine("TransitionIn");
                FinishTransitionIn();
            }
            else if (state == ScreenStates.TransitioningOut)
            {
                StopCoroutine("TransitionOut");
                FinishTransitionOut();
            }
        }

        private IEnumerator TransitionIn()
        {
            float elapsed = 0f;
            while (elapsed < transitionTime)
            {
                transform.localScale = Vector3.one * Mathf.Lerp(TransitionScale, 1f, elapsed / transitionTime);
                elapsed += Time.deltaTime;
                yield return null;
            }
            FinishTransitionIn();
        }

        private IEnumerator TransitionOut()
        {
            float elapsed = 0f;
            while (elapsed < transitionTime)
            {
                transform.localScale = Vector3.one * Mathf.Lerp(1f, TransitionScale, elapsed / transitionTime);
                elapsed += Time.deltaTime;
                yield return null;
            }
            FinishTransitionOut();
        }

        private void FinishTransitionIn()
        {
            transform.localScale = Vector3.one;
            state = ScreenStates.In;
            OnTransitionInFinishHandler();
        }

        private void FinishTransitionOut()
        {
            transform.localScale = Vector3.one;
            state = ScreenStates.Out;
            gameObject.SetActive(false);
            OnTransitionOutFinishHandler();
        }

        /// <summary>
        /// Called from Awake, the first time the screen's GameObject is active.
        /// </summary>
        protected virtual void OnAwake()
        {
        }

        /// <summary>
        /// Called by Show after the GameObject was activated, before the transition starts.
        /// </summary>
        protected virtual void OnShowHandler()
        {
        }

        /// <summary>
        /// Called at the end of Show, once the transition in was started.
        /// </summary>
        protected virtual void OnAfterShow()
        {
        }

        /// <summary>
        /// Called by Hide before the transition out starts.
        /// </summary>
        protected virtual void OnHideHandler()
        {
        }

        protected virtual void OnTransitionInFinishHandler()
        {
        }

        /// <summary>
        /// Called when the screen is out and its GameObject inactive.
        /// </summary>
        protected virtual void OnTransitionOutFinishHandler()
        {
        }
    }
}
