/*
 * Drives the in-game panel for the unit being shown: its name, a weapon widget, a stats screen and
 * a row of action buttons, with clicks, hotkeys and gamepad input turned into action selections on
 * ActionManager.Instance. UpdateUnit is the main entry point. It hides the panel for dead, removed
 * or object units, calls InitUnitPanel when the unit Id changes, refreshes the buttons and lays
 * the visible ones out in a centred row. ActionButtonClicked routes clicks by GameObject name to
 * the On…Pressed handlers, and many of these pass a weapon, kit or mode index as parameters to the
 * selected action view. ActionSelectionChanged reports back which weapon is selected, and
 * SetSelection highlights at most one weapon button. currentUnit is shared state set in
 * InitUnitPanel and read by most handlers, so they rely on UpdateUnit having set a unit first.
 */
namespace EvteLio.SpaceHulk.GUI
{
    using EvteLio.MissionControlSystem;
    using EvteLio.SpaceHulk;
    using EvteLio.SpaceHulk.CameraSystem;
    using EvteLio.SpaceHulk.GamePad;
    using System;
    using System.Collections.Generic;
    using GarroTix.Core;
    using GarroTix.NetworkedCombatSystem;
    using GarroTix.NetworkedCombatSystem.Model;
    using UnityEngine;

    public class UnitPanel : Panel, IGamePadPanel
    {
        /// <summary>
        /// Stays true until the first InitUnitPanel, so only the first unit shown can auto-open the
        /// stats screen from the saved ShowStatsPanelOnMissionStart setting.
        /// </summary>
        private bool firstInit = true;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UISprite nameLabelBack;
        /// <summary>
        /// The button fields are assigned in the inspector; ActionButtonClicked matches on the
        /// buttons' GameObject names, not on these field names.
        /// </summary>
        [SerializeField]
        private ActionButton primaryWeaponButton;
        [SerializeField]
        private ActionButton primaryWeaponExtendedMode1Button;
        [SerializeField]
        private ActionButton primaryWeaponExtendedMode2Button;
        [SerializeField]
        private ActionButton primaryWeaponExtendedMode3Button;
        [SerializeField]
        private ActionButton primaryWeaponExtendedMode4Button;
        [SerializeField]
        private ActionButton combiBolterWeaponButton;
        [SerializeField]
        private ActionButton combiBolterWeaponExtendedMode1Button;
        [SerializeField]
        private ActionButton secondaryWeaponButton;
        [SerializeField]
        private ActionButton topPrimaryWeaponButton;
        [SerializeField]
        private ActionButton topSecondaryWeaponButton;
        [SerializeField]
        private ActionButton interactButton;
        [SerializeField]
        private ActionButton overwatchButton;
        [SerializeField]
        private ActionButton guardButton;
        [SerializeField]
        private ActionButton unjamButton;
        [SerializeField]
        private ActionButton reloadButton;
        [SerializeField]
        private ActionButton freeShotButton;
        /// <summary>
        /// Shown by UpdateUnit only while the unit HasObject; greyed when PassObjectActionView is
        /// unavailable or its cost exceeds the unit's AP.
        /// </summary>
        [SerializeField]
        private ActionButton _objectButton;
        [SerializeField]
        private ActionButton activateObjectButton;
        [SerializeField]
        private ActionButton reviveButton;
        /// <summary>
        /// Only given a position in the row when hasActionZones is set and the unit's tile lies in
        /// an ActionZoneEntity.
        /// </summary>
        [SerializeField]
        private ActionButton actionZoneButton;
        [SerializeField]
        private UILabel psiPointsLabel;
        [SerializeField]
        private ActionButton librarianPrescience;
        [SerializeField]
        private ActionButton librarianForceBarrier;
        [SerializeField]
        private ActionButton librarianPsiStormTarget;
        [SerializeField]
        private ActionButton librarianPsiStormArea;
        [SerializeField]
        private BoxCollider modalPreventer;
        [SerializeField]
        private PrevNextButtons prevNextButtons;
        [SerializeField]
        private Transform buttonContainer;
        [SerializeField]
        private UIPanel povPanel;
        [SerializeField]
        private SquadPanel squadPanel;
        [SerializeField]
        private ActionButton useLadderButton;
        [SerializeField]
        private WeaponWidget weaponWidget;
        [SerializeField]
        private UnitStatsScreenIngame unitStatsScreen;
        /// <summary>
        /// Gate for re-showing the stats screen in UpdateUnit: ShowWeaponWidget clears it when
        /// asked to disable the stats panel, and OnDisable sets it back to true.
        /// </summary>
        private bool showUnitStatsScreen = true;
        /// <summary>
        /// When false, UpdateUnit hides every action button for a unit that is not free instead of
        /// running the availability and layout pass.
        /// </summary>
        private bool showDebugButtons;
        /// <summary>
        /// Lets one OnDisable leave the POV panel active; OnDisable resets it to false, so it has
        /// to be set again before each disable it should affect.
        /// </summary>
        public bool dontTurnOfPovPanelHack;
        /// <summary>
        /// Runtime-only reference, kept out of Unity serialization; set by InitUnitPanel and
        /// compared by Id in UpdateUnit to detect a unit change.
        /// </summary>
        [NonSerialized]
        private SHUnit currentUnit;
        /// <summary>
        /// All child ActionButtons, sorted by ListPriority in OnAwake; this order is the
        /// left-to-right layout order in UpdateUnit and the order handed to the gamepad helper.
        /// </summary>
        private ActionButton[] actionButtons;
        /// <summary>
        /// Computed once in OnAwake from the model's zones and not recomputed afterwards.
        /// </summary>
        private bool hasActionZones;
        private GamePadPanelButtonsHelper gamePadPanel;

