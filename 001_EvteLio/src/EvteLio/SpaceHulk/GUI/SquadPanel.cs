/*
 * Shows the buttons of one or two squads from the model's active squads, plus the unit panel for
 * the turn controller's current unit. ShowSquad is the redraw path: it reactivates the buttons,
 * resolves the selected squad, sets State to Active and refreshes the highlight and unit panel.
 * The State setter is a small state machine over Hidden, Inactive and Active that switches this
 * object, the unit panel, the tools panel and the modal collider, forcing them off while the
 * overview camera is inactive. Button clicks and number hotkeys both end in OnUnitClicked.
 */
namespace EvteLio.SpaceHulk.GUI
{
    #region USINGS

    using System;
    using System.Collections;
    using System.Collections.Generic;

    using GarroTix.Core;
    using GarroTix.NetworkedCombatSystem;
    using GarroTix.NetworkedCombatSystem.GameActions;
    using GarroTix.NetworkedCombatSystem.Model;

    using UnityEngine;

    #endregion

    public class SquadPanel : Panel
    {
        #region Constants and Fields

        private UIPanel panel;
        public enum SquadPanelState { Hidden, Inactive, Active }

        /// <summary>
        /// Key into ActiveSquads; when it is missing, SetSelectedSquad falls back to the first
        /// active squad.
        /// </summary>
        private int selectedSquadId;

        private Squad selectedSquad;

        [SerializeField]
        private SquadButtonsContainer unitButtons;

        [SerializeField]
        private BoxCollider modalPreventer;
        [SerializeField]
        private Transform buttonContainer;

        [SerializeField]
        private UnitPanel unitPanel;

        /// <summary>
        /// -1 marks "not drawn yet"; NumberOfUnitsInSelectedSquad then runs ShowSquad once to fill
        /// it.
        /// </summary>
        private int numberOfUnitsInSelectedSquad = -1;

        #endregion

        #region Instance Attributes

        /// <summary>
        /// Starts Active, so the first State assignment goes through the Active branch of the
        /// setter.
        /// </summary>
        private SquadPanelState _state = SquadPanelState.Active;

        /// <summary>
        /// Set in OnAwake only when the model exists and cleared in OnDestroy, so readers may find
        /// it null.
        /// </summary>
        public static SquadPanel Instance { get; private set; }

        #endregion

        #region Methods

       
        /// <summary>
        /// Needs key 0 in ActiveSquads, and key 1 when there is more than one squad; with a single
        /// squad only the first set of buttons is shown. Hover and leave handlers are hooked once,
        /// for the buttons active at this point.
        /// </summary>
        protected override void OnAwake()
        {
            // Some states set the SHModel to null even when not used in this game.
            if (SHModel.Instance == null)
                return;

            Instance = this;

			Dictionary<int, Squad> squads = SHModel.Instance.ActiveSquads;

			Squad squad1 = squads[0];

            unitButtons.Init();
            unitButtons.InitSquad1(squad1);
            
			if (squads.Count > 1)
			{
				Squad squad2 = squads[1];
                unitButtons.InitSquad2(squad2);
			}
            else
            {
                unitButtons.ShowOnlySquad1();
            }

            foreach (TerminatorUnitMenuButton button in unitButtons.AllActiveUnitButtons)
            {
                // This will enable mouseover for the unit
                button.OnHoverEvent += UnitButtonOnHover;
                button.OnLeaveEvent += UnitButtonOnLeave;
            }
        }

        protected void OnDestroy()
        {
            Instance = null;
        }

        protected override void OnStart()
        {
            panel = GetComponent<UIPanel>();
			panel.enabled = true;
        }

        /// <summary>
        /// Not cached: every read returns the turn controller's current unit at that moment.
        /// </summary>
        private SHUnit selectedUnit
        {
            get
            {
                return SHTurnController.Instance.GetCurrentUnit();
            }
        }

        public void Redraw()
        {
            ShowSquad();
        }

