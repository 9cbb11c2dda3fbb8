using UnityEngine;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Mission selection panel on the campaign screen
    /// </summary>
    public class CampaignScreen : GUIScreen
    {
        /// <summary>
        /// Only Friend and Random count as network modes; Hotseat does not.
        /// </summary>
        public enum MPMode
        {
            None,
            Random,
            Friend,
            Hotseat
        }

        #region Fields

        /// <summary>
        /// The main menu screen for back button
        /// </summary>
        [SerializeField]
        private GUIScreen mainMenuScreen;

        /// <summary>
        /// The continue screen
        /// </summary>
        [SerializeField]
        private GUIScreen continueScreen;

        /// <summary>
        /// The screen for selecting a campaign
        /// </summary>
        [SerializeField]
        private GUIScreen selectCampaignScreen;

        /// <summary>
        /// The screen for selecting a mission - the main start page
        /// </summary>
        [SerializeField]
        private GUIScreen selectMissionScreen;

        /// <summary>
        /// The screen for loading a saved game
        /// </summary>
        [SerializeField]
        private GUIScreen loadMissionScreen;

        [SerializeField]
        private BriefingScreen briefingScreen;

        #endregion

        private GUIScreen currentScreen;
        private MenuButton currentSelectedButton;

        private MPMode mpModeType = MPMode.None;
        private List<SaveSlot> loadGames;

        /// <summary>
        /// Called when [awake].
        /// </summary>
        protected override void OnAwake()
        {
            // Continue always starts inactive, and nothing in this class reactivates it.
            DeactivateButton("ContinueButton");

            // Slots are read once, on awake. The Load button is deactivated when no single-player
            // save exists, and saves made later do not reactivate it.
            loadGames = SaveGameController.Instance.GetSlots(GameType.Single);
            if (loadGames.Count == 0)
            {
                DeactivateButton("LoadButton");
            }
        }

        /// <summary>
        /// Looks only under LeftPanel and ignores a missing child. The child must carry a
        /// MenuButton.
        /// </summary>
        private void DeactivateButton(string name)
        {
            Transform target = this.transform.FindChild("LeftPanel/" + name);
            if (target)
            {
                target.gameObject.GetComponent<MenuButton>().State = MenuButton.ButtonState.Inactive;
            }
        }


        /// <summary>
        /// Switch the style of the currently selected main menu button.
        /// </summary>
        /// <param name="newButton">The new button.</param>
        private void SwitchSelectedButton(MenuButton newButton)
        {
            // The previous button returns to Active before the new one becomes Selected. newButton
            // must not be null.
            if (currentSelectedButton != null)
            {
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            }
            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        /// <summary>
        /// Starts the game.
        /// </summary>
        private void StartGame(GameDifficulty difficulty, string levelName)
        {
            // SetSingleMode runs first, so anything it resets cannot overwrite the level name and
            // difficulty set below.
            GameStartData.SetSingleMode();
            GameStartData.LevelName = levelName;

            GameStartData.GameDifficulty = difficulty;
            // A new state is pushed before hiding, so Back on the briefing returns here through
            // GotoPreviousState.
            GUIScreenManager.Instance.CreateNewState();
            this.Hide();
            selectCampaignScreen.Hide();
            selectMissionScreen.Hide();
            loadMissionScreen.Hide();

            // The notification is hidden again in this same call, because RunBriefing only starts
            // a coroutine.
            NetworkNotification.Show(Localizer.GetText("MENU_TEXT_CAMPAIGN_MISSION_LOADINGMISSIONBRIEFING"), false);
            briefingScreen.Show();
            briefingScreen.RunBriefing();

            NetworkNotification.HideCurrent();
        }

        /// <summary>
        /// Check if we playing multiplayer.
        /// </summary>
        public bool IsNetworkMode
        {
            get
            {
                return (mpModeType == MPMode.Friend || mpModeType == MPMode.Random);
            }
        }

        /// <summary>
        /// Gets or sets the MP mode type - Online Friend, Online Random or Hotseat.
        /// </summary>
        public MPMode MPModeType
        {
            get { return mpModeType; }
            set { mpModeType = value; }
        }

        /// <summary>
        /// Switch the screen to the specified screen.
        /// </summary>
        /// <param name="newScreen">The new screen.</param>
        public void SwitchSubScreen(GUIScreen newScreen)
        {
            // Keeps at most one sub-screen visible; newScreen must not be null.
            if (currentScreen != null)
            {
                currentScreen.Hide();
            }

            currentScreen = newScreen;
            currentScreen.Show();
        }

        public void ShowMissionSelection()
        {
            MenuButton selButton = this.transform.FindChild( "LeftPanel/SelectMissionButton" ).gameObject.GetComponent<MenuButton>();
            if ( selButton == null )
            { return; }
            SwitchSelectedButton( selButton );
            SwitchSubScreen( selectCampaignScreen );
        }

        protected override void OnShowHandler()
        {
        }

        protected override void OnHideHandler()
        {
            if (currentSelectedButton) { currentSelectedButton.State = MenuButton.ButtonState.Active; }
        }

        public void GoToSelectMission()
        {
            MenuButton selButton = this.transform.FindChild("LeftPanel/SelectMissionButton").gameObject.GetComponent<MenuButton>();
            SwitchSelectedButton(selButton);

            SwitchSubScreen(selectCampaignScreen);
        }

        #region Button Calls

        /// <summary>
        /// Called when [button clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "CampaignButton")
            {
                GoToSelectMission();
            }
            else if (sender.name == "BackButton")
            {
                // The state is restored first. The reselect below only changes button styling.
                GUIScreenManager.Instance.GotoPreviousState();

                if (currentScreen == loadMissionScreen)
                {
                    // reselect the mission button on the main screen
                    MenuButton selButton = this.transform.FindChild("LeftPanel/SelectMissionButton").gameObject.GetComponent<MenuButton>();
                    SwitchSelectedButton(selButton);
                }
            }
            else if (sender.name == "LoadButton")
            {
                selectCampaignScreen.Hide();
                selectMissionScreen.Hide();

                // Load and SelectMission senders must be MenuButtons for these casts.
                SwitchSelectedButton((MenuButton)sender);
                SwitchSubScreen(loadMissionScreen);
            }
            else if (sender.name == "ContinueButton")
            {
                // Continue starts a game only when the autosave is inside a mission. Otherwise the
                // click does nothing.
                SaveSlot slot = SaveGameController.Instance.GetAutoSaveSlot();
                if (slot.InMission)
                {
                    StartGame(slot.GameDifficulty, slot.MissionKey);
                }
            }
            else if (sender.name == "SelectMissionButton")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSubScreen(selectCampaignScreen);
            }
        }

        #endregion Button Calls
    }
}
