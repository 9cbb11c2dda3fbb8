/*
 * Runs the main menu. OnAwake records the background height and hides the chapter button, campaign
 * button and tutorial popup. Start sets up global game state and begins reading notifications.
 * Each Show refreshes the news ticker, version label, music, chapter button and the save-dependent
 * buttons. Clicks arrive in OnButtonClicked, which picks a branch by the sender's GameObject name;
 * most branches go through HideMainMenu, which hides the hotseat and chapter screens, calls
 * GUIScreenManager.CreateNewState and hides this screen before the target screen is shown. The
 * static Instance is set in OnEnable and cleared in OnDestroy.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using GarroTix.Achievements;
using Game.Model.DLC;

namespace EvteLio.SpaceHulk.GUI
{
    public class MainMenuScreen: GUIScreen
    {
        #region Serialized fields

        [SerializeField]
        private CampaignScreen campaignScreen = null;

        [SerializeField]
        private GUIScreen multiplayerScreen = null;

        [SerializeField]
        private GUIScreen lobbyScreen = null;

        [SerializeField]
        private GUIScreen hotseatScreen = null;

        [SerializeField]
        private GUIScreen librariumScreen = null;

        [SerializeField]
        private GUIScreen optionsScreen = null;

        [SerializeField]
        private GUIScreen otherGamesScreen = null;

        [SerializeField]
        private ChapterScreen chapterScreen;

		[SerializeField]
        private NewsTicker newsTickerContainer= null;

        /// <summary>
        /// Not serialized: OnAwake fills it by looking up a child by path.
        /// </summary>
        private UILabel versionLabel = null;
		
        public MenuButton hotseatButton = null;

        [SerializeField]
		private MenuButton chapterButton = null;

        [SerializeField]
        private GUIScreen newGameScreen = null;

        [SerializeField]
        private SaveLoadGameMenu loadGameScreen = null;

        [SerializeField]
        private GUIScreen saveGameScreen = null;

        [SerializeField]
        private GUIScreen gamemodeScreen = null;

        [SerializeField]
        private MenuButton campaignButton = null;

        [SerializeField]
        private MenuButton continueGameButton = null;

        [SerializeField]
        private MenuButton loadGameButton = null;

        [SerializeField]
        private MenuButton gamemodeButton = null;

        [SerializeField]
        private UIWidget background = null;

        [SerializeField]
        private GameObject startTutorialPopup = null;

        [SerializeField]
        private GUIScreen gameScreen = null;

        /// <summary>
        /// When false, neither Show nor NewsTickerVisible ever turns the ticker on.
        /// </summary>
        [SerializeField]
        private bool showNewsTicker = true;

        #endregion

        #region Private fields

        /// <summary>
        /// Background height as laid out in the scene. Show sizes the background from this value
        /// rather than from the current height, so repeated Show calls do not add up.
        /// </summary>
        private int startHeight;

        #endregion

        #region Consructors

        /// <summary>
        /// Assigned in OnEnable and nulled in OnDestroy; if several instances are enabled, the one
        /// enabled last is the one held here.
        /// </summary>
        public static MainMenuScreen Instance { get; private set; }

        #endregion

        #region Protected methods

        protected override void OnAwake()
        {
            // Captured before Show can change the height.
            startHeight = background.height;
            QualitySettings.SetQualityLevel(SystemSettings.Instance.QualitySetting);
            // Depends on the child path "LeftPanel/VersionLabel"; moving or renaming that child
            // breaks this lookup and then Show's version text.
            versionLabel = transform.FindChild("LeftPanel/VersionLabel").GetComponent<UILabel>();
            chapterButton.gameObject.SetActive(false);
            campaignButton.gameObject.SetActive(false);
            startTutorialPopup.SetActive(false);
        }

        private void Start()
        {
            GameController.InitGlobal();
            // a player logged in before (credentials in the profile) reads the notifications and news from the start
            NotificationsReader.Instance.TryStartRead();
            
			Screen.showCursor = true;
            // The hotseat and chapter screens start hidden, so only the main menu is visible at
            // first.
            hotseatScreen.Hide();
			chapterScreen.Hide();
        }

        private void OnEnable()
        {
            Instance = this;
        }

        #endregion

        #region Public methods

        public bool NewsTickerVisible
        {
            set 
            {
                // The serialized flag overrides callers: with it off, this setter does nothing.
                if (!showNewsTicker)
                {
                    return;
                }

                IngameGUIManager.SetActive(newsTickerContainer.gameObject, value);
            }
        }

        public override void Show()
        {
            base.Show();

            bool showTicker = showNewsTicker;
            // The ticker is suppressed while the hotseat screen is shown or entering, and when the
            // profile has an empty network user name.
            if (hotseatScreen.State == ScreenStates.In || hotseatScreen.State == ScreenStates.TransitioningIn || PlayerProfile.Instance.NetworkData.UserName == string.Empty)
            {
                showTicker = false;           
            }

            IngameGUIManager.SetActive(newsTickerContainer.gameObject, showTicker);
            versionLabel.text = Localizer.GetText("MENU_TEXT_GAME_VERSION") + " " + GameVersion.GetVersionString();

            DLCSystem.Instance.HandleOuterDLCPurchase();

            MusicHandler.Instance.PlayMusic(MainMenuController.Instance.MainMenuMusic, true);

            // On the first Show, the icon is moved into ButtonImage and Icon is cleared. Later
            // Shows find ButtonImage already set and skip this, so the swap happens only once.
            if (chapterButton.ButtonImage == null)
            {
                chapterButton.ButtonImage = chapterButton.Icon;
                chapterButton.Icon = null;
            }

            // The button image is shown only while the chapter is still locked.
            chapterButton.ShowButtonImage = !ChapterScreen.SpaceWolvesChapterUnlocked();
            
            List<SaveSlot> saveSlots = SaveGameController.Instance.GetSlotsAll(GameType.Single);
            // With at least one single-player save, the continue button appears and the background
            // grows by 60; for example, a startHeight of 400 gives 460. With no saves, the height
            // goes back to 400.
            if (saveSlots.Count > 0)
            {
                continueGameButton.gameObject.SetActive(true);
                loadGameButton.State = MenuButton.ButtonState.Active;
                background.height = startHeight + 60;
            }
            else
            {
                continueGameButton.gameObject.SetActive(false);
                loadGameButton.State = MenuButton.ButtonState.Inactive;
                background.height = startHeight;
            }
        }

        /// <summary>
        /// Unlike HideMainMenu, this does not hide the main menu itself. It hides the hotseat
        /// screen and the ticker, then opens the chapter dialog with the onlyDialog flag passed
        /// through.
        /// </summary>
        public void GotoChapterMenu(bool onlyDialog)
        {          
            hotseatScreen.Hide();
            GUIScreenManager.Instance.CreateNewState();
            
            newsTickerContainer.gameObject.SetActive(false);
            chapterScreen.ShowSingleDialog(onlyDialog);			
        }

        public void GotoLobbyScreen()
        {
            // The network mode is set before any screen changes, as in the multiplayer button
            // branch.
            GameStartData.SetNetworkMode();
            HideMainMenu();
            lobbyScreen.Show();         
        }

        public void GotoLibrariumScreen()
        {
            HideMainMenu();
            librariumScreen.Show();
        }

        public void GotoOtherGamesScreen()
        {
            HideMainMenu();
            otherGamesScreen.Show();
        }

        public void GotoOptionsScreen()
        {
            HideMainMenu();
            optionsScreen.Show();
        }

        public void GotoLoadGameMenu()
        {
            HideMainMenu();
            loadGameScreen.Show();                   
        }

        public void GotoSaveGameMenu()
        {
            HideMainMenu();
            saveGameScreen.Show();
        }

        public void GotoGamemodeMenu()
        {
            HideMainMenu();
            gamemodeScreen.Show();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The implicit Unity bool checks skip screens that are not assigned. CreateNewState is
        /// always called before this screen hides, the same order every Goto method relies on.
        /// </summary>
        private void HideMainMenu()
        {
            if (hotseatScreen)
            {
                hotseatScreen.Hide();
            }
            if (chapterScreen)
            {
                chapterScreen.Hide();
            }
            GUIScreenManager.Instance.CreateNewState();           
            Hide();
        }

        public void GotoTutorial()
        {
            StartCoroutine(FadeIntoGameScreen());
        }

        /// <summary>
        /// Fades out with input blocked, then resets the world model into tutorial mode at phase 0
        /// and menu index 0, and only then swaps this screen for the game screen.
        /// </summary>
        private IEnumerator FadeIntoGameScreen()
        {
            FadeScreenController.Instance.FadeOutBlockInput();
            // Polls once per frame until the fade ends, so the world reset happens behind a fully
            // faded screen.
            while (FadeScreenController.Instance.Fading)
            {
                yield return null;
            }

            // Reset comes before GenerateUnits so the units are created in a cleared world.
            GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.Reset();
            GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.GenerateUnits();
            GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.TutorialOn = true;
            GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.TutorialPhase = 0;
            GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.TutorialMenuIndex = 0;
            TutorialManager.Instance.ClearTutorialState();


            Hide();
            gameScreen.Show();
        }

        #endregion

        #region Button event handlers

        /// <summary>
        /// Matches the exact GameObject name of the clicked button; renaming a button in the scene
        /// silently disables its branch, and unknown names do nothing.
        /// </summary>
        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name.Equals("CampaignButton"))
            {
                GameStartData.SetSingleMode();
                HideMainMenu();
                // The mode is set to None before Show so the campaign screen opens in
                // single-player form, then jumps to mission selection.
                campaignScreen.MPModeType = CampaignScreen.MPMode.None;
                campaignScreen.Show();
                campaignScreen.GoToSelectMission();
            }
            else if (sender.name.Equals("MultiplayerButton"))
            {
                GameStartData.SetNetworkMode();
                HideMainMenu();
                lobbyScreen.Show();   
            }
            else if (sender.name.Equals("HotseatButton"))
            {
                // The hotseat path keeps the main menu visible (there is no Hide call); it only
                // closes the chapter screen and the ticker.
                chapterScreen.Hide();
                GameStartData.SetHotseatMode();
                GUIScreenManager.Instance.CreateNewState();

                // Marks the campaign screen for hotseat use before the hotseat screen opens.
                campaignScreen.MPModeType = CampaignScreen.MPMode.Hotseat;
				//hide news ticker
				newsTickerContainer.gameObject.SetActive(false);

                hotseatScreen.Show();
                // SendMessage calls a SetMode method on the hotseat screen's components with P2P,
                // after it is shown.
                hotseatScreen.SendMessage("SetMode", GameType.P2P);
            }
            else if (sender.name.Equals("ManualButton"))
            {
                GotoLibrariumScreen();
            }
            else if (sender.name.Equals("GameMode"))
            {
                GotoGamemodeMenu();
            }
            else if (sender.name.Equals("OtherGamesButton"))
            {
                GotoOtherGamesScreen();
            }
            else if (sender.name.Equals("OptionsButton"))
            {
                GotoOptionsScreen();
            }
            else if (sender.name.Equals("PlayTutorialButton"))
            {
                GotoTutorial();
            }
            else if (sender.name.Equals("ShopButton"))
            {
                DLCSystem.Instance.CallDLCOverlay();
            }
            else if (sender.name.Equals("ChapterButton"))
            {
                if (ChapterScreen.SpaceWolvesChapterUnlocked())
                {
                    GotoChapterMenu(false);
                }
                else
                {
                    // When the chapter is locked, its campaign's DLC id is looked up so the store
                    // overlay can open on that DLC.
                    var campaignData = MissionController.Instance.GetCampaign("FangsOfFenris");
                    // A DlcId of 0 means no id is configured; the error is logged and no overlay
                    // opens.
                    if (campaignData.DlcId == 0)
                    {
                        Debug.LogError("Steam DLC id is not specified for campaign: " + campaignData.CampaignId);
                        return;
                    }

                    DLCSystem.Instance.CallDLCOverlay(campaignData.DlcId);
                }
            }
            else if (sender.name.Equals("NewGameButton"))
            {
                // On the first game, the popup offers the tutorial; its Yes and No handlers below
                // continue the flow.
                if (SystemSettings.Instance.FirstGame)
                {
                    startTutorialPopup.SetActive(true);
                }
                else
                {
                    DoStartNewGame();
                }
            }
            else if (sender.name.Equals("QuitGameButton"))
            {
                Application.Quit();
            }
            else if (sender.name.Equals("LoadGameButton"))
            {
                GotoLoadGameMenu();
            }
            else if (sender.name.Equals("ContinueLatestGameButton"))
            {
                List<SaveSlot> saveSlots = SaveGameController.Instance.GetSlotsAll(GameType.Single);
                // Index 0 is taken as the latest save. Show makes this button visible only when
                // the slot list is non-empty.
                SaveSlot latestSaveSlot = saveSlots[0];
                FadeScreenController.Instance.LoadSaveGame(latestSaveSlot.SlotId);
            }
        }

        /// <summary>
        /// Both popup handlers close the popup first; Yes starts the tutorial fade.
        /// </summary>
        private void OnPopupYesButtonPressed()
        {
            startTutorialPopup.SetActive(false);
            GotoTutorial();
        }

        private void OnPopupNoButtonPressed()
        {
            startTutorialPopup.SetActive(false);
            DoStartNewGame();
        }

        /// <summary>
        /// Follows the same sequence as HideMainMenu, but without its null checks, then opens the
        /// new-game screen.
        /// </summary>
        private void DoStartNewGame()
        {
            hotseatScreen.Hide();
            chapterScreen.Hide();
            GUIScreenManager.Instance.CreateNewState();
            Hide();
            newGameScreen.Show();
        }

        #endregion

        #region Event handlers

        protected override void OnTransitionInFinishHandler()
        {
            base.OnTransitionInFinishHandler();

            // Notification reading starts only once the menu has fully transitioned in, not at
            // Show.
            NotificationManager.Instance.StartReading();
        }

        protected void OnDestroy()
        {
            Instance = null;
        }

        #endregion

    }
}