        /// <summary>
        /// When this object is active the buttons are turned on one frame later by a coroutine run
        /// on GameManager; otherwise they are turned on at once.
        /// </summary>
        private void ShowPanels()
        {
            if (gameObject.activeSelf)
                GameManager.Instance.StartCoroutine(ShowPanelsAfterOneStep());
            else
                unitButtons.gameObject.SetActive(true);
        }

        private IEnumerator ShowPanelsAfterOneStep()
        {
            yield return null;
            unitButtons.gameObject.SetActive(true);
        }

        /// <summary>
        /// SetSelectedSquad must run before the unit count below is read, since the count comes
        /// from selectedSquad, or 0 if that is null.
        /// </summary>
        private void ShowSquad()
        {
            ShowPanels();
            SetSelectedSquad();

			// always show unit panel for selected unit at the end of the turn.
            unitPanel.gameObject.SetActive(true);
            this.State = SquadPanelState.Active;
            this.RedrawCommandPoints();

            // Set after the first draw, so NumberOfUnitsInSelectedSquad triggers ShowSquad
            // only once.
            this.numberOfUnitsInSelectedSquad = this.selectedSquad != null ? this.selectedSquad.Units.Count : 0;

            // The highlighted button is chosen by the current unit's GeneratedUnit; with no
            // current unit the highlight is left as it was.
            if (selectedUnit != null)
                unitButtons.SetHighlightedButton(selectedUnit.GeneratedUnit);

            unitButtons.UpdateState();
            unitPanel.UpdateUnit(selectedUnit);
        }

		public void ShowCPOnly()
		{
			this.RedrawCommandPoints();
		}

        /// <summary>
        /// If no active squad exists an error is logged and selectedSquad keeps its previous value,
        /// which may be null.
        /// </summary>
        private void SetSelectedSquad()
        {
            if (!SHModel.Instance.ActiveSquads.ContainsKey(selectedSquadId))
            {
                Squad squad = SHModel.Instance.FirstActiveSquad;
                if (squad != null)
                {
                    this.selectedSquadId = squad.Id;
                }
                else
                {
                    Debug.LogError("SquadPanel:SetSelectedSquad => Could not find any active squads for player: " + SHModel.Instance.TurnControllerInstance.GetCurrentPlayer().Name);
                    return;
                }
            }

            this.selectedSquad = SHModel.Instance.ActiveSquads[selectedSquadId];
        }

        /// <summary>
        /// The first call, with the -1 mark, draws the squad to fill the count; later calls return
        /// the count from the last ShowSquad.
        /// </summary>
        public int NumberOfUnitsInSelectedSquad()
        {
            if (this.numberOfUnitsInSelectedSquad < 0)
            {
                this.ShowSquad();
            }

            return this.numberOfUnitsInSelectedSquad;
        }

        /// <summary>
        /// Selects the first active squad containing the unit and redraws; if no squad holds it,
        /// nothing changes.
        /// </summary>
        public void SetSelectedSquad(SHUnit unit)
        {
            foreach (Squad squad in SHModel.Instance.ActiveSquads.Values)
            {
                if (squad.Units.Contains(unit))
                {
                    this.selectedSquadId = squad.Id;
                    this.ShowSquad();
                    return;
                }
            }
        }

        /// <summary>
        /// Treats squad ids as positions 0..Count-1 and wraps: with two squads, previous from id 0
        /// goes to 1. Needs selectedSquad set by an earlier ShowSquad.
        /// </summary>
        private void PreviousSquadClicked(object sender)
        {
            int squadIndex = this.selectedSquad.Id - 1;

            if (squadIndex < 0)
            {
                squadIndex = SHModel.Instance.ActiveSquads.Count - 1;
            }

            this.selectedSquadId = squadIndex;

            this.SetSelectedSquad();
            this.ShowSquad();

        }

        /// <summary>
        /// Wraps past the last position to 0, e.g. from id 1 with two squads back to 0; ShowSquad
        /// then resolves the id through SetSelectedSquad.
        /// </summary>
        private void NextSquadClicked(object sender)
        {
            int squadIndex = this.selectedSquad.Id + 1;

            if (squadIndex >= SHModel.Instance.ActiveSquads.Count)
            {
                squadIndex = 0;
            }

            this.selectedSquadId = squadIndex;

            this.ShowSquad();
        }