        protected override void OnAwake()
        {
            // Setup runs only when a model exists; otherwise actionButtons and gamePadPanel stay
            // null.
            if (SHModel.Instance != null)
            {
                // Passing true includes inactive children, so buttons hidden at startup are still
                // collected and can be shown later.
                this.actionButtons = base.GetComponentsInChildren<ActionButton>(true);
                List<ActionButton> collection = new List<ActionButton>(this.actionButtons);
                // Ascending by ListPriority, e.g. priorities 3, 1, 2 become 1, 2, 3; List.Sort is
                // not stable, so buttons with equal priority have no guaranteed relative order.
                collection.Sort((ActionButton p1, ActionButton p2) => p1.ListPriority.CompareTo(p2.ListPriority));
                this.actionButtons = collection.ToArray();
                this.gamePadPanel = new GamePadPanelButtonsHelper(this.actionButtons, null);
                this.hasActionZones = false;
                // Stops at the first ActionZoneEntity; one is enough for UpdateUnit to consider
                // the action zone button.
                foreach (ZoneEntity entity in SHModel.Instance.Zones)
                {
                    if (entity is ActionZoneEntity)
                    {
                        this.hasActionZones = true;
                        break;
                    }
                }
                // Both widgets start hidden; UpdateUnit activates them once a valid unit is shown.
                this.weaponWidget.gameObject.SetActive(false);
                IngameGUIManager.SetActive(this.unitStatsScreen.gameObject, false);
            }
        }

        protected override void OnStart()
        {
            this.uiPanel.enabled = true;
        }

