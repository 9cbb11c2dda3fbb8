/*
 * Shows one chapter's Terminator model in the main menu and hides the rest. Init fills a
 * chapter-indexed array of views and hides them all. The public ShowTerminator deactivates every
 * view except the chosen one and passes that one to the private overload, which re-enables drag
 * rotation and activates it either at once or after a delay through a coroutine. CurrentView is
 * the state shared by that path and the delayed coroutine, while SetConfig dresses a chapter's
 * view without changing its visibility.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
    public class MainMenuTerminatorModelHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObjectMouseDragRotate rotateScript;

        [SerializeField]
        private TerminatorCustomizerView Ultramarine;

        [SerializeField]
        private TerminatorCustomizerView BloodAngel;

        [SerializeField]
        private TerminatorCustomizerView SpaceWolf;

        [SerializeField]
        private TerminatorCustomizerView ImperialFist;

        [SerializeField]
        private TerminatorCustomizerView Salamander;

        [SerializeField]
        private TerminatorCustomizerView DarkAngel;

        [SerializeField]
        private TerminatorCustomizerView CrimsonFist;

        [SerializeField]
        private TerminatorCustomizerView NovaMarine;

        [SerializeField]
        private TerminatorCustomizerView FleshTearer;

        [SerializeField]
        private TerminatorCustomizerView AngelOfRedemption;

        [SerializeField]
        private GameObject ModelContainer;

        [SerializeField]
        private GameObject[] nonActiveObjects;

        /// <summary>
        /// Seconds to wait before activating a newly chosen view when UseShowEffect is set.
        /// </summary>
        [SerializeField]
        private float showEffectDelay = 0.5f;

        [SerializeField]
        private bool UseShowEffect;

        /// <summary>
        /// Makes Init do its work only once, whether it is first reached through Awake or called
        /// directly by another component.
        /// </summary>
        private bool inited;

        private TerminatorCustomizerView[] terminators;

        private IEnumerator showEffect;

        #region Properties
        public float ShowEffectDelay
        {
            get { return showEffectDelay; }
            set { showEffectDelay = value; }
        }

        /// <summary>
        /// Nulled at the start of each public ShowTerminator call and set by the private overload;
        /// the delayed show activates whatever this holds when its wait ends.
        /// </summary>
        public TerminatorCustomizerView CurrentView
        { get; private set; }
        #endregion

        #region Monobehavior lifecycle

        void Awake()
        {
            Init();
        }

        #endregion

        #region Methods

        public void Init()
        {
            if (inited)
                return;
            inited = true;

            // GetView casts the chapter to int and uses it as the index into this array, so this
            // slot order is the chapter-to-view mapping; BloodAngel sits in slot 0 although
            // Ultramarine is declared first.
            terminators = new TerminatorCustomizerView[10];
            terminators[0] = BloodAngel;
            terminators[1] = SpaceWolf;
            terminators[2] = Ultramarine;
            terminators[3] = ImperialFist;
            terminators[4] = Salamander;
            terminators[5] = DarkAngel;
            terminators[6] = CrimsonFist;
            terminators[7] = NovaMarine;
            terminators[8] = FleshTearer;
            terminators[9] = AngelOfRedemption;

            // Start not active gameobjects off, so they wont awake
            foreach (var obj in nonActiveObjects)
            {
                if (obj != null)
                    obj.SetActive(false);
            }

            HideTerminator();
        }

        /// <summary>
        /// Stopping the previous coroutine makes rapid chapter switches restart the wait instead of
        /// stacking activations.
        /// </summary>
        void StartShowEffect()
        {
            if (showEffect != null)
                StopCoroutine(showEffect);
            showEffect = ShowEffect();
            StartCoroutine(showEffect);
        }

        IEnumerator ShowEffect()
        {
            yield return new WaitForSeconds(showEffectDelay);
            CurrentView.gameObject.SetActive(true);
        }

        private void ShowTerminator(TerminatorCustomizerView view)
        {
            // The public overload switches drag rotation off and only this line turns it back on,
            // so it stays off while no chapter is shown.
            rotateScript.enabled = true;
            rotateScript.StopRotation();

            // Never true when reached from the public overload, which nulls CurrentView first.
            if (CurrentView == view)
            {
                // this is already shown
                return;
            }
            if (CurrentView != null)
                CurrentView.gameObject.SetActive(false);

            CurrentView = view;

            if (UseShowEffect)
            {
                StartShowEffect();
            }
            else
            {
                view.gameObject.SetActive(true);
            }
        }

        private TerminatorCustomizerView GetView(UnitChapter chapter)
        {
            if (chapter == UnitChapter.None)
                return null;

            return terminators[(int) chapter];
        }

        public void ShowTerminator(UnitChapter chapter)
        {
            TerminatorCustomizerView viewToShow = null;
            rotateScript.enabled = false;
            viewToShow = GetView(chapter);
            CurrentView = null;
            // Null entries are logged before any comparison, so a missing reference is never the
            // shown view; for None every non-null view is deactivated.
            foreach (var terminator in terminators)
            {
                if (terminator == null)
                    Debug.LogError("ShowTerminator: terminator is NULL");
                else if (terminator == viewToShow)
                    ShowTerminator(terminator);
                else
                    terminator.gameObject.SetActive(false);
            }
        }

        public void HideTerminator()
        {
            ShowTerminator(UnitChapter.None);
        }

        /// <summary>
        /// Dresses the chapter's view whether or not it is visible; the weapon objects returned
        /// through the out parameters are discarded.
        /// </summary>
        public void SetConfig(UnitChapter chapter, TerminatorCustomizerView.TerminatorViewConfiguration config, bool showVFX)
        {
            var view = GetView(chapter);
            view.Configure(config);
            GameObject rightWeapon;
            GameObject leftWeapon;
            GameObject topWeapon;
            view.SetWeapons(config.ClassID, chapter, config.RightWeapon, config.LeftWeapon, config.TopWeapon, out rightWeapon, out leftWeapon, out topWeapon);
            view.ShowVfx = showVFX;
        }
        #endregion
    }
}
