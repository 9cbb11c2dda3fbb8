using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Runs the main menu scene: on start it loads the librarium, asks for the language (first start only), opens the
    /// briefing of the mission the debriefing picked, or shows the main menu. It holds the menu
    /// music and the label colours of the menu buttons, and previews the video options on the
    /// menu camera.
    /// </summary>
    public class MainMenuController : MonoBehaviour
    {
        /// <summary>
        /// Quality level from which the depth of field of the menu scene is switched on.
        /// </summary>
        private const int DOFMinimumQuality = 3;

        public static readonly Color ColorButtonLabelNormal = new Color(0.8f, 0.78f, 0.7f);
        public static readonly Color ColorButtonLabelHover = new Color(209.0f / 255.0f, 181.0f / 255.0f, 45.0f / 255.0f);
        public static readonly Color ColorButtonLabelPressed = Color.white;
        public static readonly Color ColorButtonLabelSelected = new Color(209.0f / 255.0f, 181.0f / 255.0f, 45.0f / 255.0f);
        public static readonly Color ColorButtonLabelInactive = new Color(0.4f, 0.4f, 0.4f);

        /// <summary>
        /// Set by the debriefing's next mission button: the main menu opens this mission's
        /// briefing when it starts, with StartBriefingDifficulty.
        /// </summary>
        public static string StartBriefingThisMission;
        public static GameDifficulty StartBriefingDifficulty;

        /// <summary>
        /// Set by SaveGameController.LoadGame for a save loaded in a mission or on the campaign screen:
        /// the main menu scene, loaded afresh, opens its campaign screen when it starts.
        /// </summary>
        public static bool StartGameScreen;

        public AudioClip MainMenuMusic;
        public AudioClip victoryMusic;
        public AudioClip failureMusic;

        [SerializeField]
        private MainMenuScreen mainMenuScreen;

        [SerializeField]
        private OptionsMenuScreen optionsScreen;

        [SerializeField]
        private GUIScreen gameScreen;

        [SerializeField]
        private Camera menuCamera;

        private readonly List<DepthOfFieldScatter> dofCameras = new List<DepthOfFieldScatter>();

        public static MainMenuController Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            SystemSettings settings = SystemSettings.Instance;
            Localizer.SetLanguage(settings.PreferredLanguage);
            LibrariumLoader.Instance.LoadXML();
            SetGamma(settings.Gamma);
            SetVignette(settings.Vignette);
            SetColorCorrection(settings.ColorCorrection);
            SetBloom(settings.Bloom);
            SetNoiseGrain(settings.NoiseGrain);

            if (!settings.LanguageChosen)
            {
                optionsScreen.ShowLanguagePanel();
            }
            else if (!string.IsNullOrEmpty(StartBriefingThisMission))
            {
                StartBriefing();
            }
            else if (StartGameScreen || (WorldModel.IsInitialized && WorldModel.Instance.SHModel == null && WorldModel.Instance.CurrentCampaignHasBeenSelected()
                && WorldModel.Instance.CurrentCampaignKey != "EndlessModeCampaign"))
            {
                // a loaded save, or back from a finished campaign mission (not an endless run's): its campaign screen
                StartGameScreen = false;
                GoToGameScreen();
            }
            else
            {
                GoToMainMenu();
            }
        }

        /// <summary>
        /// Hides every screen and shows the main menu in its environment.
        /// </summary>
        public void GoToMainMenu()
        {
            GUIScreenManager.Instance.ClearAllScreens(false);
            if (AscensionMenuEnvironment.Instance != null)
            {
                AscensionMenuEnvironment.Instance.GotoMainMenuEnvironment();
            }
            mainMenuScreen.Show();
        }

        /// <summary>
        /// Shows the campaign screen for the current world model, e.g. after a save was loaded.
        /// Back returns to the main menu.
        /// </summary>
        public void GoToGameScreen()
        {
            GoToMainMenu();
            GUIScreenManager.Instance.CreateNewState();
            mainMenuScreen.Hide();
            gameScreen.Show();
        }

        /// <summary>
        /// The language panel shown on first start calls this once a language was picked.
        /// </summary>
        public void OnLanguageSelectEvent()
        {
            GoToMainMenu();
        }

        /// <summary>
        /// Opens the briefing of StartBriefingThisMission over the main menu, so that Back returns
        /// to the menu.
        /// </summary>
        private void StartBriefing()
        {
            GameStartData.SetSingleMode();
            GameStartData.LevelName = StartBriefingThisMission;
            GameStartData.GameDifficulty = StartBriefingDifficulty;
            SystemSettings.Instance.DefaultDifficultyIndex = (int)StartBriefingDifficulty;
            StartBriefingThisMission = null;

            GoToMainMenu();
            GUIScreenManager.Instance.CreateNewState();
            mainMenuScreen.Hide();
            ScreenReferences.Instance.BriefingScreen.Show();
            ScreenReferences.Instance.BriefingScreen.RunBriefing();
        }

        #region Video options preview

        /// <summary>
        /// The 0..1 setting maps to a gamma of 0.25..2.5, as on the game's overview camera.
        /// </summary>
        public void SetGamma(float value)
        {
            CC_BrightnessContrastGamma effect = VideoEffects.Get<CC_BrightnessContrastGamma>(menuCamera);
            if (effect != null)
            {
                effect.gamma = value * 2.25f + 0.25f;
            }
        }

        public void SetVignette(float value) { VideoEffects.SetVignette(menuCamera, value); }

        public void SetColorCorrection(float value) { VideoEffects.SetColorCorrection(menuCamera, value); }

        public void SetBloom(float value) { VideoEffects.SetBloom(menuCamera, value); }

        public void SetNoiseGrain(float value) { VideoEffects.SetNoiseGrain(menuCamera, value); }

        /// <summary>
        /// Registers a depth of field effect of the menu scene for UpdateDOFCameras.
        /// </summary>
        public void AddDOFCamera(DepthOfFieldScatter dofCamera)
        {
            if (dofCamera != null && !dofCameras.Contains(dofCamera))
            {
                dofCameras.Add(dofCamera);
            }
        }

        /// <summary>
        /// Depth of field is on only from quality level DOFMinimumQuality up.
        /// </summary>
        public void UpdateDOFCameras()
        {
            bool enable = SystemSettings.Instance.QualitySetting >= DOFMinimumQuality;
            foreach (DepthOfFieldScatter dof in dofCameras)
            {
                if (dof != null)
                {
                    dof.enabled = enable;
                }
            }
        }

        #endregion
    }
}
