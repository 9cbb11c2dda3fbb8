/*
 * Radial menu of weapon attacks against one enemy. OnAwake registers the buttons with the base
 * menu. ShowMenu picks weapons from the unit's main weapons, sets each included button's
 * availability, cost and tooltip, and opens the menu at the enemy's view. A click is dispatched by
 * the button's GameObject name to a handler that performs an ActivateItemAction on the enemy's
 * SafeTile with a weapon ShowMenu stored, so presses rely on those fields.
 */
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class GSRadialMenu : RadialMenuBase
    {
        [SerializeField] private ActionButton primaryWeaponButton;
        [SerializeField] private ActionButton primaryWeaponCombiBolterButton;
        [SerializeField] private ActionButton primaryWeaponExtendedModeButton;
        [SerializeField] private ActionButton secondaryWeaponButton;

        [System.NonSerialized] private SHUnit currentUnit;
        private SHUnit currentEnemyUnit;

        /// <summary>
        /// These weapons are stored by ShowMenu for the press handlers; in combi mode primaryWeapon
        /// is the unit's first secondary weapon and extendedWeapon is the main combi weapon.
        /// </summary>
        private SHWeapon primaryWeapon;
        private SHWeapon extendedWeapon;
        private SHWeapon meleeWeapon;
        /// <summary>
        /// True when the main weapon is a combi bolter, and it decides whether the extended press
        /// sets ExtendedMode.
        /// </summary>
        private bool combiWeaponMode;

        protected override void OnAwake()
        {
            AddObject(primaryWeaponButton);
            AddObject(primaryWeaponCombiBolterButton);
            AddObject(primaryWeaponExtendedModeButton);
            AddObject(secondaryWeaponButton);
        }

        public void ShowMenu(SHUnit unit, SHUnit enemyUnit)
        {
            this.currentUnit = unit;
            this.currentEnemyUnit = enemyUnit;

            var include = new List<ActionButton>();
            var weapons = unit.GetMainWeapons();
            // A second main weapon is offered as the melee button, and its cost and tooltip are
            // set even when the action is unavailable.
            if (weapons.Count > 1)
            {
                this.meleeWeapon = weapons[1];
                include.Add(secondaryWeaponButton);
                secondaryWeaponButton.Inactive = !ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(meleeWeapon);
                secondaryWeaponButton.APCost = meleeWeapon.ApCost;
                secondaryWeaponButton.ToolTipText = meleeWeapon.Name;
                secondaryWeaponButton.IncludeTargetDataInTooltip(meleeWeapon, currentEnemyUnit);
            }

            if (weapons.Count > 0)
            {
                this.primaryWeapon = weapons[0];

                // A melee main weapon adds neither a primary button nor an extended button.
                if (!this.primaryWeapon.IsMeleeWeapon)
                {
                    if (this.primaryWeapon.CombiBolter)
                    {
                        this.combiWeaponMode = true;
                        this.extendedWeapon = this.primaryWeapon;
                        this.primaryWeapon = unit.GetSecondaryWeapon(0);
                        include.Add(primaryWeaponExtendedModeButton);
                        // In combi mode availability is checked on weapons[0] with false, and in
                        // the other case with true; cost and tooltip are refreshed only when the
                        // button is active.
                        primaryWeaponExtendedModeButton.Inactive = !ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(weapons[0], false);
                        if (!primaryWeaponExtendedModeButton.Inactive)
                        {
                            primaryWeaponExtendedModeButton.APCost = this.extendedWeapon.ApCost;
                            primaryWeaponExtendedModeButton.ToolTipText = this.extendedWeapon.Name;
                            // The hit chance is worked out from extendedWeapon, the weapon this
                            // button fires in combi mode.
                            primaryWeaponExtendedModeButton.IncludeTargetDataInTooltip(this.extendedWeapon, currentEnemyUnit);
                        }
                    }
                    else
                    {						
                        this.combiWeaponMode = false;
                        include.Add(primaryWeaponExtendedModeButton);
                        primaryWeaponExtendedModeButton.Inactive = !ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(weapons[0], true);
                        if (!primaryWeaponExtendedModeButton.Inactive)
                        {
                            this.extendedWeapon = this.primaryWeapon;
                            // Without a combi bolter, the extended button fires the same weapon
                            // and uses its extended mode 0 cost and name.
                            primaryWeaponExtendedModeButton.APCost = this.primaryWeapon.GetExtendedModeApCost(0);
                            primaryWeaponExtendedModeButton.ToolTipText = this.primaryWeapon.GetExtendedModeName(0);
                            primaryWeaponExtendedModeButton.IncludeTargetDataInTooltip(this.primaryWeapon, currentEnemyUnit);
                        }
                    }

                    include.Add(primaryWeaponButton);
                    // Availability also requires the main weapon to allow a single shot; cost,
                    // name and hit chance come from primaryWeapon, which is the secondary weapon
                    // in combi mode.
                    primaryWeaponButton.Inactive = !(ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(weapons[0]) && weapons[0].CanSingleShot());
                    primaryWeaponButton.APCost = this.primaryWeapon.ApCost;
                    primaryWeaponButton.ToolTipText = this.primaryWeapon.Name;
                    primaryWeaponButton.IncludeTargetDataInTooltip(this.primaryWeapon, currentEnemyUnit);
                }
            }

            this.background.spriteName = "GSRadialBG3";
            // Passes the enemy's view transform and the chosen buttons to the base ShowMenu
            // overload.
            ShowMenu(this.currentEnemyUnit.View.transform, include);
        }

        private void OnRollOverActionButton(ActionButton sender)
        {
            // Previews the hovered button's cost through IngameGUIManager, and rolling out cancels
            // that preview.
            IngameGUIManager.Instance.IndicateCost(UnitPanel.GetButtonCost(sender));
            OnRollOverBG();
        }

        private void OnRollOutActionButton(ActionButton sender)
        {
            IngameGUIManager.Instance.CancelIndicateCost();
        }

        private void ActionButtonClicked(ActionButton button)
        {
            // Clicks outside the UserInput state are ignored and leave the menu open.
            if (StateManager.State != GameStates.UserInput)
                return;

            // Dispatch uses GameObject names; any other name performs no action but still hides
            // the menu.
            if (button.name == "PrimaryWeapon")
            {
                OnPrimaryWeaponPressed();
            }
            else if (button.name == "PrimaryWeaponExtendedMode")
            {
                OnPrimaryWeaponExtendedModePressed();
            }
            else if (button.name == "SecondaryWeapon")
            {
                OnSecondaryWeaponPressed();
            }

            HideMenu();
        }

        public void OnPrimaryWeaponPressed()
        {
            ActionManager.Instance.PerformAction(new ActivateItemAction(currentUnit, this.currentEnemyUnit.SafeTile, primaryWeapon));
        }

        public void OnPrimaryWeaponExtendedModePressed()
        {
            ActivateItemAction action = new ActivateItemAction(currentUnit, this.currentEnemyUnit.SafeTile, extendedWeapon);
            // Only the non-combi case selects extended mode 0; in combi mode the action fires
            // extendedWeapon with ExtendedMode left unset.
            if (!combiWeaponMode)
            {
                action.ExtendedMode = 0;
            }
            ActionManager.Instance.PerformAction(action);
        }

        public void OnSecondaryWeaponPressed()
        {
            ActionManager.Instance.PerformAction(new ActivateItemAction(currentUnit, this.currentEnemyUnit.SafeTile, meleeWeapon));
        }
    }
}