        private void ActionButtonClicked(object sender)
        {
            if (StateManager.State == GameStates.UserInput)
            {
                // A unit with a pending AsyncEvent drops the click and sets the panel inactive, so
                // no action can be chosen while that event is unresolved.
                UnitManager instance = UnitManager.GetInstance(this.currentUnit);
                if (instance.AsyncEvent != null)
                {
                    this.Active = false;
                }
                else
                {
                    this.Active = true;
                    // The cast throws InvalidCastException if the sender is not a Button. Routing
                    // is by GameObject name, so renaming a button in the scene cuts it off from
                    // its handler; only the ladder button is compared by reference.
                    Button button = (Button) sender;
                    if (button.name == "overwatch")
                    {
                        this.OnOverwatchPressed();
                    }
                    else if (button.name == "guard")
                    {
                        this.OnGuardPressed();
                    }
                    else if (button.name == "interact")
                    {
                        this.OnInteractPressed();
                    }
                    else if (button.name == "primaryWeapon")
                    {
                        this.OnPrimaryWeaponPressed();
                    }
                    else if (button.name == "primaryWeaponExtendedMode1")
                    {
                        // The four extended-mode buttons map to zero-based mode indices 0 to 3.
                        this.OnPrimaryWeaponExtendedModeButton(0);
                    }
                    else if (button.name == "primaryWeaponExtendedMode2")
                    {
                        this.OnPrimaryWeaponExtendedModeButton(1);
                    }
                    else if (button.name == "primaryWeaponExtendedMode3")
                    {
                        this.OnPrimaryWeaponExtendedModeButton(2);
                    }
                    else if (button.name == "primaryWeaponExtendedMode4")
                    {
                        this.OnPrimaryWeaponExtendedModeButton(3);
                    }
                    else if (button.name == "combiBolterWeapon")
                    {
                        this.OnCombiBolterWeaponButton();
                    }
                    else if (button.name == "combiBolterWeaponExtendedMode1")
                    {
                        this.OnCombiBolterWeaponExtendedMode1Button();
                    }
                    else if (button.name == "secondaryWeapon")
                    {
                        this.OnSecondaryWeaponPressed();
                    }
                    else if (button.name == "topPrimaryWeapon")
                    {
                        this.OnTopPrimaryWeaponPressed();
                    }
                    else if (button.name == "topSecondaryWeapon")
                    {
                        this.OnTopSecondaryWeaponPressed();
                    }
                    else if (button.name == "unjam")
                    {
                        this.OnUnJamPressed();
                    }
                    else if (button.name == "reload")
                    {
                        this.OnReloadPressed();
                    }
                    else if (button.name == "freeShot")
                    {
                        this.OnFreeshotPressed();
                    }
                    else if (button.name == "object")
                    {
                        this.OnObjectPressed();
                    }
                    else if (button.name == "activateObject")
                    {
                        this.OnActivateObjectPressed();
                    }
                    else if (button.name == "actionZone")
                    {
                        this.OnActionZonePressed();
                    }
                    else if (button.name == "revive")
                    {
                        this.OnRevivePressed();
                    }
                    else if (button.name == "librarianPrescience")
                    {
                        this.OnLibrarianSkill1Pressed();
                    }
                    else if (button.name == "librarianForceBarrier")
                    {
                        this.OnLibrarianSkill2Pressed();
                    }
                    else if (button.name == "librarianPsiStormTarget")
                    {
                        this.OnLibrarianSkill3Pressed();
                    }
                    else if (button.name == "librarianPsiStormArea")
                    {
                        this.OnLibrarianSkill4Pressed();
                    }
                    else if (button == this.useLadderButton)
                    {
                        this.OnUseLadderPressed();
                    }
                }
            }
        }

        public void ActionSelectionChanged(SelectActionResult actionSelectionResult)
        {
            // Only Selected and Deselected are handled; any other result leaves the current
            // highlight unchanged.
            if (actionSelectionResult == SelectActionResult.Deselected)
            {
                this.SetSelection(null);
            }
            else if (actionSelectionResult == SelectActionResult.Selected)
            {
                object currentActionView = ActionManager.Instance.CurrentActionView;
                ActivateItemActionView view = currentActionView as ActivateItemActionView;
                // A selected action that is not ActivateItemActionView clears the weapon highlight
                // through SetSelection(null).
                if (view != null)
                {
                    this.SetSelection(view.SelectedUnitItem);
                }
                else
                {
                    this.SetSelection(null);
                }
            }
        }

        /// <summary>
        /// Hotkeys are polled once per frame here, not through the button click path.
        /// </summary>
        private void Update()
        {
            this.HotKeyInput();
        }

        /// <summary>
        /// Hotkeys fire on key release and only in the UserInput state. Of keys released in the
        /// same frame the first listed wins (Interact, Overwatch, Reload, Deheat).
        /// </summary>
        private void HotKeyInput()
        {
            if (StateManager.State == GameStates.UserInput)
            {
                if (cInput.GetKeyUp(GameKeys.Interact))
                {
                    this.OnInteractPressed();
                }
                else if (cInput.GetKeyUp(GameKeys.Overwatch))
                {
                    this.OnOverwatchPressed();
                }
                else if (cInput.GetKeyUp(GameKeys.Reload))
                {
                    this.OnReloadPressed();
                }
                else if (cInput.GetKeyUp(GameKeys.Deheat))
                {
                    this.OnUnJamPressed();
                }
            }
        }

        private void InitUnitPanel(SHUnit unit)
        {
            // Stored before UnitName is set and before the stats screen can open, since
            // OnInspectorButtonPressed passes currentUnit to the stats screen.
            this.currentUnit = unit;
            this.UnitName = unit.LocalizedName;
            // Hides the weapon and core action buttons on a unit change; the interact, revive,
            // action zone and object buttons are handled separately in UpdateUnit.
            this.primaryWeaponButton.Visible = false;
            this.primaryWeaponExtendedMode1Button.Visible = false;
            this.primaryWeaponExtendedMode2Button.Visible = false;
            this.primaryWeaponExtendedMode3Button.Visible = false;
            this.primaryWeaponExtendedMode4Button.Visible = false;
            this.combiBolterWeaponButton.Visible = false;
            this.combiBolterWeaponExtendedMode1Button.Visible = false;
            this.secondaryWeaponButton.Visible = false;
            this.topPrimaryWeaponButton.Visible = false;
            this.topSecondaryWeaponButton.Visible = false;
            this.reloadButton.Visible = false;
            this.overwatchButton.Visible = false;
            this.unjamButton.Visible = false;
            this.guardButton.Visible = false;
            this.freeShotButton.Visible = false;
            this.useLadderButton.Visible = false;
            // firstInit limits the auto-open to the first unit of the panel's life; later unit
            // switches never open the screen here.
            if (this.firstInit && SystemSettings.Instance.ShowStatsPanelOnMissionStart)
            {
                this.OnInspectorButtonPressed();
            }
            this.firstInit = false;
        }

