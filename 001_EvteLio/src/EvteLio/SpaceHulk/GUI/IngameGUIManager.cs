using System;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Owner of the in-mission HUD: it shows and hides the HUD, passes the game's requests on to
    /// its panels (unit menu, deployment, notifications, hints, cost preview on the AP bar) and
    /// previews the video options on the game camera.
    /// </summary>
    public class IngameGUIManager : MonoBehaviour
    {
        /// <summary>
        /// The terminator player's panels.
        /// </summary>
        [Serializable]
        public class Faction1Elements
        {
            public UnitPanel UnitPanel;
            public GameObject Overview;
        }

        public Faction1Elements faction1Elements = new Faction1Elements();

        /// <summary>
        /// Deployment panel, shown while units are placed.
        /// </summary>
        public DeployPanel toolsPanel;

        public GameObject worldPositionPrefab;
        public GameObject tileCostPrefab;

        [SerializeField]
        private GameObject hudRoot;
        [SerializeField]
        private GameObject inFrontOfEveryThing;
        [SerializeField]
        private GameObject bottomLeftAnchor;
        [SerializeField]
        private GameObject endTurnButton;
        [SerializeField]
        private UIRoot uiRoot;

        [SerializeField]
        private UnitRadialMenu unitRadialMenu;
        [SerializeField]
        private GSUnitsPanel gsUnitsPanel;
        [SerializeField]
        private SquadButtonsContainer squadButtons;
        [SerializeField]
        private WeaponWidget weaponWidget;
        [SerializeField]
        private ApBarHandler apBar;
        [SerializeField]
        private EnemyStatsPanel enemyStatsPanel;
        [SerializeField]
        private GameNotification gameNotification;
        [SerializeField]
        private ItemFoundScreen itemFoundScreen;
        [SerializeField]
        private MissionEndScreen missionEndScreen;
        [SerializeField]
        private DebriefingPanel debriefingPanel;

        [SerializeField]
        private GameObject hintPanel;
        [SerializeField]
        private UILabel hintLabel;
        [SerializeField]
        private UILabel apCostLabel;
        [SerializeField]
        private GameObject helpText;
        [SerializeField]
        private GameObject hotKeyHints;
        [SerializeField]
        private GameObject objectivesList;
        [SerializeField]
        private IngameMenu ingameMenu;

        private int helpTextRequests;

        public static IngameGUIManager Instance { get; private set; }

        /// <summary>
        /// Switches a HUD object only when its state differs.
        /// </summary>
        public static void SetActive(GameObject target, bool active)
        {
            if (target != null && target.activeSelf != active)
            {
                NGUITools.SetActive(target, active);
            }
        }

        /// <summary>
        /// Cost text for tooltips, e.g. "(2 AP)".
        /// </summary>
        public static string APCostString(int cost)
        {
            return "(" + cost + " " + Localizer.GetText("GAME_TEXT_UNITPANEL_AP") + ")";
        }

        public GameObject InFrontOfEveryThing
        {
            get { return inFrontOfEveryThing; }
        }

        public GameObject BottomLeftAnchor
        {
            get { return bottomLeftAnchor; }
        }

        public GameObject EndTurnButton
        {
            get { return endTurnButton; }
        }

        public UIRoot UIRoot
        {
            get { return uiRoot; }
        }

        public bool IsVisible { get; private set; }

        /// <summary>
        /// True while the HUD hides the markers that follow objects in the world.
        /// </summary>
        public bool GUIFromWorldspaceHidden { get; private set; }

        public bool IsMissionEnded
        {
            get { return missionEndScreen != null && missionEndScreen.gameObject.activeInHierarchy; }
        }

        private void Awake()
        {
            Instance = this;
            IsVisible = true;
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
            SetGamma(settings.Gamma);
            SetVignette(settings.Vignette);
            SetColorCorrection(settings.ColorCorrection);
            SetBloom(settings.Bloom);
            SetNoiseGrain(settings.NoiseGrain);
            ShowObjetivesList(true);
        }

        #region Showing the HUD

        public void SetActive(bool active)
        {
            SetActive(hudRoot, active);
        }

        /// <summary>
        /// Hides the HUD, e.g. behind a notification or a menu; with hideWorldspaceGUI the world
        /// markers go too.
        /// </summary>
        public void Hide(bool hideWorldspaceGUI)
        {
            IsVisible = false;
            GUIFromWorldspaceHidden = hideWorldspaceGUI;
            HideUnitMenu();
            HideIngameHintText();
            SetActive(hudRoot, false);
        }

        public void Show()
        {
            UpdateGUI();
        }

        /// <summary>
        /// Shows the HUD again and brings its panels up to date with the game.
        /// </summary>
        public void UpdateGUI()
        {
            if (IsMissionEnded)
            {
                return;
            }

            IsVisible = true;
            GUIFromWorldspaceHidden = false;
            SetActive(hudRoot, true);

            // the squad panel shows the marine whose turn it is (its unit panel reads the marine's own data)
            if (SquadPanel.Instance != null && Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction1)
            {
                SquadPanel.Instance.Redraw();
            }
            // the genestealer player (of a hotseat game) places the blips of the stack through the deploy panel
            if (toolsPanel != null && SHModel.Instance != null && SHModel.Instance.IsPhase<GarroTix.NetworkedCombatSystem.Model.Phases.PlaceBlipsFromStackPhase>() && IsPlayersTurn(UnitFaction.Faction2))
            {
                SetActive(toolsPanel.gameObject, true);
                toolsPanel.UpdateViewFaction2();
            }
            // a genestealer that left its lurk zone stands on the entry until the player confirms it there (turned by the arrows)
            else if (toolsPanel != null && SHModel.Instance != null && SHModel.Instance.IsPhase<GarroTix.NetworkedCombatSystem.Model.Phases.EnterFromLurkZonePhase>() && IsPlayersTurn(UnitFaction.Faction2))
            {
                SetActive(toolsPanel.gameObject, true);
                toolsPanel.UpdateEnterLurkZone();
            }
            else if (toolsPanel != null && toolsPanel.gameObject.activeInHierarchy)
            {
                // the deploy panel belongs to the placement phase (its Init reads PlaceUnitsPhase)
                if (SHModel.Instance != null && SHModel.Instance.IsPhase<GarroTix.NetworkedCombatSystem.Model.Phases.PlaceUnitsPhase>())
                    toolsPanel.UpdateView();
                else
                    SetActive(toolsPanel.gameObject, false);
            }
            // the genestealer player's panel belongs to the genestealers' turn played by a player, as in a hotseat game
            // (not the AI's turn, nor a game loaded in the marines' turn); it hides itself while no genestealer is current
            if (gsUnitsPanel != null && IsPlayersTurn(UnitFaction.Faction2))
                gsUnitsPanel.UpdateGUI();
            else if (gsUnitsPanel != null && gsUnitsPanel.gameObject.activeInHierarchy)
                SetActive(gsUnitsPanel.gameObject, false);
            if (ObjectivesList.Instance != null && ObjectivesList.Instance.gameObject.activeInHierarchy)
            {
                ObjectivesList.Instance.Reinit();
            }
            if (BattleLogPanel.Instance != null && BattleLogPanel.Instance.gameObject.activeInHierarchy)
            {
                BattleLogPanel.Instance.UpdateLog();
            }
            // the tutorial's step of this turn and phase (TutorialManager asks once per turn and phase)
            if (SHModel.Instance != null && !TutorialManager.Instance.IsTutorialShowing)
            {
                TutorialManager.Instance.Update(true);
            }
        }

        private static bool IsPlayersTurn(UnitFaction faction)
        {
            Player player = Combat.TurnController.GetCurrentPlayer();
            return player.Faction == faction && player.Controller == UnitControllerType.Player;
        }

        /// <summary>
        /// Escape opens the in-mission menu; the menu closes itself on the next Escape. The event
        /// is consumed so the menu does not take the same Escape.
        /// </summary>
        private void OnGUI()
        {
            if (Event.current.type == EventType.KeyUp && Input.GetKeyUp(KeyCode.Escape) && !ingameMenu.gameObject.activeSelf && !IsMissionEnded)
            {
                Event.current.Use();
                ingameMenu.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The game is over: the board menus and hints close and the mission end screen shows
        /// the result with the debriefing. From then on IsMissionEnded is true and UpdateGUI leaves the HUD alone.
        /// </summary>
        public void ShowMissionEnd(bool victory)
        {
            HideUnitMenu();
            HideIngameHintText();
            if (enemyStatsPanel != null)
            {
                enemyStatsPanel.Hide();
            }
            SetActive(missionEndScreen.gameObject, true);
            missionEndScreen.Show(victory);
            // the debriefing beside it: statistics, unlocks (the campaign banner), replay and next mission
            if (debriefingPanel != null)
            {
                debriefingPanel.Init();
                debriefingPanel.ShowDebriefing();
            }
        }

        public void ShowObjetivesList(bool show)
        {
            SetActive(objectivesList, show && SystemSettings.Instance.ObjectivesList);
        }

        /// <summary>
        /// Switches the hotkey hints next to the HUD buttons on or off.
        /// </summary>
        public void ToggleShowHotKeys(bool playSound)
        {
            if (hotKeyHints == null)
            {
                return;
            }
            SetActive(hotKeyHints, !hotKeyHints.activeSelf);
            if (playSound && GUIAudio.Instance != null)
            {
                NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
            }
        }

        /// <summary>
        /// The help line shows while at least one hotkey hint is shown.
        /// </summary>
        public void EnableHelpText()
        {
            helpTextRequests++;
            SetActive(helpText, true);
        }

        public void DisableHelpText()
        {
            helpTextRequests = Mathf.Max(0, helpTextRequests - 1);
            SetActive(helpText, helpTextRequests > 0);
        }

        #endregion

        #region Unit panels

        public void ShowUnitMenu(SHUnit unit)
        {
            // the radial menu is the marines' (it reads the marine's generated unit); a genestealer acts through the genestealer player's panel
            if (unit.Faction == UnitFaction.Faction1)
                unitRadialMenu.ShowMenu(unit);
        }

        public void HideUnitMenu()
        {
            if (unitRadialMenu != null)
            {
                unitRadialMenu.HideMenu();
            }
        }

        public void ShowWeaponWidget(SHUnit unit)
        {
            faction1Elements.UnitPanel.ShowWeaponWidget(unit, false);
        }

        public void HideWeaponWidget()
        {
            SetActive(weaponWidget.gameObject, false);
        }

        public void HighLightUnitButton(SHUnit unit)
        {
            squadButtons.SetTemporalHighlight(unit);
        }

        public void DisplayEnemyInfoPanel(SHUnit enemy)
        {
            enemyStatsPanel.Show(enemy);
        }

        public void HideEnemyInfoPanel()
        {
            enemyStatsPanel.Hide();
        }

        /// <summary>
        /// The deployment panel's selected unit is the one placed next.
        /// </summary>
        public SHUnit GetUnitToDeploy()
        {
            return toolsPanel.GetSelectedUnit();
        }

        public void SquadChangedOnDeployment(int squadId)
        {
            toolsPanel.SquadChanged(squadId);
        }

        public void SelectLurkZone(int zone)
        {
            gsUnitsPanel.SetCurrentLurkplace(zone);
        }

        #endregion

        #region Costs and hints

        /// <summary>
        /// Previews the AP left after spending cost; what the AP do not cover is previewed on the
        /// command points.
        /// </summary>
        public void IndicateCost(int cost)
        {
            apBar.IndicateValue(Mathf.Max(0, apBar.ValueAP - cost), apBar.Max);
            if (SquadPanel.Instance != null)
            {
                SquadPanel.Instance.IndicateCommandPointCost(Mathf.Max(0, cost - apBar.ValueAP));
            }
        }

        /// <summary>
        /// Previews the cost of the unit's selected weapon.
        /// </summary>
        public void IndicateCost(SHUnit unit)
        {
            IndicateCost(unit.SelectedWeaponApCost());
        }

        public void CancelIndicateCost()
        {
            apBar.CancelIndication();
            if (SquadPanel.Instance != null)
            {
                SquadPanel.Instance.IndicateCommandPointCost(0);
            }
        }

        public void DisplayIngameHintText(string text)
        {
            hintLabel.text = text;
            SetActive(hintPanel, true);
        }

        /// <summary>
        /// Shows the chance of the unit's selected weapon to hit the tile.
        /// </summary>
        public void DisplayIngameHintText(SHTileModel tile, SHUnit unit)
        {
            SHWeapon weapon = unit.SelectedWeapon;
            if (weapon == null)
            {
                HideIngameHintText();
                return;
            }
            string reason = string.Empty;
            int percent = weapon.GetPercentHit(tile, false, false, ref reason);
            DisplayIngameHintText(string.Format(Localizer.GetText("GAME_TEXT_TILEINFO_PROTOHITENEMY"), percent));
        }

        public void DisplayIngameAPCost(int cost)
        {
            apCostLabel.text = APCostString(cost);
            SetActive(apCostLabel.gameObject, true);
        }

        public void HideIngameHintText()
        {
            SetActive(hintPanel, false);
            if (apCostLabel != null)
            {
                SetActive(apCostLabel.gameObject, false);
            }
        }

        #endregion

        #region Notifications

        public void ShowNotification(string heading, string description, bool autofade, GameNotification.OnContinueDelegate onContinue = null)
        {
            gameNotification.Show(heading, description, autofade, onContinue);
        }

        public void ShowContinueCancel(string heading, GameNotification.OnContinueDelegate onContinue, GameNotification.OnContinueDelegate onCancel)
        {
            gameNotification.ShowContinueCancel(heading, onContinue, onCancel);
        }

        public void ShowItemFound(Gain gain)
        {
            StartCoroutine(itemFoundScreen.Show(gain));
        }

        #endregion

        #region Video options preview

        /// <summary>
        /// Same mapping as the main menu: 0..1 gives a gamma of 0.25..2.5.
        /// </summary>
        public void SetGamma(float value)
        {
            if (CameraManager.Instance != null)
            {
                CameraManager.Instance.SetGamma(value);
            }
        }

        public void SetVignette(float value) { VideoEffects.SetVignette(EffectsCamera, value); }

        public void SetColorCorrection(float value) { VideoEffects.SetColorCorrection(EffectsCamera, value); }

        public void SetBloom(float value) { VideoEffects.SetBloom(EffectsCamera, value); }

        public void SetNoiseGrain(float value) { VideoEffects.SetNoiseGrain(EffectsCamera, value); }

        private static Component EffectsCamera
        {
            get { return CameraManager.Instance != null ? CameraManager.Instance.OverviewCamera : null; }
        }

        #endregion
    }
}
