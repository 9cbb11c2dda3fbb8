/*
 * Builds the action bar for whichever unit SHTurnController currently reports as current; the unit
 * is never cached. UpdateGUI hides the panel when there is no unit or it is dead. Otherwise it
 * decides the visibility and enabled state of each action button from the unit's lurk state, its
 * class and ActionManager availability, then lays out the visible buttons in the ListPriority
 * order sorted in OnAwake. Clicks are routed by the sender's object name to actions or action
 * views. Unit cycling sends input-manager messages and pans the overview camera.
 */
using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.CameraSystem;
using Game;
using Game.Model.Actions;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class GSCurrentUnitPanel : Panel
    {
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UISprite nameLabelBack;
        [SerializeField]
        private ActionButton primaryWeaponButton;
        [SerializeField]
        private ActionButton interactButton;
        [SerializeField]
        private ActionButton revealButton;
        [SerializeField]
        private ActionButton revealBroodlordButton;
        [SerializeField]
        private ActionButton exitLurkButton;
        [SerializeField]
        private UISprite[] actionPointsSprites;
        [SerializeField]
        private ActionButton useLadderButton;
        [SerializeField]
        private LargeButton endUnitTurnButton;
        [SerializeField]
        private BoxCollider modalPreventer;
        [SerializeField]
        private PrevNextButtons prevNextButtons;
        [SerializeField]
        private Transform buttonContainer;

        /// <summary>
        /// Every ActionButton child, inactive ones included, sorted by ascending ListPriority. This
        /// order is the left-to-right layout order in UpdateGUI.
        /// </summary>
        private ActionButton[] actionButtons;

        protected override void OnAwake()
        {
            actionButtons = GetComponentsInChildren<ActionButton>(true);
            List<ActionButton> actionButtonList = new List<ActionButton>(actionButtons);
            actionButtonList.Sort(delegate(ActionButton p1, ActionButton p2)
            {
                return p1.ListPriority.CompareTo(p2.ListPriority);
            });
            actionButtons = actionButtonList.ToArray();
        }

        protected override void OnStart()
        {
            uiPanel.enabled = true;
        }

        /// <summary>
        /// Takes cost and tooltip from the first main weapon, so the unit needs at least one. It
        /// also redraws AP and aims the POV camera at the unit.
        /// </summary>
        public void InitUnitPanel()
        {
            UnitName = currentUnit.LocalizedName;

            List<SHWeapon> mainWeapons = currentUnit.GetMainWeapons();
            var mainWeaponsDeck = mainWeapons[0];
            var button = primaryWeaponButton;
            button.ToolTipText = mainWeaponsDeck.Name;
            button.APCost = mainWeaponsDeck.ApCost;
            button.ToolTipText = mainWeaponsDeck.Name;
            RedrawActionPoints();

            POVCamera.Instance.TargetUnit = currentUnit;
        }

        /// <summary>
        /// Queried again on every access, so it follows unit switches between calls.
        /// </summary>
        private SHUnit currentUnit
        {
            get
            {
                return SHTurnController.Instance.GetCurrentUnit();
            }
        }

        /// <summary>
        /// Upper-cases the text and scales the back through localScale to the label width plus 70.
        /// </summary>
        private string UnitName
        {
            set
            {
                nameLabel.text = value.ToUpper();
                float width = nameLabel.width * nameLabel.transform.localScale.x;
                Vector3 vector = nameLabelBack.transform.localScale;
                vector.x = width + 70f;
                nameLabelBack.transform.localScale = vector;
            }
        }

        /// <summary>
        /// Sprite i is shown when i+1 &lt;= PersonalAP, e.g. PersonalAP 2 with four sprites shows
        /// sprites 0 and 1. Blinking is switched off on every sprite.
        /// </summary>
        private void RedrawActionPoints()
        {
            for (int i = 0; i < actionPointsSprites.Length; i++)
            {
                actionPointsSprites[i].GetComponent<BlinkSprite>().enabled = false;
                if (i + 1 <= currentUnit.PersonalAP)
                {
                    actionPointsSprites[i].enabled = true;
                }
                else
                {
                    actionPointsSprites[i].enabled = false;
                }
            }
        }

        /// <summary>
        /// A free unit that must lurk can never reveal. Otherwise the unit needs full AP, plus
        /// either being free or a safe tile that is not flamed. E.g. a non-free unit on a flamed
        /// safe tile fails even at full AP.
        /// </summary>
        private bool CanReveal()
        {
            if (currentUnit.IsFree() && currentUnit.MustLurk)
                return false;
            bool fullAP = currentUnit.AP == currentUnit.MaxAP;
            bool enemiesIn2Tile = currentUnit.IsFree() || !currentUnit.SafeTile.Flamed;
            return fullAP && enemiesIn2Tile;
        }

        public void UpdateGUI()
        {
            if (currentUnit == null)
            {
                IngameGUIManager.SetActive(gameObject, false);
                return;
            }

            if (currentUnit.IsDead())
            {
                IngameGUIManager.SetActive(gameObject, false);
                return;
            }

            // Selection and view state are reset before visibility is decided, so nothing stays
            // highlighted from an earlier action.
            revealButton.Selected = false;
            interactButton.Selected = false;
            exitLurkButton.Selected = false;
            primaryWeaponButton.Selected = false;
            revealBroodlordButton.Selected = false;
            useLadderButton.Selected = false;

            revealButton.ViewState = Button.ButtonState.Normal;
            interactButton.ViewState = Button.ButtonState.Normal;
            exitLurkButton.ViewState = Button.ButtonState.Normal;
            primaryWeaponButton.ViewState = Button.ButtonState.Normal;
            revealBroodlordButton.ViewState = Button.ButtonState.Normal;
            useLadderButton.ViewState = Button.ButtonState.Normal;

            // End turn is offered only while the unit is active for the turn and input is
            // accepted. Unit cycling shows only while the unit is not active for the turn.
            endUnitTurnButton.Active = currentUnit.ActiveForTurn && StateManager.State == GameStates.UserInput;

            IngameGUIManager.SetActive(prevNextButtons.gameObject, !currentUnit.ActiveForTurn);


            IngameGUIManager.SetActive(gameObject, true);

            if (currentUnit.LurkPlace == null)
            {
                revealButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_REVEALGENESTEALERS");
                revealBroodlordButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_REVEALASBROODLORD");

                interactButton.Visible = true;
                exitLurkButton.Visible = false;
                if (ActionManager.Instance.IsAvaliable(typeof(ActivateObjectActionView)))
                {
                    interactButton.Inactive = false;
                }
                else
                {
                    interactButton.Inactive = true;
                }
            }
            else
            {
                revealButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_REVEALGENESTEALERSSTAYLURK");
                revealBroodlordButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_REVEALASBROODLORDSTAYLURK");

                interactButton.Visible = false;
                primaryWeaponButton.Visible = false;
                exitLurkButton.Visible = true;
                exitLurkButton.ButtonActive = currentUnit.LurkPlace.IsAvailableToEnterFrom(currentUnit);
            }

            RedrawActionPoints();


            // The shown name is replaced by a class label. Reveal-as-broodlord appears only if a
            // broodlord exists, has not been revealed and the blip's capacity is 3; both reveals
            // use CanReveal.
            if (currentUnit.ClassID == UnitClassID.Blip)
            {
                UnitName = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_BLIP");
                primaryWeaponButton.Visible = false;
                revealButton.Visible = true;
                revealButton.ButtonActive = CanReveal();

                bool showRevealAsBroodlord = SHModel.Instance.GenestealerData.HasBroodlord &&
                                             !SHModel.Instance.GenestealerData.BroodlordRevealed &&
                                             currentUnit.BlipCapacity == 3;


                revealBroodlordButton.Visible = showRevealAsBroodlord;

                if (showRevealAsBroodlord)
                {
                    revealBroodlordButton.ButtonActive = CanReveal();
                }
            }
            else
            {
                if (GenestealerHelper.IsGenestealer(currentUnit.ClassID))
                {
                    UnitName = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_GENESTEALER");
                }
                else
                {
                    UnitName = Localizer.GetText("GAME_TEXT_UNITPANEL_GS_BROODLORD");
                }

                revealButton.Visible = false;
                revealBroodlordButton.Visible = false;


                // The weapon button is enabled from availability checked with the first main
                // weapon.
                if (currentUnit.LurkPlace == null)
                {
                    primaryWeaponButton.Visible = true;
                    List<SHWeapon> mainWeapons = currentUnit.GetMainWeapons();
                    if (ActionManager.Instance.IsAvaliable(typeof(ActivateItemActionView), new object[] { mainWeapons[0] }))
                    {
                        primaryWeaponButton.Inactive = false;
                    }
                    else
                    {
                        primaryWeaponButton.Inactive = true;
                    }
                }
            }

            if (ActionManager.Instance.IsAvaliable(typeof(UseLadderActionView)))
            {
                useLadderButton.Visible = true;
                useLadderButton.Inactive = false;
                useLadderButton.enabled = true;
            }
            else
            {
                useLadderButton.Visible = false;
            }

            // A pending async event or any state other than UserInput forces every visible button
            // inactive, overriding the rules above.
            bool asyncEventPending = UnitManager.GetInstance(currentUnit).AsyncEvent != null;
            bool notTakingInput = StateManager.State != GameStates.UserInput;
            // Same layout as the deploy bar: e.g. 4 visible gives width 174 and container x -87.
            float rowWidth = 0f;
            foreach (ActionButton actionButton in actionButtons)
            {
                if (actionButton.Visible)
                {
                    actionButton.transform.localPosition = new Vector3(rowWidth, 0f, 0f);

                    rowWidth += 46f;
                    if (asyncEventPending || notTakingInput)
                    {
                        actionButton.Inactive = true;
                    }
                }
            }
            rowWidth -= 10f;
            Vector3 localPosition = buttonContainer.localPosition;
            localPosition.x = -Mathf.Round(rowWidth / 2f);
            buttonContainer.localPosition = localPosition;
        }

        public void IndicateCost(int totalCost)
        {
        }
        /// <summary>
        /// Clicks are ignored outside UserInput. A pending async event deactivates the panel
        /// instead. Buttons are matched by object name, except the ladder button, which is matched
        /// by reference.
        /// </summary>
        private void ActionButtonClicked(MonoBehaviour sender)
        {
            if (StateManager.State != GameStates.UserInput)
            {
                return;
            }
            if (UnitManager.GetInstance(currentUnit).AsyncEvent != null)
            {
                Active = false;
                return;
            }
            Active = true;

            if (sender.name == "interact")
            {
                ActionManager.Instance.SafeSelectAction(typeof(ActivateObjectActionView));
            }
            else if (sender.name == "attack")
            {
                SHWeapon mainWeapon = currentUnit.GetMainWeapons()[0];
                // Availability is checked again before selecting, since state may have changed
                // since the last redraw.
                if (ActionManager.Instance.IsAvaliable(typeof(ActivateItemActionView), new object[] { mainWeapon }))
                {
                    ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), new object[] { mainWeapon });
                }
            }
            else if (sender.name == "exitLurk")
            {
                ActionManager.Instance.PerformAction(new PlaceUnitAction(currentUnit, currentUnit.LurkPlace.EntryPoint, false));
            }
            else if (sender.name == "reveal")
            {
                ActionManager.Instance.PerformAction(new BlipRevealAction(currentUnit, true));
            }
            else if (sender.name == "revealBroodlord")
            {
                // Same reveal action as above, with the Broodlord flag set.
                var action = new BlipRevealAction(currentUnit, true);
                action.Broodlord = true;
                ActionManager.Instance.PerformAction(action);
            }
            else if (sender == useLadderButton)
            {
                ActionManager.Instance.SafeSelectActionView<UseLadderActionView>();
            }
        }
        /// <summary>
        /// The button named "primaryWeapon" reports its cost from weapon 0; any other button uses
        /// its stored APCost. Rolling out passes 0.
        /// </summary>
        private void OnRollOverActionButton(ActionButton sender)
        {
            int totalCost = 0;
            if (sender.name == "primaryWeapon")
            {
                SHWeapon mainWeapon = currentUnit.GetWeapon(0);
                totalCost = mainWeapon.ApCost;
            }
            else
            {
                totalCost = sender.APCost;
            }
            IndicateCost(totalCost);
        }
        private void OnRollOutActionButton(ActionButton sender)
        {
            IndicateCost(0);
        }

        /// <summary>
        /// After sending the message, it pans to whatever unit SHTurnController reports as current
        /// at that moment, positioned relative to the camera's current target.
        /// </summary>
        private void PreviousUnitClicked(object sender)
        {
            MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.SwitchUnitBack);

            Vector3 positionFromUnit = GSUnitsPanel.GetPositionFromUnit(SHTurnController.Instance.GetCurrentUnit(), CameraManager.Instance.OverviewCamera.GetTargetPosition());
            CameraManager.Instance.OverviewCamera.PanTo(positionFromUnit, false);
        }

        private void NextUnitClicked(object sender)
        {
            MessageBroker.Instance.SendMessage(InputManagerQueues.Default, this, InputManagerMessages.SwitchUnit);

            Vector3 positionFromUnit = GSUnitsPanel.GetPositionFromUnit(SHTurnController.Instance.GetCurrentUnit(), CameraManager.Instance.OverviewCamera.GetTargetPosition());
            CameraManager.Instance.OverviewCamera.PanTo(positionFromUnit, false);
        }

        /// <summary>
        /// Only the "EndUnitTurn" parameter is handled; it ends the current unit's turn by id.
        /// </summary>
        private void OnButtonClicked(ForwardEvent.SenderParameters parameters)
        {
            if (parameters.Parameter == "EndUnitTurn")
            {
                ActionManager.Instance.PerformAction(new Game.Model.Actions.EndUnitTurnAction(currentUnit.Id));
            }
        }
    }
}