        public bool LeftButton() => 
            this.gamePadPanel.LeftButton();

        public bool OnHandle(GUIMessages message)
        {
            // The message is not acted on and false is returned for every message.
            global::Debug.LW("UnitPanel OnHandle");
            return false;
        }

        public void OnInspectorButtonPressed()
        {
            // Toggles the screen and stores the new visibility as ShowStatsPanelOnMissionStart,
            // saving options on each toggle, so the choice carries to the next first
            // InitUnitPanel.
            if (this.unitStatsScreen.Active)
            {
                this.unitStatsScreen.Hide();
                SystemSettings.Instance.ShowStatsPanelOnMissionStart = false;
            }
            else
            {
                IngameGUIManager.SetActive(this.unitStatsScreen.gameObject, true);
                this.unitStatsScreen.Show();
                // The unit is passed after Show, so the screen gets its data once it is visible.
                this.unitStatsScreen.SetTerminator(this.currentUnit);
                SystemSettings.Instance.ShowStatsPanelOnMissionStart = true;
            }
            SystemSettings.Instance.SaveOptions();
        }

        public void OnOverwatchPressed()
        {
            // Ignored without a unit, without a UnitManager, or while an AsyncEvent is pending;
            // OnGuardPressed does none of these checks.
            if (this.currentUnit != null)
            {
                UnitManager instance = UnitManager.GetInstance(this.currentUnit);
                if (instance != null)
                {
                    if (instance.AsyncEvent == null)
                    {
                        ActionManager.Instance.SafeSelectAction(typeof(OverwatchActionView), new object[0]);
                    }
                }
            }
        }

        public void OnGuardPressed()
        {
            ActionManager.Instance.SafeSelectAction(typeof(GuardActionView), new object[0]);
        }

        public void OnInteractPressed()
        {
            if (this.currentUnit != null)
            {
                UnitManager instance = UnitManager.GetInstance(this.currentUnit);
                if (instance != null)
                {
                    if (instance.AsyncEvent == null)
                    {
                        // Interact takes precedence; when no interaction is available the key or
                        // button falls back to activating an object such as a door.
                        if (ActionManager.Instance.IsActionAvailable<InteractActionView>(new object[0]))
                        {
                            ActionManager.Instance.SafeSelectAction(typeof(InteractActionView), new object[0]);
                        }
                        else
                        {
                            ActionManager.Instance.SafeSelectAction(typeof(ActivateObjectActionView), new object[0]);
                        }
                    }
                }
            }
        }

        public void OnUnJamPressed()
        {
            // Reads currentUnit without a check, so a unit must already be set; the selected
            // weapon is the action parameter.
            ActionManager.Instance.SafeSelectAction(typeof(UnjamActionView), new object[] { this.currentUnit.SelectedWeapon });
        }

        public void OnReloadPressed()
        {
            // Passes the unit's range weapon as the reload target rather than the selected weapon.
            ActionManager.Instance.SafeSelectActionView<ReloadActionView>(new object[] { this.currentUnit.GetRangeWeapon() });
        }

        public void OnFreeshotPressed()
        {
            ActionManager.Instance.SafeSelectActionView<SelectFreeShotTargetActionView>(new object[0]);
        }

        public void OnLibrarianSkill1Pressed()
        {
        }

        public void OnLibrarianSkill2Pressed()
        {
        }

        public void OnLibrarianSkill3Pressed()
        {
        }

        public void OnLibrarianSkill4Pressed()
        {
        }

        public void OnUseLadderPressed()
        {
            ActionManager.Instance.SafeSelectActionView<UseLadderActionView>(new object[0]);
        }

        public void OnObjectPressed()
        {
            ActionManager.Instance.SafeSelectActionView<PassObjectActionView>(new object[0]);
        }

