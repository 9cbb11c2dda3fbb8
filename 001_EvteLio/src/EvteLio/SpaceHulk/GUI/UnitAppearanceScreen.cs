/*
 * Edits a terminator's head, body, adornment and name. SetTerminator first saves the pending edits
 * to the previous unit, then takes the new unit, its view and its configuration, rebuilds the
 * three switch bars and reconfigures the view. Each switch bar change edits the configuration,
 * writes it back to the unit and raises the appearance-changed event. The screen also listens to
 * GameScreen: an info change rebuilds the view from the unit's stored configuration, and a tab
 * change saves pending edits.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;
using Game.Model.Achievements;

namespace EvteLio.SpaceHulk.GUI
{
    public class UnitAppearanceScreen : MonoBehaviour
    {
        [SerializeField]
        GameObject contents;

        [SerializeField]
        GameObject headPanel;
        [SerializeField]
        SwitchBar headSwitchBar;

        [SerializeField]
        GameObject bodyPanel;
        [SerializeField]
        SwitchBar bodySwitchBar;

        [SerializeField]
        GameObject adornmentsPanel;
        [SerializeField]
        SwitchBar adornmentsSwitchBar;

        [SerializeField]
        UIInput inputLabel;

        [SerializeField]
        MenuButton editNameButton;

        [SerializeField]
        MenuButton doneButton;

        [SerializeField]
        UnitStatsScreen statsScreen;

        GeneratedUnit terminator;
        TerminatorCustomizerView terminatorView;
        TerminatorCustomizerView.TerminatorViewConfiguration viewConfig;

        public bool NameInputActive { get { return contents.gameObject.activeSelf && inputLabel.gameObject.activeSelf; } }

        void Awake()
        {
            GameScreen.Instance.OnTerminatorInfoChanged += ResetTerminatorView;
            GameScreen.Instance.OnTerminatorCustomizatorTabChanged += SaveTerminatorStats;
        }

        /// <summary>
        /// Zero options hides the panel. Labels are 1-based, so an amount of 3 gives "1", "2" and
        /// "3", while index stays the 0-based selection.
        /// </summary>
        void SetSwitchBarOptionsCount(SwitchBar bar, GameObject panel, int amount, int index)
        {
            if (amount == 0)
            {
                panel.SetActive(false);
                return;
            }

            panel.SetActive(true);

            string[] options = new string[amount];
            for (int i = 0; i < amount; i++)
            {
                options[i] = string.Empty + (i + 1);
            }
            bar.SetOptions(options, index);
        }

        void SetSwitchBarsToTerminator()
        {
            int numHeads = terminatorView.Heads.Count;
            int numBodies = terminatorView.BodiesTerminator.Count;
            // The adornment count depends on viewConfig.Body at the time of the call.
            int numAdronaments = terminatorView.NumAdornmentsForBody(viewConfig.Body);

            // The extra leading option stands for Adornment -1. With 2 adornments there are 3
            // options and Adornment 0 shows as index 1; OnChangeAdornments subtracts the 1 again.
            if (numAdronaments != 0)
            {
                numAdronaments++;
            }

            // Librarians get no appearance options, so all three panels are hidden.
            if (viewConfig.ClassID == UnitClassID.Librarian)
            {
                numHeads = 0;
                numBodies = 0;
                numAdronaments = 0;
            }

            SetSwitchBarOptionsCount(headSwitchBar, headPanel, numHeads, viewConfig.Head);
            SetSwitchBarOptionsCount(bodySwitchBar, bodyPanel, numBodies, viewConfig.Body);
            SetSwitchBarOptionsCount(adornmentsSwitchBar, adornmentsPanel, numAdronaments, viewConfig.Adornment + 1);
        }

        /// <summary>
        /// Requires a prior SetTerminator, and rebuilds from the configuration stored on the unit
        /// rather than from the local copy.
        /// </summary>
        void ResetTerminatorView()
        {
            SetTerminator(terminator, terminatorView, terminator.GetViewConfiguration());
        }

        void UpdateTerminatorView()
        {
            // The configuration is written to the unit before the view is reconfigured.
            SaveTerminatorStats();

            terminatorView.ShowVfx = false;
            terminatorView.Configure(viewConfig);
        }

        /// <summary>
        /// Returns early when no unit has been set yet, as on the first SetTerminator. An open name
        /// editor is committed here, so changing the unit or tab keeps a typed name.
        /// </summary>
        public void SaveTerminatorStats()
        {
            if (terminator == null)
            {
                return;
            }
            terminator.SetValuesToCustomizerView(viewConfig);
            if (inputLabel.gameObject.activeSelf == true)
            {
                OnDoneButtonClicked();
            }
        }

        public void SetTerminator(GeneratedUnit unit, TerminatorCustomizerView view, TerminatorCustomizerView.TerminatorViewConfiguration config)
        {
            // Saves using the old unit and configuration before they are replaced.
            SaveTerminatorStats();

            terminator = unit;
            terminatorView = view;
            viewConfig = config;

            SetSwitchBarsToTerminator();
            UpdateTerminatorView();
        }

        public void SetActive(bool on)
        {
            contents.SetActive(on);
        }

        void OnChangeHead()
        {
            int currentIndex = headSwitchBar.GetCurrentIndex();
            viewConfig.Head = currentIndex;
            UpdateTerminatorView();
            // Unit buttons showing this terminator listen for this event and redraw.
            GameScreen.Instance.CallTerminatorAppearanceChanged(terminator);
            AchievementsHelper.SendCustomizeTerminatorMessage();
        }

        void OnChangeBody()
        {
            int currentIndex = bodySwitchBar.GetCurrentIndex();
            viewConfig.Body = currentIndex;
            UpdateTerminatorView();
            GameScreen.Instance.CallTerminatorAppearanceChanged(terminator);
            AchievementsHelper.SendCustomizeTerminatorMessage();
        }

        void OnChangeAdornments()
        {
            int currentIndex = adornmentsSwitchBar.GetCurrentIndex();
            viewConfig.Adornment = currentIndex - 1;
            UpdateTerminatorView();
            GameScreen.Instance.CallTerminatorAppearanceChanged(terminator);
            AchievementsHelper.SendCustomizeTerminatorMessage();
        }
        
        void OnEditButtonClicked()
        {
            SaveTerminatorStats();            

            editNameButton.gameObject.SetActive(false);
            inputLabel.gameObject.SetActive(true);
            doneButton.gameObject.SetActive(true);

            inputLabel.value = terminator.Name;

            // Setting UICamera.selectedObject gives the input field keyboard focus.
            inputLabel.SelectLabel();
            UICamera.selectedObject = inputLabel.gameObject;
        }

        public void OnDoneButtonClicked()
        {            
            // The input is hidden before CallTerminatorInfoChanged. The resulting
            // ResetTerminatorView and SaveTerminatorStats therefore find it inactive and do not
            // call this method again.
            editNameButton.gameObject.SetActive(true);
            inputLabel.gameObject.SetActive(false);
            doneButton.gameObject.SetActive(false);

            terminator.Name = inputLabel.value;
            GameScreen.Instance.CallTerminatorInfoChanged();
            AchievementsHelper.SendCustomizeTerminatorMessage();
        }
    }
}
