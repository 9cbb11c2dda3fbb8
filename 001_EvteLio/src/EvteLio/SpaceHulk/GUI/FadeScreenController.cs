using System;
using System.Collections;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Full-screen black cover. FadeOut makes it opaque, FadeIn clears it; Fading is true while
    /// the cover moves. FadeOutBlockInput also blocks input until the next FadeIn and runs an
    /// action once the screen is black; the exits from a game, save loading and quitting go
    /// through it.
    /// </summary>
    public class FadeScreenController : MonoBehaviour
    {
        [SerializeField]
        private UIWidget cover;

        [SerializeField]
        private GameObject inputBlocker;

        [SerializeField]
        private float fadeTime = 1f;

        private float alpha;
        private IEnumerator fader;

        private static FadeScreenController instance;

        public static FadeScreenController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("FadeScreenController").AddComponent<FadeScreenController>();
                }
                return instance;
            }
        }

        public bool Fading { get; private set; }

        private void Awake()
        {
            instance = this;
            SetAlpha(0f);
            if (inputBlocker != null)
            {
                inputBlocker.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public void FadeOut()
        {
            StartFade(1f, null);
        }

        /// <summary>
        /// Clears the cover and lifts the input block.
        /// </summary>
        public void FadeIn()
        {
            if (inputBlocker != null)
            {
                inputBlocker.SetActive(false);
            }
            StartFade(0f, null);
        }

        /// <summary>
        /// Fades to black with input blocked, then runs onFadedOut.
        /// </summary>
        public void FadeOutBlockInput(Action onFadedOut = null)
        {
            if (inputBlocker != null)
            {
                inputBlocker.SetActive(true);
            }
            StartFade(1f, onFadedOut);
        }

        public void LoadSaveGame(int slotId)
        {
            FadeOutBlockInput(() => SaveGameController.Instance.LoadGame(slotId));
        }

        /// <summary>
        /// Leaves the running game for the main menu.
        /// </summary>
        public void ExitGame()
        {
            FadeOutBlockInput(() => GameManager.Exit(true));
        }

        /// <summary>
        /// Ends the endless mode run and leaves for the main menu.
        /// </summary>
        public void ExitEndlessModeGame()
        {
            EndlessModeContinue.ContinueSignal = EndlessModeContinue.ContinueMode.Stop;
            FadeOutBlockInput(() => GameManager.Exit(true));
        }

        /// <summary>
        /// Leaves the won endless mode mission; the next mission of the run starts from the main
        /// menu scene (EndlessModeContinue).
        /// </summary>
        public void ContinueEndlessMode()
        {
            EndlessModeContinue.Model = WorldModel.Instance;
            EndlessModeContinue.ModelGame = SHModel.Instance;
            EndlessModeContinue.ContinueSignal = EndlessModeContinue.ContinueMode.Continue;
            FadeOutBlockInput(() => GameManager.Exit(true));
        }

        private void StartFade(float target, Action onFinished)
        {
            if (fader != null)
            {
                StopCoroutine(fader);
            }
            fader = Fade(target, onFinished);
            StartCoroutine(fader);
        }

        private IEnumerator Fade(float target, Action onFinished)
        {
            Fading = true;
            float start = alpha;
            float elapsed = 0f;
            while (elapsed < fadeTime && alpha != target)
            {
                elapsed += Time.deltaTime;
                SetAlpha(Mathf.Lerp(start, target, elapsed / fadeTime));
                yield return null;
            }
            SetAlpha(target);
            Fading = false;
            fader = null;

            if (onFinished != null)
            {
                onFinished();
            }
        }

        private void SetAlpha(float value)
        {
            alpha = value;
            if (cover != null)
            {
                cover.alpha = value;
            }
        }
    }
}
