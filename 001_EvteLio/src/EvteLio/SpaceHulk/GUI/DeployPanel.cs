/*
 * Runs the deployment bar shown while units are placed: a row of unit buttons for one squad, a
 * control for cycling squads and a confirm button. UpdateView is the main entry point; its first
 * call after the panel is enabled runs Init, which reads PlaceUnitsPhase for the squad and the
 * ThisSquadOnly flag and then calls UpdateView again to draw. Two fields carry state between
 * calls: selectedSquad, and selectedUnits, which holds the chosen unit per squad id. Unit clicks
 * change the choice and redraw, squad cycling goes through SelectDeploySquadAction, and confirming
 * performs PlaceUnitAction. UpdateViewFaction2, UpdateReveal and UpdateEnterLurkZone reuse the
 * same buttons for other placement phases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvteLio.SpaceHulk.GamePad;
using Game.Model.Actions;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class DeployPanel : Panel, IGamePadPanel
    {
        /// <summary>
        /// Squad whose units are listed. It is set only by SetSelectedSquad, and almost every view
        /// and input method reads it, so Init or SquadChanged must have run first.
        /// </summary>
        [NonSerialized]
        private GarroTix.NetworkedCombatSystem.Model.Squad selectedSquad;
        /// <summary>
        /// Cleared on every enable, so the next UpdateView reinitialises from the current phase.
        /// </summary>
        private bool initialized;
        /// <summary>
        /// Copied from the phase. When true, squad cycling is hidden and prev/next clicks are
        /// ignored.
        /// </summary>
        private bool thisSquadOnly;
        /// <summary>
        /// Chosen unit keyed by squad id, so switching away from a squad and back keeps its choice.
        /// A stored value can be null once a squad has no unplaced free unit.
        /// </summary>
        private Dictionary<int, SHUnit> selectedUnits = new Dictionary<int, SHUnit>();
        /// <summary>
        /// Set when HalfTeamDeployMode starts automatic confirmation, and it then blocks the manual
        /// confirm button. Only UpdateEnterLurkZone clears it.
        /// </summary>
        bool autoConfirm;

        private GamePadPanelButtonsHelper gamePadPanel;

        public UILabel squadNameLabel;

        public UISlicedSprite squadNameLabelBack;

        [SerializeField]
        private Button[] unitButtons;

        [SerializeField]
        private UISprite[] unitIndicators;

        [SerializeField]
        private UISprite[] carryIndicators;

        [SerializeField]
        private LargeButton confirmBtn;

        [SerializeField]
        private Transform buttonContainer;

        [SerializeField]
        private PrevNextButtons prevNextButtons;

        void OnEnable()
        {
            initialized = false;
        }

        /// <summary>
        /// Reached only from UpdateView after initialized is already true, so the UpdateView call
        /// at the end takes the full drawing path instead of looping back here.
        /// </summary>
        private void Init()
        {
            GetComponent<UIPanel>().enabled = true;

            PlaceUnitsPhase placeUnitsPhase = SHModel.Instance.GetPhase<PlaceUnitsPhase>();
            thisSquadOnly = placeUnitsPhase.ThisSquadOnly;
            SetSelectedSquad(placeUnitsPhase.Squad.Id);

            UpdateView();
        }

        /// <summary>
        /// Indexes ActiveSquads with id. The label back is sized to the scaled label width plus 50,
        /// e.g. a 200-wide label at scale 1 gives a 250-wide back and a 215-wide prev/next control.
        /// </summary>
        private void SetSelectedSquad(int id)
        {
            selectedSquad = SHModel.Instance.ActiveSquads[id];
            squadNameLabel.text = selectedSquad.LocalizedName.ToUpper();
            Vector3 squadLabelBackScale = squadNameLabelBack.transform.localScale;
            squadLabelBackScale.x = squadNameLabel.width * squadNameLabel.transform.localScale.x + 50f;
            squadNameLabelBack.width = (int)squadLabelBackScale.x;
            // Cycling is offered only when there is more than one active squad and the phase does
            // not restrict deployment to this squad.
            if (SHModel.Instance.ActiveSquads.Count > 1 && !thisSquadOnly)
            {
                prevNextButtons.Visible = true;
                prevNextButtons.SetWidth(squadLabelBackScale.x - 35f);
            }
            else
            {
                prevNextButtons.Visible = false;
            }
        }

        private void SelectUnitToPlace(SHUnit unit)
        {
            selectedUnits[selectedSquad.Id] = unit;
        }

        /// <summary>
        /// Returns the first unit in squad order that is free and has no TileToDeploy yet. It
        /// returns null when every free unit has a tile or none is free.
        /// </summary>
        private SHUnit GetNextUnitToPlace()
        {
            foreach (SHUnit unit in selectedSquad.Units)
            {
                if (!unit.IsFree())
                {
                    continue;
                }
                if (unit.TileToDeploy == null)
                    return unit;
            }
            return null;
        }

        /// <summary>
        /// Returns null when nothing has been stored for the current squad.
        /// </summary>
        public SHUnit GetSelectedUnit()
        {
            SHUnit unit = null;
            if (selectedUnits.TryGetValue(selectedSquad.Id, out unit))
                return unit;

            return null;
        }

        public void UpdateView()
        {
            if (!initialized)
            {
                initialized = true;
                Init();
                return;
            }

            // The squad panel is forced hidden while deploying.
            if (SquadPanel.Instance.State != SquadPanel.SquadPanelState.Hidden)
            {
                SquadPanel.Instance.State = SquadPanel.SquadPanelState.Hidden;
            }

            // Outside the UserInput state the panel is hidden and nothing is redrawn.
            if (StateManager.State != GameStates.UserInput)
            {
                IngameGUIManager.SetActive(gameObject, false);
                return;
            }

            IngameGUIManager.SetActive(gameObject, true);

            // Advances when there is no choice or the chosen unit already has a tile.
            // UpdateNextUnitTiles must run before SelectUnitToPlace, because it compares the new
            // unit with the previous selection that SelectUnitToPlace overwrites.
            SHUnit unit = GetSelectedUnit();
            if (unit == null || unit.TileToDeploy != null)
            {
                SHUnit nextUnit = GetNextUnitToPlace();
                UpdateNextUnitTiles(nextUnit);
                SelectUnitToPlace(nextUnit);
                unit = GetSelectedUnit();
            }

            // Button i mirrors squad unit i. A unit that is not free or already has a tile is
            // greyed with its indicator on; the chosen unit is selected; any other unit stays
            // clickable.
            for (int i = 0; i < selectedSquad.Units.Count; i++)
            {
                SHUnit squadUnit = selectedSquad.Units[i];
                unitButtons[i].Visible = true;
                unitButtons[i].ToolTipText = squadUnit.LocalizedName;
                if (!squadUnit.IsFree() || squadUnit.TileToDeploy != null)
                {
                    unitButtons[i].ViewState = Button.ButtonState.Normal;
                    unitButtons[i].Selected = false;
                    unitButtons[i].Inactive = true;
                    unitIndicators[i].enabled = true;
                }
                else if (squadUnit == unit)
                {
                    unitButtons[i].ViewState = Button.ButtonState.Normal;
                    unitButtons[i].Inactive = false;
                    unitButtons[i].Selected = true;
                    unitButtons[i].Icon = squadUnit.GetPlayerUnit().Icon;
                    unitIndicators[i].enabled = false;
                }
                else
                {
                    unitButtons[i].ViewState = Button.ButtonState.Normal;
                    unitButtons[i].Inactive = false;
                    unitButtons[i].Selected = false;
                    unitIndicators[i].enabled = false;
                    unitButtons[i].Icon = squadUnit.GetPlayerUnit().Icon;
                }

                // Carry indicators are optional; when the array is empty they are skipped.
                if (carryIndicators.Length > 0)
                {
                    carryIndicators[i].enabled = squadUnit.HasObject();
                }
            }

            // Slots from the unit count up to 5 are hidden.
            for (int i = selectedSquad.Units.Count; i < 5; i++)
            {
                unitButtons[i].Visible = false;
                unitIndicators[i].enabled = false;
            }

            confirmBtn.Active = true;
            // In this mode confirmation is automatic: the coroutine waits for UserInput and then
            // confirms. Each UpdateView call in this mode starts another coroutine.
            if (selectedSquad.HalfTeamDeployMode)
            {
                autoConfirm = true;
                StartCoroutine(ConfirmDeploymentCoroutine());
            }
            // Visible buttons are laid out 46 apart, the final 10 is removed from the total, and
            // the container is shifted left by half. E.g. 3 visible: x = 0, 46, 92, width 128,
            // container x -64.
            float width = 0f;
            foreach (Button button in unitButtons)
            {
                if (button.Visible)
                {
                    button.transform.localPosition = new Vector3(width, 0f, 0f);
                    width += 46f;
                }
            }
            width -= 10f;

            Vector3 pos = buttonContainer.localPosition;
            pos.x = -Mathf.Round(width / 2);
            buttonContainer.localPosition = pos;
        }


        /// <summary>
        /// Blip placement: slots come from BlipsStart at phase start and BlipsGame otherwise, and
        /// placedCount is slots minus remaining BlipsCount. E.g. slots 3, BlipsCount 2: button 0
        /// placed (greyed, indicator), button 1 selected with the stack-top icon, button 2 greyed
        /// generic, the rest hidden.
        /// </summary>
        public void UpdateViewFaction2()
        {
            PlaceBlipsFromStackPhase phase = SHModel.Instance.GetPhase<PlaceBlipsFromStackPhase>();

            int genestealersSlots = 0;

            if (phase.Start)
            {
                genestealersSlots = SHModel.Instance.GenestealerData.BlipsStart;
            }
            else
            {
                genestealersSlots = SHModel.Instance.GenestealerData.BlipsGame;
            }

            for (int i = 0; i < unitButtons.Length; i++)
            {
                int placedCount = genestealersSlots - phase.BlipsCount;
                if (i == placedCount)
                {
                    unitButtons[i].Visible = true;
                    unitButtons[i].Selected = true;
                    // The icon name is built from the first entry of BlipStack.
                    unitButtons[i].Icon = "Blip" + SHModel.Instance.GenestealerData.BlipStack[0] + "member";
                    unitIndicators[i].enabled = false;
                    unitButtons[i].Inactive = false;
                }
                else if (i < placedCount)
                {
                    unitButtons[i].Selected = false;
                    unitButtons[i].Visible = true;
                    unitIndicators[i].enabled = true;
                    unitButtons[i].Inactive = true;
                }
                else if (i < genestealersSlots)
                {
                    unitButtons[i].Selected = false;
                    unitButtons[i].Visible = true;
                    unitButtons[i].Icon = "GenestealerIcon";
                    unitIndicators[i].enabled = false;
                    unitButtons[i].Inactive = true;
                }
                else
                {
                    unitButtons[i].Visible = false;
                }
            }

            float width = 0f;
            foreach (Button button in unitButtons)
            {
                if (button.Visible)
                {
                    button.transform.localPosition = new Vector3(width, 0f, 0f);
                    width += 46f;
                }
            }
            width -= 10f;

            Vector3 pos = buttonContainer.localPosition;
            pos.x = -Mathf.Round(width / 2);
            buttonContainer.localPosition = pos;
        }


        /// <summary>
        /// One button per unit from GetUnitsToPlace. All are shown inactive and unselected, with
        /// the indicator marking units that are not free.
        /// </summary>
        public void UpdateReveal()
        {
            var units = PlaceUnitActionView.GetUnitsToPlace();
            for (int i = 0; i < unitButtons.Length; ++i)
            {
                SHUnit unit = null;
                if (i < units.Count)
                    unit = (SHUnit)units[i];
                if (unit != null)
                {
                    unitButtons[i].Icon = "GenestealerIcon";
                    unitButtons[i].Visible = true;
                    if (!unit.IsFree())
                    {
                        unitIndicators[i].enabled = true;
                        unitButtons[i].Selected = false;
                        unitButtons[i].Inactive = true;
                    }
                    else
                    {
                        unitIndicators[i].enabled = false;
                        unitButtons[i].Selected = false;
                        unitButtons[i].Inactive = true;
                    }
                }
                else
                {
                    unitButtons[i].Visible = false;
                }
            }

            float width = 0f;
            foreach (Button button in unitButtons)
            {
                if (button.Visible)
                {
                    button.transform.localPosition = new Vector3(width, 0f, 0f);
                    width += 46f;
                }
            }
            width -= 10f;

            Vector3 pos = buttonContainer.localPosition;
            pos.x = -Mathf.Round(width / 2);
            buttonContainer.localPosition = pos;

            int totalTilesToReveal;
            List<SHTileModel> freeTilesToReveal;

            PlaceUnitActionView.GetFreeTilesToReveal(out totalTilesToReveal, out freeTilesToReveal);

            // Confirm is allowed only when nothing needs revealing or no free tile is left among
            // those to reveal.
            confirmBtn.Active = (totalTilesToReveal == 0) || (freeTilesToReveal.Count == 0);
        }
        /// <summary>
        /// Hides all unit buttons and clears autoConfirm, so the confirm button responds to clicks
        /// again.
        /// </summary>
        public void UpdateEnterLurkZone()
        {
            for (int i = 0; i < unitButtons.Length; ++i)
            {
                unitButtons[i].Visible = false;
            }

            autoConfirm = false;
            confirmBtn.Active = true;

        }

        /// <summary>
        /// Switches the listed squad, redraws, and pans to the squad without naming a unit.
        /// </summary>
        public void SquadChanged(int newSquadId)
        {
            SetSelectedSquad(newSquadId);
            UpdateView();
            PlaceUnitActionView.PanToSquad(selectedSquad, null);
        }

        /// <summary>
        /// The button name's second space-separated token is a 1-based index, e.g. "Unit 3" gives
        /// index 2. A free unit that already has a tile can be picked, but UpdateView then moves on
        /// to the next unplaced unit.
        /// </summary>
        private void OnUnitClicked(Button sender)
        {
            List<SHUnit> squDudes = selectedSquad.Units;
            int indexOfUnit = DataHelper.ParseInt(sender.name.Split(new char[] { ' ' })[1]) - 1;
            SHUnit unit = squDudes[indexOfUnit];

            if (!unit.IsFree())
            {
                return;
            }

            UpdateNextUnitTiles(unit);
            SelectUnitToPlace(unit);
            UpdateView();
        }

        /// <summary>
        /// Acts only for a Faction1 unit whose DeployZone differs from the current selection's: it
        /// selects that unit and pans to it. If either unit is null or the zones match, nothing
        /// happens.
        /// </summary>
        private void UpdateNextUnitTiles(SHUnit nextUnit)
        {
            SHUnit unit = GetSelectedUnit();

            if (nextUnit != null &&
                nextUnit.Faction == UnitFaction.Faction1 &&
                unit != null &&
                unit.DeployZone != nextUnit.DeployZone)
            {
                ActionManager.Instance.PerformAction(new SelectUnitAction(nextUnit, false));
                PlaceUnitActionView.PanToSquad(selectedSquad, nextUnit);
            }
        }

        private void ConfirmButtonClicked(LargeButton sender)
        {
            if (autoConfirm)
                return;
            ConfirmDeployment();
        }

        private void RevealButtonClicked(LargeButton sender)
        {
            ConfirmDeployment();
        }

        /// <summary>
        /// Yields once per frame until input is accepted.
        /// </summary>
        IEnumerator ConfirmDeploymentCoroutine()
        {
            while (StateManager.State != GameStates.UserInput)
                yield return 1;
            ConfirmDeployment();
        }
        /// <summary>
        /// The GUI is hidden before the placement action is performed.
        /// </summary>
        private void ConfirmDeployment()
        {
            IngameGUIManager.Instance.Hide(true);

            ActionManager.Instance.PerformAction(new PlaceUnitAction(true));
        }

        /// <summary>
        /// Requests a switch rather than switching directly. Ids are treated as positions
        /// 0..Count-1, so 0 wraps to the last squad.
        /// </summary>
        private void PreviousSquadClicked(object sender)
        {
            if (thisSquadOnly)
                return;

            if (SHModel.Instance.ActiveSquads.Count == 1)
            {
                return;
            }

            int id = selectedSquad.Id - 1;
            if (id < 0)
            {
                id = SHModel.Instance.ActiveSquads.Count - 1;
            }

            ActionManager.Instance.PerformAction(new SelectDeploySquadAction(id));
        }

        /// <summary>
        /// Wraps past the last id back to 0.
        /// </summary>
        private void NextSquadClicked(object sender)
        {
            if (thisSquadOnly)
                return;

            if (SHModel.Instance.ActiveSquads.Count == 1)
            {
                return;
            }

            int id = selectedSquad.Id + 1;
            if (id >= SHModel.Instance.ActiveSquads.Count)
            {
                id = 0;
            }

            ActionManager.Instance.PerformAction(new SelectDeploySquadAction(id));
        }

        #region IGamePadPanel Members

        /// <summary>
        /// The gamepad helper navigates the unit buttons plus the confirm button. The interface
        /// members below forward to it, and OnHandle never handles a message.
        /// </summary>
        void Awake()
        {
            gamePadPanel = new GamePadPanelButtonsHelper(unitButtons, confirmBtn.gameObject);
        }

        public bool LeftButton()
        {
            return gamePadPanel.LeftButton();
        }

        public bool RightButton()
        {
            return gamePadPanel.RightButton();
        }

        public bool UpButton()
        {
            return gamePadPanel.UpButton();
        }

        public bool DownButton()
        {
            return gamePadPanel.DownButton();
        }

        public bool ActivatePressedButton()
        {
            return gamePadPanel.ActivatePressedButton();
        }

        public bool OnHandle(GUIMessages message)
        {
            return false;
        }
        #endregion
    }
}
