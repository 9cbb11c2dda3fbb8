/*
 * Shows a modal notification panel that fades in and displays a heading, with a description or a
 * continue/cancel pair. It then fades out after a delay, waits for any key or click, or waits for
 * a button, depending on how it was opened. Player controls are disabled when the panel is enabled
 * and re-enabled when it is disabled. Update drives the fade from fadeoutTime and autofade, which
 * the Show methods and OnGUI change. When the fade-out finishes, or a button is clicked, the
 * stored handler runs before the panel is deactivated.
 */
using EvteLio.Helpers;
using UnityEngine;
using EvteLio.SpaceHulk;

namespace EvteLio.SpaceHulk.GUI
{
    public class GameNotification : MonoBehaviour
    {
        [SerializeField]
        GameObject background = null;

        [SerializeField]
        UILabel headingLabel = null;

        [SerializeField]
        UILabel descriptionLabel = null;

        [SerializeField]
        UILabel pressAnyKeyLabel = null;

        [SerializeField]
        UIPanel panel = null;

        [SerializeField]
        Transform continueButton = null;

        [SerializeField]
        Transform cancelButton = null;

        /// <summary>
        /// Seconds the panel stays up before fading out when autofade is on.
        /// </summary>
        float displayDuration = 3.5f;
        float fadeoutTime = 0;
        bool autofade = true;

        public delegate void OnContinueDelegate();
        OnContinueDelegate onContinueHandler = null;
        OnContinueDelegate onCancelHandler = null;

        /// <summary>
        /// The panel starts fully transparent so Update can fade it in.
        /// </summary>
        void OnEnable()
        {
            panel.alpha = 0;
            fadeoutTime = Time.time + displayDuration;

            InputManager.Instance.DisableControls();
        }

        void OnDisable()
        {
            // These calls are null-checked, unlike the call in OnEnable, so disabling still works
            // when either manager instance is missing.
            if (InputManager.Instance != null) InputManager.Instance.EnableControls();
            if (IngameGUIManager.Instance != null) IngameGUIManager.Instance.UpdateGUI();
        }

        void SetButtonVisibility (bool pressAnyKey, bool desc, bool cont, bool cancel)
        {
            pressAnyKeyLabel.enabled = pressAnyKey;
            descriptionLabel.enabled = desc;
            continueButton.gameObject.SetActive(cont);
            cancelButton.gameObject.SetActive(cancel);
        }

        public void Hide()
        {
            IngameGUIManager.SetActive(gameObject, false);
        }

        /// <summary>
        /// The "press any key" label is shown only when the panel will not fade out by itself. The
        /// two layouts then move the heading and description to different heights.
        /// </summary>
        public void Show(string heading, string description, bool autofade, OnContinueDelegate onContinueHandler)
        {
            SetButtonVisibility(!autofade, true, false, false);

            IngameGUIManager.Instance.Hide(true);

            IngameGUIManager.SetActive(gameObject, true);
            this.onContinueHandler = onContinueHandler;
            this.onCancelHandler = null;

            if (autofade)
            {
                headingLabel.transform.localPosition = new Vector3(0, 20, 0);
                descriptionLabel.transform.localPosition = new Vector3(0, -3, 0);
            }
            else
            {
                headingLabel.transform.localPosition = new Vector3(0, 34, 0);
                descriptionLabel.transform.localPosition = new Vector3(0, 10, 0);
            }

            headingLabel.text = heading;
            descriptionLabel.text = description;
            this.autofade = autofade;
            // The timer is reset here as well as in OnEnable, because OnEnable does not run again
            // when Show is called on a panel that is already active.
            fadeoutTime = Time.time + displayDuration;

        }

        public void Show(string heading, string description, bool autofade)
        {
            Show(heading, description, autofade, null);
        }

        /// <summary>
        /// Used for a yes/no question. The modal collider blocks clicks to the UI behind it, only
        /// the two buttons and the heading are shown, and autofade is cleared so the panel stays
        /// until a button is clicked.
        /// </summary>
        public void ShowContinueCancel(string heading, OnContinueDelegate onContinueHandler, OnContinueDelegate onCancelHandler)
        {
            InputManager.Instance.DisableControls();

            NGUIHelper.CreateModalCollider(gameObject);

            SetButtonVisibility(false, false, true, true);

            IngameGUIManager.Instance.Hide(true);

            IngameGUIManager.SetActive(gameObject, true);
            this.onContinueHandler = onContinueHandler;
            this.onCancelHandler = onCancelHandler;

            headingLabel.transform.localPosition = new Vector3(0, 34, 0);
            headingLabel.text = heading;
            autofade = false;
        }

        void Update()
        {
            // Without autofade, fadeoutTime is pushed 200 seconds ahead every frame, so the panel
            // stays opaque for as long as autofade is off.
            if (!autofade) fadeoutTime = Time.time + 200;

            if (Time.time < fadeoutTime)
            {
                // This eases alpha toward the target by a frame-rate-scaled fraction. At 60 fps
                // the factor is 7/60 ≈ 0.117, so each frame covers about 12% of the remaining gap.
                panel.alpha = Mathf.Lerp(panel.alpha, 1, Time.deltaTime * 7);
            }
            else
            {
                panel.alpha = Mathf.Lerp(panel.alpha, 0, Time.deltaTime * 7);
                // The fade-out counts as finished below 0.01 alpha. The continue handler then
                // runs, including for auto-fading notices, before the panel is deactivated.
                if (panel.alpha < 0.01)
                {
                    if (onContinueHandler != null) onContinueHandler();
                    IngameGUIManager.SetActive(gameObject, false);
                }
            }
        }

        void OnGUI()
        {
            if (Event.current.isKey || Event.current.isMouse)
            {
                // Input dismisses the panel only while the "press any key" label is shown and the
                // panel is nearly opaque, so input during the fade-in is ignored. Turning autofade
                // on with fadeoutTime 0 starts the fade-out on the next Update.
                if (pressAnyKeyLabel.enabled && panel.alpha > 0.95f)
                {
                    autofade = true;
                    fadeoutTime = 0;
                }

                // Every key and mouse event is consumed while the panel is enabled, even when it
                // does not dismiss the panel.
                Event.current.Use();
            }
        }

        /// <summary>
        /// The clicked button is identified by its GameObject name. Each branch runs its handler,
        /// if one was given, and then deactivates the panel; any other sender is ignored.
        /// </summary>
        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "YesButton")
            {
                if (onContinueHandler != null) onContinueHandler();
                IngameGUIManager.SetActive(gameObject, false);
            }
            else if (sender.name == "NoButton")
            {
                if (onCancelHandler != null) onCancelHandler();
                IngameGUIManager.SetActive(gameObject, false);
            }
        }
    }
}