        public void OnActivateObjectPressed()
        {
            List<SHKit> activatableKits = this.currentUnit.GetActivatableKits();
            // Uses the first activatable kit, or passes null when the list is empty.
            SHKit data = (activatableKits.Count <= 0) ? null : activatableKits[0];
            ActionManager.Instance.SafeSelectActionView<ActivateItemActionView>(new object[] { data });
        }

        public void OnActionZonePressed()
        {
            // Selects the custom zone action only when it is available; otherwise the press does
            // nothing.
            if (ActionManager.Instance.IsActionAvailable<CustomActionView>(new object[0]))
            {
                ActionManager.Instance.SafeSelectAction(typeof(CustomActionView), new object[0]);
            }
        }

        public void OnRevivePressed()
        {
            ActionManager.Instance.SafeSelectActionView<UnitReviveActionView>(new object[0]);
        }

        public void OnPrimaryWeaponPressed()
        {
            // Mode -1 goes with the plain primary weapon press, while the extended-mode buttons
            // pass 0 to 3 for the same weapon at index 0.
            SHWeapon data = this.currentUnit.GetWeapon(0);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data, -1 });
        }

        public void OnPrimaryWeaponExtendedModeButton(int extendedMode)
        {
            SHWeapon data = this.currentUnit.GetWeapon(0);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data, extendedMode });
        }

        public void OnCombiBolterWeaponButton()
        {
            // The combi-bolter buttons use secondary weapon slot 0; this one passes no mode, the
            // extended button passes mode 0.
            SHWeapon data = this.currentUnit.GetSecondaryWeapon(0);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data });
        }

        public void OnCombiBolterWeaponExtendedMode1Button()
        {
            SHWeapon data = this.currentUnit.GetSecondaryWeapon(0);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data, 0 });
        }

        public void OnSecondaryWeaponPressed()
        {
            // Weapon slot 1 here, slot 2 for the top primary, and secondary slot 2 for the top
            // secondary, matching the checks in SetSelection.
            SHWeapon data = this.currentUnit.GetWeapon(1);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data });
        }

        public void OnTopPrimaryWeaponPressed()
        {
            SHWeapon data = this.currentUnit.GetWeapon(2);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data });
        }

        public void OnTopSecondaryWeaponPressed()
        {
            SHWeapon data = this.currentUnit.GetSecondaryWeapon(2);
            ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { data });
        }

        private void OnRollOverActionButton(ActionButton sender)
        {
            // Shows the cost preview on hover; OnRollOutActionButton cancels it.
            IngameGUIManager.Instance.IndicateCost(GetButtonCost(sender));
        }

        /// <summary>
        /// Static, so the unit comes from the turn controller rather than currentUnit; a current
        /// unit that is not an SHUnit gives cost 0. Activate object, primary and secondary weapon
        /// costs come from the kit or weapon; every other button reports its own APCost, e.g. a
        /// button with APCost 1 returns 1.
        /// </summary>
        public static int GetButtonCost(ActionButton button)
        {
            int apCost = 0;
            SHUnit currentUnit = Combat.TurnController.GetCurrentUnit() as SHUnit;
            if (currentUnit == null)
            {
                return 0;
            }
            if (button.name == "activateObject")
            {
                // The cost is read from the first activatable kit, matching the kit
                // OnActivateObjectPressed passes to the action.
                SHKit data = null;
                List<SHKit> activatableKits = currentUnit.GetActivatableKits();
                if (activatableKits.Count > 0)
                {
                    data = activatableKits[0];
                }
                apCost = data.ApCost;
                return apCost;
            }
            if (button.name == "primaryWeapon")
            {
                SHWeapon weapon = currentUnit.GetWeapon(0);
                return weapon.ApCost;
            }
            if (button.name == "secondaryWeapon")
            {
                SHWeapon secondaryWeapon = currentUnit.GetWeapon(1);
                return secondaryWeapon.ApCost;
            }
            return button.APCost;
        }

        private void OnRollOutActionButton(ActionButton sender)
        {
            IngameGUIManager.Instance.CancelIndicateCost();
        }

        private void OnEnable()
        {
            // On enable, the POV panel follows the POVCamera setting.
            if (this.povPanel != null)
            {
                this.povPanel.gameObject.SetActive(SystemSettings.Instance.POVCamera);
            }
        }

        private void OnDisable()
        {
            // Hidden on disable unless dontTurnOfPovPanelHack is set; the flag is then cleared
            // whatever its value.
            if (!this.dontTurnOfPovPanelHack && (this.povPanel != null))
            {
                this.povPanel.gameObject.SetActive(false);
            }
            this.dontTurnOfPovPanelHack = false;
            this.weaponWidget.gameObject.SetActive(false);
            // Resetting the flag means the stats screen is shown again on the next UpdateUnit
            // after re-enable, even if ShowWeaponWidget had suppressed it.
            this.showUnitStatsScreen = true;
            IngameGUIManager.SetActive(this.unitStatsScreen.gameObject, false);
        }

        public void PreviousUnitClicked(object sender)
        {
            // The switch is posted as a message to the default input queue instead of changing
            // units directly, so it is handled with other input messages.
            MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.SwitchUnitBack);
        }

        public bool RightButton() => 
            this.gamePadPanel.RightButton();

        public bool ActivatePressedButton() => 
            this.gamePadPanel.ActivatePressedButton();

        public void NextUnitClicked(object sender)
        {
            MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.SwitchUnit);
        }

        private void ProcessInteractButton()
        {
            // Revive and interact share a slot; this path shows interact and hides revive.
            IngameGUIManager.SetActive(this.reviveButton.gameObject, false);
            IngameGUIManager.SetActive(this.interactButton.gameObject, true);
            this.interactButton.Selected = false;
            // Tooltip and icon are reset to the open-door defaults on each call, so text from a
            // previous object or unit does not persist.
            this.interactButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_OPENDOOR");
            this.interactButton.Icon = "OpenDoorButton";
            // An interactive object takes precedence over door activation; its logic supplies
            // cost, icon and tooltip, with "UseButton" and the activate-object text as fallbacks
            // when empty.
            if (ActionManager.Instance.IsAvaliable(typeof(InteractActionView), new object[0]))
            {
                InteractActionView view = ActionManager.Instance.FindActionView(typeof(InteractActionView)) as InteractActionView;
                this.interactButton.ButtonActive = true;
                this.interactButton.APCost = view.InteractiveObject.InteractiveLogic.GetCost();
                string icon = view.InteractiveObject.InteractiveLogic.GetIcon();
                if (string.IsNullOrEmpty(icon))
                {
                    this.interactButton.Icon = "UseButton";
                }
                else
                {
                    this.interactButton.Icon = icon;
                }
                string localizedToolTip = view.InteractiveObject.InteractiveLogic.GetLocalizedToolTip();
                if (string.IsNullOrEmpty(localizedToolTip))
                {
                    this.interactButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_ACTIVATE_OBJECT");
                }
                else
                {
                    this.interactButton.ToolTipText = localizedToolTip;
                }
            }
            else if (ActionManager.Instance.IsAvaliable(typeof(ActivateObjectActionView), new object[0]))
            {
                ActivateObjectActionView view2 = ActionManager.Instance.FindActionView(typeof(ActivateObjectActionView)) as ActivateObjectActionView;
                SHDoor door = view2.GetDoor();
                // Switches to the close-door text and icon only for a door that exists and is
                // open; otherwise the open-door defaults set above remain.
                if ((door != null) && door.Opened)
                {
                    this.interactButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_CLOSEDOOR");
                    this.interactButton.Icon = "CloseDoorButton";
                }
                this.interactButton.ButtonActive = true;
                // Door activation uses a fixed cost constant instead of a cost from the object.
                this.interactButton.APCost = GameConstants.LevelObjectActionAPCost;
            }
            else
            {
                // With neither action available the button stays shown but is set not active.
                this.interactButton.ButtonActive = false;
            }
        }

        private void SetSelection(SHUnitItem selectedUnitItem)
        {
            SHWeapon item = selectedUnitItem as SHWeapon;
            // Reads mainWeapons[0] below, so the unit must have at least one main weapon.
            List<SHWeapon> mainWeapons = this.currentUnit.GetMainWeapons();
            if (item == null)
            {
                this.SetWeaponSelection(null);
            }
            else
            {
                SHWeapon weapon2 = this.currentUnit.GetWeapon(2);
                SHWeapon weapon3 = this.currentUnit.GetSecondaryWeapon(2);
                // Checks run in order and the first match wins; an item matching none of the four
                // slots changes no highlight. The extended-mode and combi-bolter buttons are never
                // highlighted through this method.
                if (item == mainWeapons[0])
                {
                    this.SetWeaponSelection(this.primaryWeaponButton);
                }
                else if ((mainWeapons.Count > 1) && (item == mainWeapons[1]))
                {
                    this.SetWeaponSelection(this.secondaryWeaponButton);
                }
                else if ((weapon2 != null) && (item == weapon2))
                {
                    this.SetWeaponSelection(this.topPrimaryWeaponButton);
                }
                else if ((weapon3 != null) && (item == weapon3))
                {
                    this.SetWeaponSelection(this.topSecondaryWeaponButton);
                }
            }
            // Recomputed on every call, including deselection, so the two main weapon buttons
            // always reflect current availability; a missing second main weapon makes its button
            // inactive.
            this.primaryWeaponButton.Inactive = !ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(new object[] { mainWeapons[0] });
            this.secondaryWeaponButton.Inactive = (mainWeapons.Count <= 1) || !ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(new object[] { mainWeapons[1] });
        }

        private void SetWeaponSelection(ActionButton button)
        {
            // Each button is compared by reference with the argument, so at most one ends up
            // selected and null clears them all.
            this.primaryWeaponButton.Selected = this.primaryWeaponButton == button;
            this.primaryWeaponExtendedMode1Button.Selected = this.primaryWeaponExtendedMode1Button == button;
            this.primaryWeaponExtendedMode2Button.Selected = this.primaryWeaponExtendedMode2Button == button;
            this.primaryWeaponExtendedMode3Button.Selected = this.primaryWeaponExtendedMode3Button == button;
            this.primaryWeaponExtendedMode4Button.Selected = this.primaryWeaponExtendedMode4Button == button;
            this.combiBolterWeaponButton.Selected = this.combiBolterWeaponButton == button;
            this.combiBolterWeaponExtendedMode1Button.Selected = this.combiBolterWeaponExtendedMode1Button == button;
            this.secondaryWeaponButton.Selected = this.secondaryWeaponButton == button;
            this.topPrimaryWeaponButton.Selected = this.topPrimaryWeaponButton == button;
            this.topSecondaryWeaponButton.Selected = this.topSecondaryWeaponButton == button;
        }

        public void ShowWeaponWidget(SHUnit unit, bool disableStatsPanel)
        {
            this.weaponWidget.gameObject.SetActive(true);
            this.weaponWidget.SetTerminator(unit);
            // A true disableStatsPanel hides the stats screen and keeps UpdateUnit from reopening
            // it until OnDisable resets the flag.
            IngameGUIManager.SetActive(this.unitStatsScreen.gameObject, !disableStatsPanel);
            this.showUnitStatsScreen = !disableStatsPanel;
        }

        public void UpdateTutorial(string tutorialState)
        {
            this.weaponWidget.UpdateTutorial(tutorialState);
        }

        public void UpdateUnit(SHUnit unit)
        {
            // Calls while this GameObject is inactive are ignored entirely.
            if (base.gameObject.activeSelf)
            {
                // Dead, out-of-play, exited and object units hide the panel instead of being
                // shown.
                if (((unit == null) || unit.IsDead()) || (unit.IsOutOfPlay() || unit.ExitedMap) || unit.ObjectUnit)
                {
                    IngameGUIManager.SetActive(base.gameObject, false);
                }
                else
                {
                    IngameGUIManager.SetActive(base.gameObject, true);
                    // Reinitialises only when the unit Id changes, so repeated updates for the
                    // same unit keep the panel's state.
                    if ((this.currentUnit == null) || (unit.Id != this.currentUnit.Id))
                    {
                        this.InitUnitPanel(unit);
                    }
                    this.weaponWidget.gameObject.SetActive(true);
                    this.weaponWidget.SetTerminator(this.currentUnit);
                    UnitManager instance = UnitManager.GetInstance(this.currentUnit);
                    // The unit menu is shown only when the unit has no pending AsyncEvent.
                    if ((instance != null) && (instance.AsyncEvent == null))
                    {
                        IngameGUIManager.Instance.ShowUnitMenu(this.currentUnit);
                    }
                    if (this.showUnitStatsScreen)
                    {
                        IngameGUIManager.SetActive(this.unitStatsScreen.gameObject, true);
                        // The stats screen is only handed the unit when it is already active, so a
                        // closed screen is reactivated without being refreshed.
                        if (this.unitStatsScreen.Active)
                        {
                            this.unitStatsScreen.SetTerminator(this.currentUnit);
                        }
                    }
                    // A free unit gets no POV panel and no action buttons.
                    if (unit.IsFree())
                    {
                        this.povPanel.gameObject.SetActive(false);
                        foreach (ActionButton button in this.actionButtons)
                        {
                            button.Visible = false;
                        }
                    }
                    else
                    {
                        if (POVCamera.Instance != null)
                        {
                            POVCamera.Instance.TargetUnit = unit;
                        }
                        if (!this.showDebugButtons)
                        {
                            foreach (ActionButton button2 in this.actionButtons)
                            {
                                button2.Visible = false;
                            }
                        }
                        else
                        {
                            // AP snapshot for the cost checks; e.g. a revive cost of 2 with 1 AP
                            // left makes the revive button inactive.
                            int apLeft = unit.AP;
                            // Revive takes the shared slot when available; otherwise
                            // ProcessInteractButton configures the interact button.
                            if (ActionManager.Instance.IsActionAvailable<UnitReviveActionView>(new object[0]))
                            {
                                IngameGUIManager.SetActive(this.reviveButton.gameObject, true);
                                this.reviveButton.Selected = false;
                                this.reviveButton.Inactive = GetButtonCost(this.reviveButton) > apLeft;
                                IngameGUIManager.SetActive(this.interactButton.gameObject, false);
                            }
                            else
                            {
                                this.ProcessInteractButton();
                            }
                            ActionZoneEntity zone = unit.SafeTile.GetZone<ActionZoneEntity>();
                            // Shown only when the map has action zones and the unit's tile lies in
                            // one; tooltip and cost come from that zone.
                            if (this.hasActionZones && (zone != null))
                            {
                                IngameGUIManager.SetActive(this.actionZoneButton.gameObject, true);
                                this.actionZoneButton.ToolTipText = zone.LocalizedActionDesctiption;
                                this.actionZoneButton.APCost = zone.APRequired;
                                if (ActionManager.Instance.IsAvaliable(typeof(CustomActionView), new object[0]))
                                {
                                    this.actionZoneButton.Inactive = false;
                                }
                                else
                                {
                                    this.actionZoneButton.Inactive = true;
                                }
                            }
                            else
                            {
                                IngameGUIManager.SetActive(this.actionZoneButton.gameObject, false);
                            }
                            if (unit.HasObject())
                            {
                                this._objectButton.Visible = true;
                                if (ActionManager.Instance.IsActionAvailable<PassObjectActionView>(new object[0]))
                                {
                                    this._objectButton.Inactive = GetButtonCost(this._objectButton) > apLeft;
                                }
                                else
                                {
                                    this._objectButton.Inactive = true;
                                }
                                this._objectButton.Selected = false;
                            }
                            else
                            {
                                this._objectButton.Visible = false;
                            }
                            // The activate-object button is hidden in this pass and gets no place
                            // in the row.
                            this.activateObjectButton.Visible = false;
                            UnitManager manager = UnitManager.GetInstance(unit);
                            // While an AsyncEvent is pending or the game is not in the UserInput
                            // state, every visible button is greyed but still laid out.
                            bool flag = ((manager != null) && (manager.AsyncEvent != null)) || (StateManager.State != GameStates.UserInput);
                            float x = 0f;
                            // Visible buttons are placed 46 units apart in ListPriority order;
                            // e.g. three visible buttons sit at x 0, 46 and 92, and x ends at 138.
                            foreach (ActionButton button3 in this.actionButtons)
                            {
                                if (button3.Visible)
                                {
                                    button3.transform.localPosition = new Vector3(x, 0f, 0f);
                                    x += 46f;
                                    if (flag)
                                    {
                                        button3.Inactive = true;
                                    }
                                }
                            }
                            // The row width is x minus 10 (128 in the example), and the container
                            // moves left by half of it, rounded, to -64, which centres the row.
                            float rowWidth = x - 10f;
                            Vector3 localPosition = this.buttonContainer.localPosition;
                            localPosition.x = -Mathf.Round(rowWidth / 2f);
                            this.buttonContainer.localPosition = localPosition;
                        }
                    }
                }
            }
        }

        public string UnitName
        {
            set
            {
                // Write-only: the name is uppercased, and its rendered width (label width times x
                // scale) sizes the neighbouring elements.
                this.nameLabel.text = value.ToUpper();
                float labelWidth = this.nameLabel.width * this.nameLabel.transform.localScale.x;
                // The previous/next buttons appear only when the selected squad has more than one
                // unit, sized to the label width plus 15, e.g. 100 gives 115.
                if (SquadPanel.Instance.NumberOfUnitsInSelectedSquad() > 1)
                {
                    this.prevNextButtons.Visible = true;
                    this.prevNextButtons.SetWidth(labelWidth + 15f);
                }
                else
                {
                    this.prevNextButtons.Visible = false;
                }
                Vector3 localScale = this.nameLabelBack.transform.localScale;
                // The background is the label width plus 70, truncated by the int cast, e.g. 100
                // gives 170.
                localScale.x = labelWidth + 70f;
                this.nameLabelBack.width = (int) localScale.x;
            }
        }
    }
}
