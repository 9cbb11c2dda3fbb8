/*
 * Runs the in-game menu for squads, units and missions. On show, FirstTimeSetup registers the
 * screens once, InitGame fills the ten squad buttons from WorldModel's SquadLayout, and after a
 * fade ShowFirstScreenAfterFade opens the campaign list, the mission map or a tutorial-phase
 * screen. Menu buttons, unit buttons and hotkeys all route into CloseAllOtherScreens, which shows
 * one screen, hides the rest and records currentScreen. Selecting a terminator refreshes the swap
 * icons, opens the unit screen and raises OnTerminatorSelected a frame later. Tutorial progress
 * lives in WorldModel.TutorialPhase and TutorialMenuIndex and is advanced by UpdateTutorial, using
 * flags set by click callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using System.Collections;
using Random = UnityEngine.Random;

namespace EvteLio.SpaceHulk.GUI
{


    public class GameScreen : GUIScreen
    {
        #region SUB TYPES
        /// <summary>
        /// Signature of OnTerminatorSelected; the view passed is modelHandler.CurrentView at the
        /// time the event fires.
        /// </summary>
        public delegate void TerminatorEvent(GeneratedUnit unit, TerminatorCustomizerView view);

        public delegate void TerminatorEventSimple(GeneratedUnit unit);
        #endregion SUB TYPES

        #region SERIALIZED MEMBERS
        private const bool EnableLevelUpTestingInBuild = false;
        [SerializeField]
        private GUIScreen campaignSelectScreen;

        [SerializeField]
        private MissionSelectScreen missionSelectScreenSOD;

        [SerializeField]
        private MissionSelectScreen missionSelectScreenOMAH;

        [SerializeField]
        private MissionSelectScreen missionSelectScreenFOJ;
        
        [SerializeField]
        private MissionSelectScreen missionSelectScreenBS;

        [SerializeField]
        private MissionSelectScreen missionSelectScreenATA;

        [SerializeField]
        private MissionSelectScreen missionSelectScreenBOS;
        
        [SerializeField]
        private MissionSelectScreen missionSelectScreenTUTORIAL;

        [SerializeField]
        private MissionBriefScreen missionBriefScreen;

        [SerializeField]
        private BannerConfiguratorScreen bannerCustomizationScreen;

        [SerializeField]
        private UnitScreen unitScreen;

        [SerializeField]
        private SquadLoadoutScreen reserveUnitsScreen;

        /// <summary>
        /// Read at indices 0 to 4 by InitGame, the swap-icon methods, UpdateWorldModelUnitReference
        /// and HotkeyUpdate, so it needs at least five buttons; index i maps to SquadLayout squad
        /// 0, slot i.
        /// </summary>
        [SerializeField]
        private TerminatorUnitMenuButton[] squad1UnitButtons;

        /// <summary>
        /// Same layout as squad1UnitButtons but mapped to SquadLayout squad 1.
        /// </summary>
        [SerializeField]
        private TerminatorUnitMenuButton[] squad2UnitButtons;

        [SerializeField]
        private GUIScreen mainButtons;

        [SerializeField]
        private GUIScreen squadButtons;

        [SerializeField]
        private EscapeMenu escMenu;

        /// <summary>
        /// Turned on and off together with inputBlocked by LockInput.
        /// </summary>
        [SerializeField]
        private GameObject InputBlocker;

        [SerializeField]
        private MenuButton missionButton;
        
        [SerializeField]
        private MenuButton squadButton;

        [SerializeField]
        private MenuButton campaignButton;

        [SerializeField]
        private MenuButton tutorialButton;

        /// <summary>
        /// Shown by OpenMissionScreen only when the current campaign's progress is 1.
        /// </summary>
        [SerializeField]
        private GameObject resetCampaignPanel;

        [SerializeField]
        private UILabel squad1NameLabel;
        [SerializeField]
        private UILabel squad2NameLabel;

        [SerializeField]
        private MainMenuTerminatorModelHandler modelHandler;

        /// <summary>
        /// Its world position is projected to screen space by GetSquadPanelUpperBorderScreenY.
        /// </summary>
        [SerializeField]
        private Transform SquadPanelUpperBorder;
        #endregion SERIALIZED MEMBERS

        #region PUBLIC MEMBERS

        /// <summary>
        /// Channels are given as 0–255 values and divided by 255 to get Unity's 0–1 range, e.g. 209
        /// / 255 ≈ 0.82 for red.
        /// </summary>
        public Color MainColor = new Color(209.0f / 255.0f, 181.0f / 255.0f, 45.0f / 255.0f);

        #endregion PUBLIC MEMBERS

        #region PRIVATE MEMBERS

        /// <summary>
        /// Captured once in FirstTimeSetup, before any tutorial phase moves SquadA, so
        /// ShowControlButtons can put it back later.
        /// </summary>
        private Vector3 squadAStartPosition;

        /// <summary>
        /// Screens that CloseAllOtherScreens shows or hides; missionBriefScreen and
        /// reserveUnitsScreen are not in it.
        /// </summary>
        private readonly List<GUIScreen> guiScreens = new List<GUIScreen>();

        private MissionSelectScreen currentMissionScreen;

        /// <summary>
        /// Keyed by campaign key; WorldModel.Instance.CurrentCampaignKey must be one of these keys
        /// or the lookups in OpenMissionScreen and the F12 handler throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, MissionSelectScreen> missionScreens;

        /// <summary>
        /// The screen last opened through CloseAllOtherScreens; it is null after CloseAllScreens.
        /// </summary>
        private GUIScreen currentScreen;

        /// <summary>
        /// Set with selectedTerminatorButton; InitGame starts them at squad 1, slot 0, and
        /// SelectTerminator and swaps replace them as a pair.
        /// </summary>
        private GeneratedUnit selectedTerminator;

        private TerminatorUnitMenuButton selectedTerminatorButton;

        /// <summary>
        /// Remembered so the next HighlightMainButton can return it to Active.
        /// </summary>
        private MenuButton lastHighlightMainButton;

        /// <summary>
        /// Remembered so RemoveUnitButtonHightlight can return it to Active; it is not cleared
        /// afterwards.
        /// </summary>
        private MenuButton lastHighlightUnitButton;

        private bool firstTimeSetupDone;

        /// <summary>
        /// While true, Update returns at once, so hotkeys, Escape and the editor keys are ignored.
        /// </summary>
        private bool inputBlocked;

        /// <summary>
        /// Set in tutorial phases 1 and 2; CloseAllOtherScreens then keeps the main and squad
        /// buttons hidden whatever screen opens.
        /// </summary>
        private bool TUTORIAL_hideSquadButtons;
        /// <summary>
        /// Set in tutorial phase 3; ShowControlButtons then centres SquadA and hides SquadB.
        /// </summary>
        private bool TUTORIAL_hideSquad2;

        #endregion PRIVATE MEMBERS

        #region PROPERTIES

        public GameObject TutorialPopupParent
        {
            // Looks the child up by name on each access; transform.Find returns null for a missing
            // child, so the getter would throw NullReferenceException.
            get { return transform.Find("In front of everything").gameObject; }
        }

        #endregion PROPERTIES

        #region EVENTS

        /// <summary>
        /// Raised by CallTerminatorInfoChanged.
        /// </summary>
        public Action OnTerminatorInfoChanged;

        /// <summary>
        /// Raised by CallTerminatorCustomizatorTabChanged.
        /// </summary>
        public Action OnTerminatorCustomizatorTabChanged;

        /// <summary>
        /// Raised one frame after a terminator is selected (see SendTerminatorSelected).
        /// </summary>
        public TerminatorEvent OnTerminatorSelected;

        /// <summary>
        /// Raised by CallTerminatorAppearanceChanged.
        /// </summary>
        public TerminatorEventSimple OnTerminatorAppearanceChanged;

        #endregion EVENTS

        #region METHODS

        /// <summary>
        /// Tutorial click flags: all are cleared in ShowFirstScreenAfterFade, set by the click
        /// callbacks below, and read by UpdateTutorial to decide whether a step may advance.
        /// </summary>
        private bool TUTORIAL_AttributesClicked;
        private bool TUTORIAL_WargearClicked;
        private bool TUTORIAL_PsykerSwapped;
        private bool TUTORIAL_AttributeIncreased;

        #region SETUP

        /// <summary>
        /// Runs only on the first show, guarded by firstTimeSetupDone. It must come before
        /// InitGame, which iterates missionScreens.
        /// </summary>
        private void FirstTimeSetup()
        {
            if (firstTimeSetupDone)
            {
                return;
            }
            firstTimeSetupDone = true;

            // GameScreen.Instance stays null until this screen has been shown once.
            Instance = this;

            guiScreens.Add(campaignSelectScreen);
            guiScreens.Add(missionSelectScreenSOD);
            guiScreens.Add(missionSelectScreenFOJ);
            guiScreens.Add(missionSelectScreenOMAH);
            guiScreens.Add(missionSelectScreenBS);
            guiScreens.Add(missionSelectScreenATA);
            guiScreens.Add(missionSelectScreenBOS);
			guiScreens.Add(missionSelectScreenTUTORIAL);
            guiScreens.Add(unitScreen);
            guiScreens.Add(bannerCustomizationScreen);

            // Dictionary.Add throws on a duplicate key; the guard above keeps this from running
            // twice.
            missionScreens = new Dictionary<string, MissionSelectScreen>();
            missionScreens.Add("SinOfDamnation", missionSelectScreenSOD);
            missionScreens.Add("FallOfJotunheim", missionSelectScreenFOJ);
            missionScreens.Add("OfMenAndHonour", missionSelectScreenOMAH);
            missionScreens.Add("BorrowedShield", missionSelectScreenBS);
            missionScreens.Add("AshesToAshes", missionSelectScreenATA);
            missionScreens.Add("BringerOfSorrow", missionSelectScreenBOS);
			missionScreens.Add("Tutorial", missionSelectScreenTUTORIAL);

            // Taken before any tutorial phase sets SquadA to Vector3.zero.
            squadAStartPosition = squadButtons.transform.Find("SquadA").localPosition;

            modelHandler.transform.Find("Container").localScale = Vector3.one * 0.27f;
        }

        public void InitGame()
        {
            // In the tutorial, units are regenerated and level-ups cleared on every show.
            // TutorialMenuIndex steps back by one so UpdateTutorial replays the step last reached,
            // e.g. phase 3 with index 3 becomes 2, and Tut-Menu-AttributesInfo shows again.
            if (WorldModel.Instance.TutorialOn) {
                WorldModel.Instance.GenerateUnitsTutorial();
                WorldModel.Instance.ResetLevelUps();
                if (WorldModel.Instance.TutorialPhase == 3) {
                    WorldModel.Instance.ForceLvlUpOnUnit();
                }
                if (WorldModel.Instance.TutorialMenuIndex > 0) {
                    WorldModel.Instance.TutorialMenuIndex--;
                }
            }

            SystemSettings.Instance.Chapter = WorldModel.Instance.Chapter;

            SquadLayout layout = WorldModel.Instance.SquadLayout;

            // Five slots per squad: layout.Get(squad, slot) fills squad 0 into squad1UnitButtons
            // and squad 1 into squad2UnitButtons.
            for (int i = 0; i < 5; i++)
            {
                squad1UnitButtons[i].SetTerminator(layout.Get(0, i));
                squad2UnitButtons[i].SetTerminator(layout.Get(1, i));
            }

            reserveUnitsScreen.InitUnitButtons();

            UpdateSquadNames();

            // Every campaign map is rebuilt on each show, not only the current one.
            foreach (var missionScreen in missionScreens)
            {
                missionScreen.Value.InitMap();
            }

			// Default selection, used later by the Squads button and the F10 key.
			selectedTerminatorButton = squad1UnitButtons[0];
			selectedTerminator = selectedTerminatorButton.GenUnit;
        }

        #endregion SETUP

        #region UPDATE

        /// <summary>
        /// Per frame, with nothing done while input is locked: first hotkeys, then Escape toggles
        /// the escape menu, and the function-key cheats below run only inside the editor with a
        /// unit selected.
        /// </summary>
        private void Update()
        {
            if (inputBlocked)
            {
                return;
            }

            HotkeyUpdate();

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                escMenu.ShowMenu(!escMenu.Open, true);
            }

            if (!Application.isEditor)
            {
                return;
            }

            if (selectedTerminator == null)
            {
                return;
            }

            if (Input.GetKeyDown(KeyCode.F10))
            {
                // F10 adds one full MaxExperience to the selected unit, then reselects it so the
                // unit screen and the listeners refresh.
                selectedTerminator.Experience += selectedTerminator.MaxExperience;
                SelectTerminator(selectedTerminator, selectedTerminatorButton);
                CallTerminatorInfoChanged();
            }

            if (Input.GetKeyDown(KeyCode.F11))
            {
                // Union merges both squad arrays, dropping duplicate buttons, and grants each unit
                // MaxExperience once.
                foreach (TerminatorUnitMenuButton ub in squad1UnitButtons.Union(squad2UnitButtons))
                {
                    ub.GenUnit.Experience += ub.GenUnit.MaxExperience;
                }

                SelectTerminator(selectedTerminator, selectedTerminatorButton);
                CallTerminatorInfoChanged();
            }

            if (Input.GetKeyDown(KeyCode.F12))
            {
                // F12 unlocks every mission of the current campaign's map.
                string lastUnlockedCampaign = WorldModel.Instance.CurrentCampaignKey;
                MissionSelectScreen campaignScreen = missionScreens[lastUnlockedCampaign];
                campaignScreen.UnlockMissions();
            }
        }

        #endregion UPDATE

        #region SHOW AND HIDE
        /// <summary>
        /// Order matters: FirstTimeSetup builds missionScreens and guiScreens, which InitGame then
        /// uses.
        /// </summary>
        protected override void OnShowHandler()
        {
            // Start playing main menu music.
            MusicHandler.Instance.PlayMusic(MainMenuController.Instance.MainMenuMusic, true);

            FirstTimeSetup();
            InitGame();
        }

        /// <summary>
        /// In the tutorial, the weapon and stat callbacks are hooked up and the campaign key is
        /// forced to "Tutorial". In phase 0 the phase goes to 1 and the intro mission starts at
        /// once, skipping the fade coroutine. Outside the tutorial the first-game setting is
        /// cleared and saved.
        /// </summary>
        protected override void OnAfterShow()
        {
            AscensionMenuEnvironment.Instance.GotoGameEnvironment(WorldModel.Instance.Chapter);
            if (WorldModel.Instance.TutorialOn) {
                IngameGUIManager.SetActive(tutorialButton.gameObject, true);
                TutorialManager.Instance.ClearTutorialState();
                unitScreen.UnitLoadout.OnWeaponClicked += OnWeaponClicked;
                unitScreen.UnitStats.OnStatIncreased += OnStatIncreased;
                WorldModel.Instance.CurrentCampaignKey = "Tutorial";
                reserveUnitsScreen.InitUnitButtons ();
                if (WorldModel.Instance.TutorialPhase == 0) {
                    WorldModel.Instance.TutorialPhase++;
					MissionModel intro = WorldModel.Instance.CurrentCampaign.GetMission("Tutorial/Intro 1");
                    WorldModel.Instance.CurrentCampaign.StartMission(intro);
                    return;
                }
            } else {
                IngameGUIManager.SetActive(tutorialButton.gameObject, false);
                SystemSettings.Instance.FirstGame = false;
                SystemSettings.Instance.SaveOptions();
            }
            // Screen choice waits for the fade coroutine, so none of it happens in this call.
            StartCoroutine(ShowFirstScreenAfterFade());
        }

        /// <summary>
        /// Leaving this screen returns the screen manager to its previous state.
        /// </summary>
        protected override void OnTransitionOutFinishHandler()
        {
            GUIScreenManager.Instance.GotoPreviousState();
        }

        /// <summary>
        /// Fades in, waits 2 seconds, clears every tutorial flag, then picks the first screen: a
        /// tutorial screen by TutorialPhase, or outside the tutorial the mission map if a campaign
        /// is selected, else the campaign list.
        /// </summary>
        IEnumerator ShowFirstScreenAfterFade()
        {
            FadeScreenController.Instance.FadeIn();
            yield return new WaitForSeconds(2.0f);

            resetCampaignPanel.SetActive(false);
            TUTORIAL_hideSquadButtons = false;
            TUTORIAL_hideSquad2 = false;
            TUTORIAL_AttributesClicked = false;
            TUTORIAL_WargearClicked = false;
            TUTORIAL_PsykerSwapped = false;
            TUTORIAL_AttributeIncreased = false;

            if (WorldModel.Instance.TutorialOn)
            {
                campaignButton.gameObject.SetActive(false);

                // Phases 1 and 2 show only the tutorial mission map; control buttons stay hidden
                // because TUTORIAL_hideSquadButtons is set before SelectCampaign.
                if (WorldModel.Instance.TutorialPhase == 1 || WorldModel.Instance.TutorialPhase == 2)
                {
                    TUTORIAL_hideSquadButtons = true;
                    SelectCampaign("Tutorial");
                    missionButton.gameObject.SetActive(true);
                    squadButton.gameObject.SetActive(false);
                }
                else if (WorldModel.Instance.TutorialPhase == 3)
                {
                    // The flag is set before MenuButtonClicked so that ShowControlButtons, reached
                    // through CloseAllOtherScreens, already hides squad 2. MenuButtonClicked
                    // dispatches by GameObject name, so this opens the unit screen only when
                    // squadButton's name matches.
                    TUTORIAL_hideSquad2 = true;
                    MenuButtonClicked(squadButton);
                    missionButton.gameObject.SetActive(false);
                    squadButton.gameObject.SetActive(true);
                }
                else if (WorldModel.Instance.TutorialPhase == 4)
                {
                    MenuButtonClicked(squadButton);
                    missionButton.gameObject.SetActive(false);
                    squadButton.gameObject.SetActive(true);
                }
                else if (WorldModel.Instance.TutorialPhase == 5)
                {
                    // Phase 5 shows only the final message; closing it leads to
                    // OnLastTutorialClose and then the main menu.
                    SystemSettings.Instance.FirstGame = false;
                    IngameGUIManager.SetActive(tutorialButton.gameObject, false);
                    TutorialManager.Instance.OnCloseMessage += OnLastTutorialClose;
                    TutorialManager.Instance.ShowTutorial("Tut-Menu-AfterLevel4");
                }

                // Run after the screen is chosen, so steps that check currentMissionScreen see the
                // screen just opened.
                UpdateTutorial();
            }

            if (!WorldModel.Instance.TutorialOn)
            {
                missionButton.gameObject.SetActive(true);
                squadButton.gameObject.SetActive(true);
                campaignButton.gameObject.SetActive(true);

                if (WorldModel.Instance.CurrentCampaignHasBeenSelected())
                {
                    OpenMissionScreen();
                }
                else
                {
                    // With no campaign chosen, CloseAllOtherScreens hides the control buttons on
                    // the campaign list.
                    CloseAllOtherScreens(campaignSelectScreen);
                }
            }

            // Runs on every path after the fade, tutorial or not, and ends with an autosave.
            WorldModel.Instance.SetDefaultGearForUnits();
            SaveGameController.Instance.AutoSave();
        }

        /// <summary>
        /// Unsubscribes itself first, so the main menu is opened only once per subscription.
        /// </summary>
        void OnLastTutorialClose() {
            TutorialManager.Instance.OnCloseMessage -= OnLastTutorialClose;
            GotoMainMenu();
        }

        /// <summary>
        /// Fades out and clears highlights and control buttons at once, then after 2 seconds hides
        /// this screen, switches to the main-menu environment, closes the escape menu and fades
        /// back in.
        /// </summary>
        IEnumerator HideAfterAFadeOut()
        {
            FadeScreenController.Instance.FadeOut();
            RemoveUnitButtonHightlight();
            HideControlButtons();
            yield return new WaitForSeconds(2.0f);

            Hide();
            AscensionMenuEnvironment.Instance.GotoMainMenuEnvironment();

            escMenu.ShowMenu(false, true);
            FadeScreenController.Instance.FadeIn();
        }

        #endregion SHOW AND HIDE

        /// <summary>
        /// Closes all menu screens besides the one passed.
        /// </summary>
        private void CloseAllOtherScreens(GUIScreen openScreen)
        {
            // Calling with the screen already open does nothing, so the autosave, button and
            // swap-icon updates below are skipped too.
            if (currentScreen == openScreen)
            {
                return;
            }

            bool campaignNotSelected = !WorldModel.Instance.CurrentCampaignHasBeenSelected();
            foreach (var screen in guiScreens)
            {
                if (screen == openScreen)
                {
                    screen.Show();
                    // Control buttons are hidden on the campaign list until a campaign has been
                    // chosen, and on every screen while the tutorial hides them.
                    if ((campaignNotSelected && screen == campaignSelectScreen) || TUTORIAL_hideSquadButtons)
                    {
                        HideControlButtons();
                    }
                    else
                    {
                        ShowControlButtons();
                    }

                    if (screen == unitScreen)
                    {
                        // Opening the unit screen refreshes swap icons for the current selection.
                        UpdateSwapIcons(selectedTerminator, selectedTerminatorButton);
                    }
                }
                else
                {
                    screen.Hide();

                    // The campaign list counts as closed whenever any other screen opens, even if
                    // it was already hidden, so each such call autosaves.
                    if (screen == campaignSelectScreen)
                    {
                        SaveGameController.Instance.AutoSave();
                    }

                    // Only when the unit screen was actually current: the 3D model is hidden and
                    // all swap buttons are cleared.
                    if (screen == unitScreen && currentScreen == unitScreen)
                    {
                        modelHandler.HideTerminator();
                        DeselectedTerminator();
                    }

                    // Forgets the mission screen once it is hidden; OpenMissionScreen sets it
                    // again.
                    if (screen == currentMissionScreen)
                    {
                        currentMissionScreen = null;
                    }
                }
            }

            // With a null argument every screen is hidden and currentScreen becomes null.
            currentScreen = openScreen;
        }

        /// <summary>
        /// Closes all menu screens, before closing, it saves the game.
        /// </summary>
        private void CloseAllScreens()
        {
            CloseAllOtherScreens(null);
        }

        /// <summary>
        /// The selected event is deferred a frame, so it fires after ShowTerminator below has run.
        /// </summary>
        private void OpenUnitScreen(GeneratedUnit terminator)
        {
            CloseAllOtherScreens(unitScreen);
            SendTerminatorSelectedEvent(terminator);
            modelHandler.ShowTerminator(WorldModel.Instance.Chapter);
        }

        private void OpenMissionScreen()
        {
            string lastUnlockedCampaign = WorldModel.Instance.CurrentCampaignKey;

            // currentMissionScreen is set before CloseAllOtherScreens; since it is the screen
            // being opened, it is not nulled there, and UpdateTutorial below can see it.
            currentMissionScreen = missionScreens[lastUnlockedCampaign];
            currentMissionScreen.SetMapToCampaign(lastUnlockedCampaign);
            CloseAllOtherScreens(currentMissionScreen);
            HighlightMainButton(missionButton);
            UpdateTutorial();

            // Show the restart campaign button.
            if (Mathf.Approximately(WorldModel.Instance.CurrentCampaign.CampaignProgress(), 1.0f))
            {
                resetCampaignPanel.SetActive(true);
            }
            else
            {
                resetCampaignPanel.SetActive(false);
            }
        }

        /// <summary>
        /// When switching to a different unit, a pending level-up marker on the previous unit is
        /// cleared and its button stats are refreshed. Reselecting the same unit keeps the marker.
        /// </summary>
        private void SelectTerminator(GeneratedUnit unit, TerminatorUnitMenuButton button)
        {
            if (selectedTerminator != null && selectedTerminator != unit && selectedTerminator.HasLevelUp)
            {
                selectedTerminator.HasLevelUp = false;
                selectedTerminatorButton.UpdateStats();
            }

            selectedTerminator = unit;
            selectedTerminatorButton = button;
            UpdateSwapIcons(unit, button);
            OpenUnitScreen(unit);
            HighlightUnitButton(button.Menubutton);
        }

        private void SendTerminatorSelectedEvent(GeneratedUnit unit)
        {
            StartCoroutine(SendTerminatorSelected(unit));
        }

        /// <summary>
        /// StartCoroutine runs up to the first yield at once; after the one-frame wait the handlers
        /// get the current unit and modelHandler.CurrentView.
        /// </summary>
        private IEnumerator SendTerminatorSelected(GeneratedUnit unit)
        {
            yield return null;
            if (OnTerminatorSelected != null)
            {
                OnTerminatorSelected(unit, modelHandler.CurrentView);
            }
        }

        /// <summary>
        /// Clears swap buttons on all ten squad buttons and the reserve list.
        /// </summary>
        private void DeselectedTerminator()
        {
            for (int i = 0; i < 5; i++)
            {
                squad1UnitButtons[i].ToggleSwapButton(null);
                squad2UnitButtons[i].ToggleSwapButton(null);
            }
            reserveUnitsScreen.UpdateSwapButtonState(null);
        }

        /// <summary>
        /// The squad holding the selected button gets no swap icons, while the other squad and the
        /// reserve offer a swap. E.g. a squad-1 button: squad 1 gets null, squad 2 and the reserve
        /// get the unit. A reserve button: both squads get the unit, the reserve gets null.
        /// </summary>
        private void UpdateSwapIcons(GeneratedUnit unit, TerminatorUnitMenuButton button)
        {
            bool first = squad1UnitButtons.Contains(button);
            bool second = squad2UnitButtons.Contains(button);

            GeneratedUnit u1 = unit;
            GeneratedUnit u2 = unit;

            if (first) { u1 = null; }
            if (second) { u2 = null; }

            for (int i = 0; i < 5; i++)
            {
                squad1UnitButtons[i].ToggleSwapButton(u1);
                squad2UnitButtons[i].ToggleSwapButton(u2);
            }

            if (reserveUnitsScreen.HasButton(button))
            {
                reserveUnitsScreen.UpdateSwapButtonState(null);
            }
            else
            {
                reserveUnitsScreen.UpdateSwapButtonState(unit);
            }
        }

        /// <summary>
        /// Writes the button's unit into the SquadLayout slot that matches the button and returns
        /// true. Reserve buttons match neither array and return false, leaving the layout
        /// unchanged.
        /// </summary>
        private bool UpdateWorldModelUnitReference(TerminatorUnitMenuButton button)
        {
            for (int i = 0; i < 5; i++)
            {
                if (button == squad1UnitButtons[i])
                {
                    WorldModel.Instance.SquadLayout.Set(0, i, button.GenUnit);
                    return true;
                }
                if (button == squad2UnitButtons[i])
                {
                    WorldModel.Instance.SquadLayout.Set(1, i, button.GenUnit);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Squad names are always read back from SquadLayout, not cached here.
        /// </summary>
        private void UpdateSquadNames()
        {
            squad1NameLabel.text = WorldModel.Instance.SquadLayout.GetSquadName(0);
            squad2NameLabel.text = WorldModel.Instance.SquadLayout.GetSquadName(1);
        }

        private void HideControlButtons()
        {
            mainButtons.Hide();
            squadButtons.Hide();
        }

        private void ShowControlButtons()
        {
            // Both panels are shown, then squad 2 is hidden or restored according to
            // TUTORIAL_hideSquad2.
            mainButtons.Show();
            squadButtons.Show();

            if (TUTORIAL_hideSquad2)
            {
                squadButtons.transform.Find("SquadA").localPosition = Vector3.zero;
                squadButtons.transform.Find("SquadB").gameObject.SetActive(false);
            }
            else
            {
                // Restore the correct setting if the squad2 units were hidden in a previous
                // cutscene.
                squadButtons.transform.Find("SquadA").localPosition = squadAStartPosition;
                squadButtons.transform.Find("SquadB").gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The previous main button goes back to Active before the new one is set to Selected, so
        /// passing the same button again still leaves it Selected.
        /// </summary>
        private void HighlightMainButton(MenuButton button)
        {
            if (lastHighlightMainButton != null)
            {
                lastHighlightMainButton.State = MenuButton.ButtonState.Active;
            }

            lastHighlightMainButton = button;
            button.State = MenuButton.ButtonState.Selected;
        }

        private void HighlightUnitButton(MenuButton button)
        {
            RemoveUnitButtonHightlight();

            lastHighlightUnitButton = button;
            button.State = MenuButton.ButtonState.Selected;
        }

        private void RemoveUnitButtonHightlight()
        {
            // Remove highlight from the last unit screen.
            if (lastHighlightUnitButton != null)
            {
                lastHighlightUnitButton.State = MenuButton.ButtonState.Active;
            }
        }

        #endregion METHODS

        #region PUBLIC

        /// <summary>
        /// Assigned in FirstTimeSetup; null until this screen has been shown once.
        /// </summary>
        public static GameScreen Instance { get; private set; }

        public GeneratedUnit SelectedTerminator
        {
            get { return selectedTerminator; }
        }

        /// <summary>
        /// CloseAllScreens hides everything, which also autosaves through the campaign-list rule,
        /// before the fade-out coroutine starts.
        /// </summary>
        public void GotoMainMenu()
        {
            CloseAllScreens();
            StartCoroutine(HideAfterAFadeOut());
        }

        /// <summary>
        /// The key is stored before the Missions button is simulated, because OpenMissionScreen
        /// reads it to pick the map.
        /// </summary>
        public void SelectCampaign(string campaign)
        {
            WorldModel.Instance.CurrentCampaignKey = campaign;
            MenuButtonClicked(missionButton);
        }

        /// <summary>
        /// Blocking also stops Update, so Escape and the hotkeys are ignored until unlocked.
        /// </summary>
        public void LockInput(bool on)
        {
            inputBlocked = on;
            InputBlocker.SetActive(on);
        }

        /// <summary>
        /// Returns the pixel Y, measured from the bottom of the screen, of the squad panel's upper
        /// border as seen by Camera.main.
        /// </summary>
        public float GetSquadPanelUpperBorderScreenY()
        {
            Vector3 pos = Camera.main.WorldToScreenPoint(SquadPanelUpperBorder.position);
            return pos.y;
        }

        public void CallTerminatorAppearanceChanged(GeneratedUnit unit)
        {
            if (OnTerminatorAppearanceChanged != null)
            {
                OnTerminatorAppearanceChanged(unit);
            }
        }

        public void CallUnitInventoryUpdate() {
            unitScreen.UpdateSlotCount();
        }

        /// <summary>
        /// Besides raising the event, squad names are reread. If the loadout view is open, the
        /// wargear step counts as done; this is not gated by TutorialOn, but UpdateTutorial does
        /// nothing outside the tutorial.
        /// </summary>
        public void CallTerminatorInfoChanged()
        {
            if (OnTerminatorInfoChanged != null) { OnTerminatorInfoChanged(); }

            UpdateSquadNames();

            // TUTORIAL CALLBACKS
            if (unitScreen.IsLoadoutOpen())
            {
                TUTORIAL_WargearClicked = true;
                UpdateTutorial();
            }
        }

        public void CallTerminatorCustomizatorTabChanged()
        {
            if (OnTerminatorCustomizatorTabChanged != null) { OnTerminatorCustomizatorTabChanged(); }

            // TUTORIAL CALLBACKS
            if (WorldModel.Instance.TutorialOn && unitScreen.IsStatsTabOpen())
            {
                TUTORIAL_AttributesClicked = true;
                UpdateTutorial();
            }
        }

        /// <summary>
        /// Hooked to UnitLoadout.OnWeaponClicked only in tutorial mode (see OnAfterShow).
        /// </summary>
        private void OnWeaponClicked()
        {
            // Only need to be clicked once
            if (!TUTORIAL_WargearClicked)
            {
                TUTORIAL_WargearClicked = true;
                UpdateTutorial();
            }
        }

        /// <summary>
        /// Hooked to UnitStats.OnStatIncreased only in tutorial mode.
        /// </summary>
        private void OnStatIncreased()
        {
            // Only need to be clicked once
            if (!TUTORIAL_AttributeIncreased)
            {
                TUTORIAL_AttributeIncreased = true;
                UpdateTutorial();
            }
        }

        #region EVENT HANDLERS
        /// <summary>
        /// The sender must carry a MenuButton component.
        /// </summary>
        private void OnButtonClicked(MonoBehaviour sender)
        {
            MenuButton button = sender.GetComponent<MenuButton>();

            MenuButtonClicked(button);
        }

        /// <summary>
        /// Dispatches on the button's GameObject name with separate ifs, so an unknown name does
        /// nothing. The Squads button is ignored while the unit screen is already current.
        /// </summary>
        private void MenuButtonClicked(MenuButton button)
        {
            if (button.name == "1 CustomizeBannerButton")
            {
                CloseAllOtherScreens(bannerCustomizationScreen);

                HighlightMainButton(button);
            }

            if (button.name == "3 CampaignButton")
            {
                CloseAllOtherScreens(campaignSelectScreen);
                HighlightMainButton(button);
                RemoveUnitButtonHightlight();
            }

            if (button.name == "5 SquadsButton" && currentScreen != unitScreen)
            {
                SelectTerminator(selectedTerminator, selectedTerminatorButton);
                HighlightMainButton(button);
            }

            if (button.name == "6 MissionsButton")
            {
                OpenMissionScreen();
                RemoveUnitButtonHightlight();
            }

            if (button.name == "7 TutorialButton")
            {
                // Replays the tutorial popup for the current TutorialState.
                TutorialManager.Instance.ShowTutorial(TutorialManager.Instance.TutorialState, true);
            }
        }

        /// <summary>
        /// Resets the campaign model, rebuilds the current map if one is open, then reopens the
        /// mission screen, which hides the reset panel once progress is no longer 1.
        /// </summary>
        private void OnRestartCampaignPressed(MonoBehaviour sender)
        {
            WorldModel.Instance.ResetCurrentCampaignModel();

            if (currentMissionScreen != null)
            {
                currentMissionScreen.InitMap();
            }

            OpenMissionScreen();
        }

        private void OnUnitButtonClicked(MonoBehaviour sender)
        {
            TerminatorUnitMenuButton unitButton = sender.GetComponent<TerminatorUnitMenuButton>();
            GeneratedUnit unit = unitButton.GenUnit;

            // Clicking the unit already shown on the unit screen only refreshes swap icons,
            // keeping listeners from being told again.
            if (currentScreen == unitScreen && selectedTerminator == unit)
            {
                UpdateSwapIcons(unit, unitButton);
                return;
            }

            SelectTerminator(unit, unitButton);
            HighlightMainButton(squadButton);
        }

        /// <summary>
        /// Reserve buttons use the same selection path as squad buttons.
        /// </summary>
        private void OnUnitReserveButtonClicked(MonoBehaviour sender)
        {
            OnUnitButtonClicked(sender);
        }

        /// <summary>
        /// The swap button belongs to the target slot; the target's unit and the selected unit
        /// trade buttons, both lose their level-up markers, and only squad buttons are written back
        /// to SquadLayout.
        /// </summary>
        private void OnSwapButtonPressed(MonoBehaviour sender)
        {
            TerminatorUnitMenuButton unitButton = sender.GetComponent<TerminatorUnitSwapButton>().TerminatorButton;

            GeneratedUnit other = unitButton.GenUnit;

            if (other.HasLevelUp)
            {
                other.HasLevelUp = false;
            }

            if (selectedTerminator.HasLevelUp)
            {
                selectedTerminator.HasLevelUp = false;
            }

            unitButton.SetTerminator(selectedTerminator);
            selectedTerminatorButton.SetTerminator(other);

            bool first = UpdateWorldModelUnitReference(unitButton);
            bool second = UpdateWorldModelUnitReference(selectedTerminatorButton);
            UpdateSquadNames();

            // After the reserve is re-sorted, the returned button, if any, gets the selection;
            // otherwise the selection stays on the previously selected button, which now holds the
            // unit swapped in.
            TerminatorUnitMenuButton sortedButton = reserveUnitsScreen.SortUnitButtons();

            if (sortedButton != null)
            {
                SelectTerminator(sortedButton.GenUnit, sortedButton);
            }
            else
            {
                SelectTerminator(selectedTerminatorButton.GenUnit, selectedTerminatorButton);
            }

            // TUTORIAL FUNCTIONALITY
            if (WorldModel.Instance.TutorialOn && WorldModel.Instance.TutorialPhase == 4)
            {
                if (first && unitButton.GenUnit.PlayerUnit.ClassID == UnitClassID.Librarian
                    || second && selectedTerminatorButton.GenUnit.PlayerUnit.ClassID == UnitClassID.Librarian)
                {
                    TUTORIAL_PsykerSwapped = true;
                    UpdateTutorial();
                }

                var p = squad1UnitButtons.Union(squad2UnitButtons).ToList().Find(b => b.GenUnit.PlayerUnit.ClassID == UnitClassID.Librarian);
                if (p == null)
                {
                    missionButton.gameObject.SetActive(false);
                }
                else
                {
                    missionButton.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hotkeys are ignored while squad buttons are hidden, the escape menu is open or a name is
        /// being typed. Keys 1–5 pick squad-1 slots 0–4 and keys 6–10 squad-2 slots 0–4; the
        /// else-if chain handles one key per frame.
        /// </summary>
        private void HotkeyUpdate()
        {
            if (!squadButtons.gameObject.activeSelf || escMenu.Open || unitScreen.UnitAppearance.NameInputActive)
            {
                return;
            }

            if (cInput.GetKeyUp(GameKeys.SelectUnit1)) { OnUnitButtonClicked(squad1UnitButtons[0]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit2)) { OnUnitButtonClicked(squad1UnitButtons[1]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit3)) { OnUnitButtonClicked(squad1UnitButtons[2]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit4)) { OnUnitButtonClicked(squad1UnitButtons[3]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit5)) { OnUnitButtonClicked(squad1UnitButtons[4]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit6)) { OnUnitButtonClicked(squad2UnitButtons[0]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit7)) { OnUnitButtonClicked(squad2UnitButtons[1]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit8)) { OnUnitButtonClicked(squad2UnitButtons[2]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit9)) { OnUnitButtonClicked(squad2UnitButtons[3]); }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit10)) { OnUnitButtonClicked(squad2UnitButtons[4]); }
        }

        /// <summary>
        /// A step machine keyed by TutorialPhase and TutorialMenuIndex. The ifs within a phase run
        /// in sequence, so one call can advance several steps. E.g. phase 3 at index 1 with wargear
        /// clicked: the attributes flag is cleared, index goes to 2, AttributesInfo shows, index
        /// goes to 3, and it stops there until the stats tab is opened.
        /// </summary>
        public void UpdateTutorial()
        {
            if (WorldModel.Instance.TutorialOn)
            {
                TutorialPopupParent.SetActive(true);

                if (WorldModel.Instance.TutorialPhase == 2)
                {
                    if (WorldModel.Instance.TutorialMenuIndex == 0)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-AfterLevel1");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                }
                else if (WorldModel.Instance.TutorialPhase == 3)
                {
                    if (WorldModel.Instance.TutorialMenuIndex == 0)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-AfterLevel2");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    if (WorldModel.Instance.TutorialMenuIndex == 1 && TUTORIAL_WargearClicked)
                    {
                        // Clearing here makes an earlier stats-tab click not count, so the
                        // attributes step waits for a click after AttributesInfo.
                        TUTORIAL_AttributesClicked = false;
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    if (WorldModel.Instance.TutorialMenuIndex == 2)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-AttributesInfo");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    if (WorldModel.Instance.TutorialMenuIndex == 3 && TUTORIAL_AttributesClicked)
                    {
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    if (WorldModel.Instance.TutorialMenuIndex == 4)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-AttributesDescription");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    // At index 5 the mission button appears, but MissionInfo shows only once a
                    // mission screen is open, e.g. after OpenMissionScreen calls this method.
                    if (WorldModel.Instance.TutorialMenuIndex == 5)
                    {
                        missionButton.gameObject.SetActive(true);
                        if (currentMissionScreen != null)
                        {
                            TutorialManager.Instance.ShowTutorial("Tut-Menu-MissionInfo");
                            WorldModel.Instance.TutorialMenuIndex += 1;
                        }
                    }
                }
                else if (WorldModel.Instance.TutorialPhase == 4)
                {
                    if (WorldModel.Instance.TutorialMenuIndex == 0)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-AfterLevel3");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    // Waits at index 1 until OnSwapButtonPressed reports a Librarian swapped into
                    // a squad.
                    if (WorldModel.Instance.TutorialMenuIndex == 1 && TUTORIAL_PsykerSwapped)
                    {
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                    if (WorldModel.Instance.TutorialMenuIndex == 2)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-PsykerSwap");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                }
                else if (WorldModel.Instance.TutorialPhase == 5)
                {
                    if (WorldModel.Instance.TutorialMenuIndex == 0)
                    {
                        TutorialManager.Instance.ShowTutorial("Tut-Menu-AfterLevel4");
                        WorldModel.Instance.TutorialMenuIndex += 1;
                    }
                }

                // The tutorial button stays visible only while TutorialManager has a non-empty
                // TutorialState to replay.
                tutorialButton.gameObject.SetActive(!String.IsNullOrEmpty(TutorialManager.Instance.TutorialState));
            }
        }
        #endregion EVENT HANDLERS
        #endregion PUBLIC
    }
}