        public void IndicateCommandPointCost(int cpCost)
        {
        }

        public void RedrawCommandPoints()
        {
        }
        
        /// <summary>
        /// Besides setting the unit panel's Active flag, moves the modal collider's center to z 10
        /// when active and to z -100 when inactive.
        /// </summary>
        private void setActive(bool value)
        {
            unitPanel.Active = value;

            Vector3 bcCenter = modalPreventer.center;
            if (value)
                bcCenter.z = 10;
            else
                bcCenter.z = -100;
            modalPreventer.center = bcCenter;
        }

        #endregion

        public SquadPanelState State
        {
            get
            {
                return _state;
            }

            // From Hidden only Active is accepted; any other request leaves _state Hidden. From
            // Inactive every requested value is stored. From Active, Inactive turns off the unit
            // panel flag, modal collider position and tools panel but leaves this object on, and
            // Active again only reactivates this object if it was off.
            set
            {
                // Hidden -> ...
                if (_state == SquadPanelState.Hidden)
                {
                    // .. -> Active
                    if (value == SquadPanelState.Active)
                    {
						NGUITools.SetActive(IngameGUIManager.Instance.toolsPanel.gameObject, true);
                        this.setActive(true);
                        gameObject.SetActive(true);
                        unitPanel.gameObject.SetActive(true);
                        _state = value;
                    }
                    // .. -> Inactive. Unlikely
                    else if (value == SquadPanelState.Inactive)
                    {
                        // This is nothing - poof. Actually might mean its not active, but thats ok cause cameraMan forced it off
                    }
                }

                // Inactive -> ...
                else if (_state == SquadPanelState.Inactive)
                {
                    // .. -> Active
                    if (value == SquadPanelState.Active)
                    {
                        setActive(true);
                        gameObject.SetActive(true);
                        unitPanel.gameObject.SetActive(true);
						NGUITools.SetActive(IngameGUIManager.Instance.toolsPanel.gameObject, true);
                    }
                    // .. -> Hidden
                    else if (value == SquadPanelState.Hidden)
                    {
                        setActive(true);
                        gameObject.SetActive(false);
                        unitPanel.gameObject.SetActive(false);
                        NGUITools.SetActive(IngameGUIManager.Instance.toolsPanel.gameObject, false);
                    }
                    _state = value;
                }

                // Active -> ...
                else if (_state == SquadPanelState.Active)
                {
                    // .. -> Inactive
                    if (value == SquadPanelState.Inactive)
                    {
                        setActive(false);
                        NGUITools.SetActive(IngameGUIManager.Instance.toolsPanel.gameObject, false);
                    }
                    // .. -> Hidden
                    else if (value == SquadPanelState.Hidden)
                    {
                        gameObject.SetActive(false);
                        unitPanel.gameObject.SetActive(false);
                        NGUITools.SetActive(IngameGUIManager.Instance.toolsPanel.gameObject, false);
                    }
                    else if (!gameObject.activeSelf)
                    {
                        // ... -> Same
                        gameObject.SetActive(true);
                    }
                    _state = value;

                }

                // We also take into consideration what is going on on strategicMap-side.
                if (!CameraManager.Instance.OverviewCamera.IsActive)
                {
                    // Runs after every transition: while the overview camera is off, everything is
                    // hidden, but _state still holds the requested value, so the next assignment
                    // starts from it.
                    setActive(false);
                    this.gameObject.SetActive(false);
                    unitPanel.gameObject.SetActive(false);
					NGUITools.SetActive(IngameGUIManager.Instance.toolsPanel.gameObject, false);
                }
            }
        }

		private void OnUnitClicked(MenuButton sender)
		{
			// Clicks on inactive buttons are ignored.
			if (sender.State == MenuButton.ButtonState.Inactive)
			{
				return;
			}

			// Switches to UserInput before any other check, so this happens even when the unit
			// then proves not selectable.
			if (StateManager.State != GameStates.UserInput)
			{
				StateManager.SetState(GameStates.UserInput);
			}
            bool moveOverviewCamera = false;
            bool strategicToOverview = false;
			TerminatorUnitMenuButton menuButton = sender.GetComponent<TerminatorUnitMenuButton>();
			SHUnit unit = menuButton.ShUnit;

            if (unit.TUTORIAL_NotSelectable)
                return;

			// Only units that are not free get the camera moved, both through the SelectUnitAction
			// flag and the PanTo below.
			if (!unit.IsFree())
			{
                moveOverviewCamera = true;
			}

            UnitManager um = UnitManager.GetInstance(unit);

			// We have a async running - no dice
			if (um.AsyncEvent == null)
			{
                // Selection is skipped while the unit has an async event pending, but the camera
                // and panel steps below still run.
                ActionManager.Instance.PerformAction(new SelectUnitAction(unit, moveOverviewCamera));
			}

            // If we're in strategic camera mode - right away force it to cear always
			if (CameraManager.Instance.GetActiveCameraType() == CameraType.STRATEGIC)
			{
				// Hide strategic and show overview tactical
				CameraManager.Instance.SetActiveCamera(CameraType.OVERVIEW);
                // Recorded so the PanTo below receives true as its second argument right after
                // leaving the strategic camera.
                strategicToOverview = true;
			}
			
			// If the unit is actually on the map then move the camera there if need be
			if (moveOverviewCamera)
			{
				CameraManager.Instance.OverviewCamera.PanTo(GameManager.Instance.Grid.GetTile(unit.SafeTile.Id).GetObjectPosition(), strategicToOverview);
			}

			// Make sure panel is active
			IngameGUIManager.SetActive(this.gameObject, true);

			this.unitPanel.ShowWeaponWidget(unit, false);
		}

        /// <summary>
        /// Performs the same RetryCPAction as the reroll button of RerollPanel.
        /// </summary>
        private void RerolButtonClicked(EvteLio.SpaceHulk.GUI.Button sender)
        {
            ActionManager.Instance.PerformAction(new RetryCPAction());
        }

        /// <summary>
        /// Hovering a unit button highlights that unit; leaving clears the highlight.
        /// </summary>
        private void UnitButtonOnHover(TerminatorUnitMenuButton button)
        {
            ViewManager.Instance.SelectHighlightUnit(button.ShUnit);
        }

        private void UnitButtonOnLeave(TerminatorUnitMenuButton button)
        {
            ViewManager.Instance.ClearHighlightUnit();
        }

        /// <summary>
        /// Hides the buttons container; ShowPanels turns it back on.
        /// </summary>
        private void OnDisable()
        {
            unitButtons.gameObject.SetActive(false);
        }

        #region Update
        void Update()
        {
            HotkeyUpdate();
        }

        /// <summary>
        /// Keys 1 to 10 map to button positions 0 to 9; the else-if chain handles at most one key
        /// per frame, the first one in this order.
        /// </summary>
        void HotkeyUpdate()
        {
            if (cInput.GetKeyUp(GameKeys.SelectUnit1))
            {
                SelectUnit(0);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit2))
            {
                SelectUnit(1);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit3))
            {
                SelectUnit(2);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit4))
            {
                SelectUnit(3);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit5))
            {
                SelectUnit(4);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit6))
            {
                SelectUnit(5);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit7))
            {
                SelectUnit(6);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit8))
            {
                SelectUnit(7);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit9))
            {
                SelectUnit(8);
            }
            else if (cInput.GetKeyUp(GameKeys.SelectUnit10))
            {
                SelectUnit(9);
            }
        }

        /// <summary>
        /// AllUnitButtons must hold at least index+1 entries; empty slots are ignored, and filled
        /// ones take the same path as a mouse click.
        /// </summary>
        private void SelectUnit(int index)
        {
           TerminatorUnitMenuButton menuButton = unitButtons.AllUnitButtons[index];
           if (menuButton.ShUnit != null) OnUnitClicked(menuButton.Menubutton);
        }

        #endregion
        
        public SquadButtonsContainer UnitButtonsContainer
        {
            get
            {
                return this.unitButtons;
            }
        }
    }
}
