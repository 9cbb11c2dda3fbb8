/*
 * Builds and drives a radial action menu shown around the active unit's view. The menu has a main
 * ring and an expanded ring. ShowMenu fills the main ring and the side buttons (revive or
 * interact, action zone, pass object) from the current action availability and the unit's AP.
 * Pressing attack, equipment, psi/apothecary or special rebuilds the expanded ring through
 * SetExpandedMenuState, which records in weaponButtonsData which weapon, extended mode or kit each
 * numbered slot holds. ExpandedActionButtonClicked reads that record back by the clicked button's
 * number to select the matching action, then collapses the ring. Tutorial rules run last and can
 * override which buttons are enabled.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


using GarroTix.Core;
using EvteLio;
using EvteLio.MissionControlSystem;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Holds the unit it was last shown for in currentUnit, and every later build or click reads
    /// that field, so ShowMenu must run before any expanded menu is opened.
    /// </summary>
    public class UnitRadialMenu : RadialMenuBase
    {
        /// <summary>
        /// Which set of buttons the expanded ring shows. None means the ring is collapsed.
        /// </summary>
        private enum ExpandedMenuState
        {
            None,
            Attack,
            Equipment,
            PsiAbilities,
            ApothecaryAbilities,
            Special
        }

        /// <summary>
        /// Records what one expanded-ring slot stands for, so a click can be turned back into an
        /// item and an optional extended mode.
        /// </summary>
        private class WeaponButtonData
        {
            private SHUnitItem item;
            public int extendedMode;

            public WeaponButtonData(SHUnitItem item)
            {
                this.item = item;

                // -1 marks a plain use of the item with no extended mode.
                // ExpandedActionButtonClicked checks for this value to choose between clearing and
                // setting the unit's selected mode.
                extendedMode = -1;
            }

            public WeaponButtonData(SHUnitItem item, int extendedMode)
            {
                this.item = item;

                this.extendedMode = extendedMode;
            }

            /// <summary>
            /// Weapon and Kit both read the same stored item through an `as` cast, so at most one
            /// of them is non-null for a given slot.
            /// </summary>
            public SHWeapon Weapon
            {
                get { return item as SHWeapon; }
            }

            public SHKit Kit
            {
                get { return item as SHKit; }
            }
        }

        [SerializeField]
        private ActionButton attackButton;

        [SerializeField]
        private ActionButton overwatchButton;

        [SerializeField]
        private ActionButton equipmentButton;

        [SerializeField]
        private ActionButton psiButton;

        [SerializeField]
        private ActionButton specialButton;

        /// <summary>
        /// Shared slots for every expanded view. Slot i pairs with weaponButtonsData[i], and each
        /// button's GameObject name is parsed as that index when it is clicked.
        /// </summary>
        [SerializeField]
        private List<ActionButton> expandedMenuButtons;

        [SerializeField]
        private GameObject leftButtonBackground;

        [SerializeField]
        private GameObject rightButtonBackground;

        [SerializeField]
        private GameObject expandedMenuBackground;

        [SerializeField]
        protected GameObject tooltipObject;

        [SerializeField]
        protected ApBarHandler apBarHandler;

        [SerializeField]
        private ActionButton reviveButton;

        [SerializeField]
        private ActionButton passObjectButton;

        [SerializeField]
        private ActionButton actionZoneButton;

        [SerializeField]
        private ActionButton interactButton;

        /// <summary>
        /// Set only by ShowMenu. When a unit is free, ShowMenu returns early and leaves this field
        /// on the previous unit.
        /// </summary>
        private SHUnit currentUnit;

        /// <summary>
        /// Starts at None. SetExpandedMenuState skips a rebuild only when it is asked for the same
        /// state and that state is not None.
        /// </summary>
        private ExpandedMenuState expandedMenuState = ExpandedMenuState.None;
        /// <summary>
        /// A value the camera zoom is not expected to have, so the first Update always computes a
        /// scale.
        /// </summary>
        private float lastZoom = -1f;

        /// <summary>
        /// Recorded once on awake and restored on every expanded-state change.
        /// </summary>
        private Vector3 tooltipObjectStartPosition;

        /// <summary>
        /// Five entries, cleared and refilled on every state change. Every expanded view must fit
        /// its buttons into these indices.
        /// </summary>
        private WeaponButtonData[] weaponButtonsData;

        /// <summary>
        /// Set only by UpdateTutorial. While true, the attack ring enables only the aimed extended
        /// mode.
        /// </summary>
        private bool onlyAllowAimedShot;

        public ApBarHandler ApHandler
        {
            get { return apBarHandler; }
        }

        /// <summary>
        /// Records the tooltip's layout position before anything moves it, then registers the
        /// main-ring buttons with the base menu.
        /// </summary>
        protected override void OnAwake()
        {
            tooltipObjectStartPosition = tooltipObject.transform.localPosition;

            // Only these five main buttons are passed to AddObject. The side buttons are switched
            // on and off directly through IngameGUIManager.SetActive.
            AddObject(attackButton);
            AddObject(overwatchButton);
            AddObject(equipmentButton);
            AddObject(psiButton);
            AddObject(specialButton);

            // Matches the five extended-mode indices scanned in the attack view and the five
            // entries cleared in SetExpandedMenuState.
            weaponButtonsData = new WeaponButtonData[5];
        }

        private bool ActionAvailable(SHUnitItem weapon)
        {
			return ActionAvailable(weapon, -1);
        }

		/// <summary>
		/// Asks the action manager whether activating this item is possible, optionally with an
		/// extended mode. The value -1 means no mode. A null item counts as unavailable.
		/// </summary>
		private bool ActionAvailable(SHUnitItem weapon, int extendedMode)
		{
            if (weapon == null)
                return false;

			return ActionManager.Instance.IsActionAvailable<ActivateItemActionView>(weapon, extendedMode);
		}

		private bool AttackActionsAvailable(SHUnit unit)
        {
            // Checks both slot 0 weapons and weapon slot 1. Slot 2 is left to the special button.
            // Returns true as soon as one weapon can act.
            SHWeapon[] weapons = new SHWeapon[] { unit.GetWeapon(0), unit.GetWeapon(1), unit.GetSecondaryWeapon(0) };

            foreach (SHWeapon weapon in weapons)
            {
                if (weapon != null)
                {
                    if (ActionAvailable(weapon))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the generated unit's selected equipment names and resolves each one through
        /// currentUnit, which ShowMenu sets before calling this. Names without a kit are skipped.
        /// Each kit is tested with extended mode 0.
        /// </summary>
        private bool EquipmentAvailable(SHUnit unit)
        {
            foreach (string kitName in unit.GeneratedUnit.SelectedEquipment)
            {
                var kit = currentUnit.GetKit(kitName);
                if (kit == null)
                    continue;

                if (ActionAvailable(kit, 0))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Probes as many ability slots as there are expanded buttons, so abilities beyond that
        /// count are never considered. The enabled state of the main psi button depends on this.
        /// </summary>
        private bool PsiAndApothecaryActionsAvailable(SHUnit unit)
        {
            for (int i = 0; i < expandedMenuButtons.Count; i++)
            {
                SkillData ability = currentUnit.GeneratedUnit.GetSelectedPsiOrAptAbility(i);

                if (ability == null)
                    continue;
                    
                if (LibrarianActions.Instance.IsAvailable(ability))
                    return true;
            }

            return false;
        }

        public void ShowMenu(SHUnit unit)
        {
            // A free unit gets no menu at all. The menu is hidden and nothing else is rebuilt.
            if (unit.IsFree())
            {
                IngameGUIManager.SetActive(gameObject, false);
                return;
            }
            else
            {
                IngameGUIManager.SetActive(gameObject, true);
            }

            currentUnit = unit;
            UnitClassID unitClass = unit.GetPlayerUnit().ClassID;

            // Collapses the expanded ring first. SetExpandedMenuState hides all four side buttons,
            // so they must be re-enabled after this call, as the code below does.
            SetExpandedMenuState(ExpandedMenuState.None);

            List<ActionButton> activeObjects = new List<ActionButton>();

            apBarHandler.SetValue(unit.AP, unit.MaxAP);

            // Clears the state of every registered button before it is configured again, so values
            // from the previous unit do not carry over.
            ResetButtons(allObjects);
            // Attack
            activeObjects.Add(attackButton);
            attackButton.APCost = 0;
            attackButton.ToolTipText = Localizer.GetText("GAME_TOOLTIP_ATTACK");
            attackButton.allowInactiveTooltip = true;
            // Flag the attack button inactive when none of the weapons checked by
            // AttackActionsAvailable can act. The reasons below are checked in order, flames or
            // acid first, then zero AP, and finally a generic no-target message.
            attackButton.Inactive = !AttackActionsAvailable(unit);
            attackButton.ExpandedToolTipText = String.Empty;

            //if attack is disabled
            if (attackButton.Inactive)
            {
                // A burning tile is reported ahead of any AP shortage. The two normal flame types
                // give the flames text, and any other type gives the acid text.
                if (unit.SafeTile.Flamed)
                {
                    if (unit.SafeTile.FlameType == FlameType.Normal || unit.SafeTile.FlameType == FlameType.NormalSalamaders)
                        attackButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_CANNOT_ATTACK_ON_FLAMES");
                    else
                        attackButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_CANNOT_ATTACK_ON_ACID");
                }
                else if (unit.AP == 0) 
                    attackButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_AP");
                else
                    attackButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_TARGET");
            }

            // Overwatch
            activeObjects.Add(overwatchButton);
            // While the unit is already in overwatch, the button shows the negated cost. For
            // example, a cost of 2 is shown as -2, and the toggle is drawn selected.
            overwatchButton.APCost = unit.OverwatchMode ? -GameConstants.OverwatchAPCost : GameConstants.OverwatchAPCost;
            overwatchButton.ToolTipText = Localizer.GetText("GAME_TOOLTIP_OVERWATCH");
            overwatchButton.Inactive = !ActionManager.Instance.IsAvaliable(typeof(OverwatchActionView));
            overwatchButton.IsToggleButton = true;
            overwatchButton.Selected = unit.OverwatchMode;
            overwatchButton.allowInactiveTooltip = true;
            overwatchButton.ExpandedToolTipText = String.Empty;
            if (overwatchButton.Inactive)
            {
                // Out-of-ammo is reported only when an overwatch weapon exists and is not loaded.
                // Otherwise the weapon type is blamed. CheckOutOfAp can then replace either text
                // with the AP message.
                SHWeapon weapon = unit.GetOverwatchWeapon();

                if (weapon != null && !weapon.IsLoaded())
                    overwatchButton.ExpandedToolTipText = Localizer.GetText("GAME_HUD_ATTACKINFO_TARGET_OUTOFAMMO");
                else
                    overwatchButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_UNSUPPORTED_WEAPON");

                // psiButton, like the overwatch button, reaches CheckOutOfAp only after its own
                // cost has been set. For psiButton that cost is 0, so the AP text appears only if
                // the unit's AP is below zero.
                CheckOutOfAp(overwatchButton, unit);
            }

            // Psi Skills
            if (unitClass == UnitClassID.Librarian)
            {
                // Librarian, Apothecary and the heavy special slot share one else-if chain, so a
                // unit gets at most one of these buttons. Librarian and Apothecary both reuse
                // psiButton with different text and icon.
                activeObjects.Add(psiButton);
                psiButton.APCost = 0;
                psiButton.ToolTipText = Localizer.GetText("GAME_TOOLTIP_PSISKILLS");
                psiButton.Inactive = !PsiAndApothecaryActionsAvailable(unit);
                psiButton.allowInactiveTooltip = true;
                psiButton.ExpandedToolTipText = String.Empty;
                psiButton.Icon = "TRadial_Psyker";
                if (psiButton.Inactive)
                {
                    if (unit.PsiPowerUsed)
                        psiButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_PSIACTION");
                    else
                        psiButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_PSI");

                    CheckOutOfAp(psiButton, unit);
                }
            }
            else if (unitClass == UnitClassID.Apothecary)
            {
                // The apothecary branch reuses psiButton, so OnPsiSkillsPressed later decides from
                // the unit class which expanded state to open.
                activeObjects.Add(psiButton);
                psiButton.APCost = 0;
                psiButton.ToolTipText = Localizer.GetText("GAME_TOOLTIP_APOTHECARYSKILLS");
                psiButton.Inactive = !PsiAndApothecaryActionsAvailable(unit);
                psiButton.allowInactiveTooltip = true;
                psiButton.ExpandedToolTipText = String.Empty;
                psiButton.Icon = "TRadial_Apothecary";
                if (psiButton.Inactive)
                    CheckOutOfAp(psiButton, unit);
            }
            // Special
            else if (unitClass == UnitClassID.HeavyMarine && unit.GetWeapon(2) != null)
            {
                // Shown only when weapon slot 2 exists. The Special expanded view depends on this,
                // because it adds that weapon without a null check.
                activeObjects.Add(specialButton);
                specialButton.APCost = 0;
                specialButton.ToolTipText = Localizer.GetText("GAME_TOOLTIP_CYCLONE");
                bool hasThreats1 = ActionAvailable(unit.GetWeapon(2));
                bool hasThreats2 = ActionAvailable(unit.GetSecondaryWeapon(2));
                // The special button is active if either the primary or the secondary slot 2
                // weapon can act.
                specialButton.Inactive = !(hasThreats1 || hasThreats2);
                specialButton.ExpandedToolTipText = String.Empty;
                specialButton.allowInactiveTooltip = true;
                if (specialButton.Inactive)
                {
                    bool noAmmo1 = false;
                    bool noAmmo2 = false;

                    SHWeapon weapon1 = unit.GetWeapon(2);
                    SHWeapon weapon2 = unit.GetSecondaryWeapon(2);

                    // The out-of-ammo text needs both weapons empty, and a missing weapon never
                    // counts as empty. With zero AP, the AP text is assigned last and wins.
                    if (weapon1 != null && weapon1.LoadedAmmo == 0)
                        noAmmo1 = true;

                    if (weapon2 != null && weapon2.LoadedAmmo == 0)
                        noAmmo2 = true;

                    if (noAmmo1 && noAmmo2)
                        specialButton.ExpandedToolTipText = Localizer.GetText("GAME_HUD_ATTACKINFO_TARGET_OUTOFAMMO");
                    else
                        specialButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_TARGET");

                    if (unit.AP == 0) 
                        specialButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_AP");
                }
            }
            // Equipment
            if (unit.GeneratedUnit.CanUseEquipment())
            {
                // Equipment is independent of the class chain above, so any class whose generated
                // unit allows equipment gets this button.
                activeObjects.Add(equipmentButton);
                equipmentButton.APCost = 0;
                equipmentButton.ToolTipText = Localizer.GetText("GAME_TOOLTIP_EQUIPMENT");

                equipmentButton.Inactive = !EquipmentAvailable(unit);
                equipmentButton.ExpandedToolTipText = String.Empty;

                if (equipmentButton.Inactive)
                {
                    equipmentButton.allowInactiveTooltip = true;
                    equipmentButton.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_EQUIPMENT");
                }
            }

            // Revive
            bool activateObject = false;
            bool interactShown = false;
            // Revive and pass-object each compare their button cost against this AP snapshot.
            int apLeft = unit.AP;

            // Revive and interact are exclusive. When revive is possible, interact is hidden.
            // Otherwise ProcessInteractButton decides whether interact shows.
            if (ActionManager.Instance.IsActionAvailable<UnitReviveActionView>())
            {
                // Revive stays clickable only if the button cost from UnitPanel fits in the AP
                // snapshot taken above.
                IngameGUIManager.SetActive(interactButton.gameObject, false);
                IngameGUIManager.SetActive(reviveButton.gameObject, true);
                reviveButton.Selected = false;
                reviveButton.Inactive = UnitPanel.GetButtonCost(reviveButton) > apLeft;
                reviveButton.ToolTipText = Localizer.GetText("GAME_HINT_UNITPANEL_REVIVE");
            }
            else
            {
                IngameGUIManager.SetActive(reviveButton.gameObject, false);
                ProcessInteractButton();
            }

            // activateObject tracks whether any right-side button (revive, action zone, pass
            // object) is visible. interactShown tracks the single left-side button.
            if (reviveButton.gameObject.activeSelf)
                activateObject = true;

            if (interactButton.gameObject.activeSelf)
                interactShown = true;

            // Check if zone exists
            var zoneExists = false;
            // The tile is queried for an action zone only if the model holds at least one
            // ActionZoneEntity.
            foreach (var zone in SHModel.Instance.Zones)
            {
                if (zone is ActionZoneEntity)
                {
                    zoneExists = true;
                    break;
                }
            }

            // If action zone exists and unit is standing on one
            ActionZoneEntity actionZone = unit.SafeTile.GetZone<ActionZoneEntity>();
            // The zone supplies its own description and AP cost. The button is enabled only while
            // the custom action is available.
            if (zoneExists && actionZone != null)
            {
                IngameGUIManager.SetActive(actionZoneButton.gameObject, true);
                actionZoneButton.ToolTipText = actionZone.LocalizedActionDesctiption;
                actionZoneButton.APCost = actionZone.APRequired;

                if (ActionManager.Instance.IsAvaliable(typeof(CustomActionView)))
                    actionZoneButton.Inactive = false;
                else
                    actionZoneButton.Inactive = true;
            }
            else
            {
                IngameGUIManager.SetActive(actionZoneButton.gameObject, false);
            }

            if (actionZoneButton.gameObject.activeSelf)
                activateObject = true;

            if (unit.HasObject())
            {
                // The pass-object button appears only when the unit carries an object and the pass
                // action is available. It is disabled when its cost exceeds the AP snapshot.
                if (ActionManager.Instance.IsActionAvailable<PassObjectActionView>())
                {
                    passObjectButton.Visible = true;
                    passObjectButton.Inactive = UnitPanel.GetButtonCost(passObjectButton) > apLeft;
                }
                else
                {
                    passObjectButton.Visible = false;
                }

                passObjectButton.Selected = false;
                passObjectButton.ToolTipText = Localizer.GetText("GAME_HINT_UNITPANEL_OBJECT");
            }
            else
            {
                passObjectButton.Visible = false;
            }

            if (passObjectButton.Visible)
                activateObject = true;


            // Side backgrounds follow the visibility just computed, the right one for revive, zone
            // or pass, and the left one for interact.
            IngameGUIManager.SetActive(rightButtonBackground, activateObject);
            IngameGUIManager.SetActive(leftButtonBackground, interactShown);

            // Opens the base radial menu around the unit's view with the main-ring buttons
            // collected above.
            ShowMenu(unit.View.transform, activeObjects);
            
			// Runs last, so tutorial rules override the enabled flags set earlier in this method.
			UpdateTutorial(TutorialManager.Instance.TutorialState);
        }

        
        /// <summary>
        /// Replaces the reason text with the AP message only when the button's cost exceeds the
        /// unit's current AP. Otherwise the text set before the call is kept.
        /// </summary>
        private void CheckOutOfAp(ActionButton button, SHUnit unit)
        {
            if (button.APCost > unit.AP) 
                button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_AP");
        }

        /// <summary>
        /// Configures the single left-side button. Interacting with an object takes priority over
        /// activating a level object such as a door. If neither is available, the button is hidden.
        /// </summary>
        private void ProcessInteractButton()
        {
            bool show = true;
            interactButton.Selected = false;
            // Defaults used by the door branch, which only changes them when the door is already
            // open.
            interactButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_OPENDOOR");
            interactButton.Icon = "OpenDoorButton";

            // The view found here is dereferenced without a null check, so the availability test
            // and FindActionView are expected to agree.
            if (ActionManager.Instance.IsAvaliable(typeof(InteractActionView)))
            {
                InteractActionView view = ActionManager.Instance.FindActionView(typeof(InteractActionView)) as InteractActionView;
                interactButton.ButtonActive = true;
                interactButton.APCost = view.InteractiveObject.InteractiveLogic.GetCost();

                string icon = view.InteractiveObject.InteractiveLogic.GetIcon();
                // Empty icon or tooltip values from the object's logic fall back to a generic use
                // icon and an activate-object text.
                if (String.IsNullOrEmpty(icon))
                {
                    interactButton.Icon = "UseButton";
                }
                else
                {
                    interactButton.Icon = icon;
                }

                string toolTip = view.InteractiveObject.InteractiveLogic.GetLocalizedToolTip();
                if (String.IsNullOrEmpty(toolTip))
                {
                    interactButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_ACTIVATE_OBJECT");
                }
                else
                {
                    interactButton.ToolTipText = toolTip;
                }
            }
            else if (ActionManager.Instance.IsAvaliable(typeof(ActivateObjectActionView)))
            {
                // The cost is a fixed constant here, unlike the interact branch, which asks the
                // object's logic for its cost.
                ActivateObjectActionView view = ActionManager.Instance.FindActionView(typeof(ActivateObjectActionView)) as ActivateObjectActionView;
                SHDoor door = view.GetDoor();
                // An open door switches the button to closing text and icon. A closed door, or no
                // door, keeps the open-door defaults.
                if (door != null && door.Opened)
                {
                    interactButton.ToolTipText = Localizer.GetText("GAME_TEXT_UNITPANEL_CLOSEDOOR");
                    interactButton.Icon = "CloseDoorButton";
                }

                interactButton.ButtonActive = true;
                interactButton.APCost = GameConstants.LevelObjectActionAPCost;
            }
            else
            {
                // With no available action, the button is both deactivated and hidden.
                interactButton.ButtonActive = false;
                show = false;
            }

            IngameGUIManager.SetActive(interactButton.gameObject, show);
        }

        /// <summary>
        /// Rebuilds the expanded ring for the requested state, or only collapses it when the state
        /// is None.
        /// </summary>
        private void SetExpandedMenuState(ExpandedMenuState state)
        {
            // Asking again for the open non-None state does nothing. Asking for None always runs,
            // so the side buttons are hidden again.
            if (expandedMenuState!=ExpandedMenuState.None && expandedMenuState == state)
            {
                return;
            }

            // Each state change hides the current ring and all four side buttons. Only ShowMenu
            // brings the side buttons back.
            HideObjectsAnimation();

            IngameGUIManager.SetActive(interactButton.gameObject, false);
            IngameGUIManager.SetActive(passObjectButton.gameObject, false);
            IngameGUIManager.SetActive(reviveButton.gameObject, false);
            IngameGUIManager.SetActive(actionZoneButton.gameObject, false);

            // The tooltip may have been moved while the ring was open, so its recorded start
            // position is restored here.
            tooltipObject.transform.localPosition = tooltipObjectStartPosition;

            expandedMenuState = state;
            ResetButtons(expandedMenuButtons);
            
            // All five slot records are cleared, so a stale weapon or kit can never answer a click
            // in the new view.
            for (int i = 0; i < 5; i++)
                weaponButtonsData[i] = null;

            List<ActionButton> activeObjects = new List<ActionButton>();

            if (expandedMenuState == ExpandedMenuState.Equipment)
            {
                int i = 0;
                // Slot index i advances only for names that have weapon kit data, so button
                // positions and slot records stay packed together.
                foreach (string kitName in currentUnit.GeneratedUnit.SelectedEquipmentNotEmpty)
                {
                    WeaponKit weaponKit = WeaponKitsLoader.Instance.GetWeaponKit(kitName);
                    if (weaponKit == null)
                        continue;

                    // The kit may be null while its data exists. The per-button AP then stays 0.
                    SHKit kit = currentUnit.GetKit(kitName);
                    int ap = 0;
                    if (kit != null)
                        ap = kit.ApCost;

                    ActionButton button = expandedMenuButtons[i];
                    button.SetIconAtlas(menuAtlas);
                    SetButtonStats(button, ap, weaponKit);
                    button.allowInactiveTooltip = true;
                    // The first else pairs with CanActivate and gives the not-active text. The
                    // second else pairs with the kit null check and gives the already-deployed
                    // text.
                    if (kit != null)
                        if (kit.CanActivate())
                        {
                            button.Inactive = !ActionAvailable(kit);
                            if (button.Inactive)
                            {
                                button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NOT_AVAILABLE");
                            }
                        }
                        else
                        {
							button.Inactive = true;
							button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NOT_ACTIVE");
                        }
						else
						{
							button.Inactive = true;
							button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_ALREADY_DEPLOYED");
						}
                            
                    CheckOutOfAp(button, currentUnit);

                    activeObjects.Add(button);
                    // A missing kit still gets a slot record, whose Kit is null.
                    weaponButtonsData[i] = new WeaponButtonData(kit);

                    i++;
                }
            }
            else if (expandedMenuState == ExpandedMenuState.Attack)
            {
                // Order is primary (left out if it is a melee weapon), then secondary slot 0, then
                // weapon slot 1. Null entries are skipped below.
                List<SHWeapon> weapons = new List<SHWeapon>();
                if (!(currentUnit.GetWeapon(0).IsMeleeWeapon))
                {
                    weapons.Add(currentUnit.GetWeapon(0));
                }
                weapons.Add(currentUnit.GetSecondaryWeapon(0));
                weapons.Add(currentUnit.GetWeapon(1));

                // Each weapon takes one slot, then each extended mode it has takes the next one.
                // For example, a primary with only mode 0 and a slot 1 weapon with none fill slots
                // 0, 1 and 2.
                int i = 0;
                foreach (SHWeapon w in weapons)
                {   
                    if (w == null) continue;
                    ActionButton button = expandedMenuButtons[i];
                    SetButtonStats(button, w.ApCost, w.GetWeaponKit());
                    activeObjects.Add(button);
                    weaponButtonsData[i] = new WeaponButtonData(w);

                    i++;

                    button.allowInactiveTooltip = true;

                    // In the aimed-shot tutorial step, the plain attack is always disabled and no
                    // reason text is set.
                    button.Inactive = !ActionAvailable(w);
                    if (onlyAllowAimedShot)
                    {
                        button.Inactive = true;
                    }
                    else if (button.Inactive)
                    {
                        if (w.LoadedAmmo == 0 && !w.IsMeleeWeapon)
                            button.ExpandedToolTipText = Localizer.GetText("GAME_HUD_ATTACKINFO_TARGET_OUTOFAMMO");
                        else
                            button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_TARGET");
                        CheckOutOfAp(button, currentUnit);
                       
                    }
                    CheckOutOfAp(button, currentUnit);

                    // A disabled base attack also disables every extended mode of that weapon,
                    // except where the aimed-shot rule below overrides it.
                    bool disable_extended_modes = button.Inactive;

                    // Modes 0 to 4 are probed, and only modes the weapon reports take a button,
                    // indexed from the running slot count i.
                    for (int extendedMode = 0; extendedMode < 5; extendedMode++)
                    {
                        if (w.HasExtendedMode(extendedMode))
                        {
                            button = expandedMenuButtons[i];

                            WeaponKit.ExtendedModeClass mode = w.GetExtendedMode(extendedMode);
                            int ap = w.GetExtendedModeApCost(extendedMode);

                            SetButtonStats(button, ap, mode);
                            button.Inactive = !ActionAvailable(w, extendedMode);
                            activeObjects.Add(button);

                            // The slot record keeps the mode number, so a click selects this mode
                            // rather than the plain attack.
                            weaponButtonsData[i] = new WeaponButtonData(w, extendedMode);
                            i++;

							if (disable_extended_modes)
								button.Inactive = true;

							button.allowInactiveTooltip = true;

                            if (onlyAllowAimedShot)
                            {
                                // This overrides the disable inherited from the base button. In
                                // the aimed-shot step, the base attack is forced off, yet the
                                // aimed mode stays enabled when its name key matches.
                                button.Inactive = mode.NameKey != "GAME_TEXT_WEAPONKIT_BOLTER_AIM";
                            }
                            else if (button.Inactive)
                            {
                                if (w.LoadedAmmo == 0)
                                    button.ExpandedToolTipText = Localizer.GetText("GAME_HUD_ATTACKINFO_TARGET_OUTOFAMMO");
                                else
                                    button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_TARGET");
                                CheckOutOfAp(button, currentUnit);
                            }
                        }
                    }
                }
            }
            else if (expandedMenuState == ExpandedMenuState.PsiAbilities || expandedMenuState == ExpandedMenuState.ApothecaryAbilities)
            {
                // Both ability states share one builder. The builder adds no slot records, because
                // clicks on it resolve the ability directly by index.
                SetExpandedPsiOrApothecaryAbilities(activeObjects, expandedMenuState);
            }
            else if (expandedMenuState == ExpandedMenuState.Special)
            {
                // Primary slot 2 is added unconditionally. ShowMenu shows the special button only
                // when that weapon exists.
                SHWeapon primaryWeapon = currentUnit.GetWeapon(2);
                List<SHWeapon> weapons = new List<SHWeapon>();
                weapons.Add(primaryWeapon);

                SHWeapon secondaryWeapon = currentUnit.GetSecondaryWeapon(2);
                if (secondaryWeapon != null)
                    weapons.Add(secondaryWeapon);

                for (int i = 0; i < weapons.Count; i++)
                {
                    SHWeapon w = weapons[i];
                    ActionButton button = expandedMenuButtons[i];
                    SetButtonStats(button, w.ApCost, w.GetWeaponKit());
                    button.Inactive = !ActionAvailable(w);

                    button.allowInactiveTooltip = true;
                    // Only the out-of-ammo reason is set here. In every other case the item's own
                    // tooltip from SetButtonStats stays.
                    if (w.LoadedAmmo == 0)
                        button.ExpandedToolTipText = Localizer.GetText("GAME_HUD_ATTACKINFO_TARGET_OUTOFAMMO");

                    activeObjects.Add(button);

                    weaponButtonsData[i] = new WeaponButtonData(w);
                }
            }

            // Backgrounds follow how many expanded buttons are shown: four shows only the right
            // one, five shows both, and any other count shows neither.
            if (activeObjects.Count == 4)
            {
                IngameGUIManager.SetActive(rightButtonBackground, true);
                IngameGUIManager.SetActive(leftButtonBackground, false);
            }
            else if (activeObjects.Count == 5)
            {
                IngameGUIManager.SetActive(leftButtonBackground, true);
                IngameGUIManager.SetActive(rightButtonBackground, true);
            }
            else
            {
                IngameGUIManager.SetActive(leftButtonBackground, false);
                IngameGUIManager.SetActive(rightButtonBackground, false);
            }

            ShowObjectsAnimation(activeObjects);
        }

        /// <summary>
        /// Fills one button for each non-null ability slot, up to the expanded button count. The AP
        /// cost is set to zero and the ability's PSI cost is shown.
        /// </summary>
        private void SetExpandedPsiOrApothecaryAbilities(List<ActionButton> activeObjects, ExpandedMenuState state)
        {
            for (int i = 0; i < expandedMenuButtons.Count; i++)
            {
                ActionButton button = expandedMenuButtons[i];

                SkillData ability = currentUnit.GeneratedUnit.GetSelectedPsiOrAptAbility(i);
                if (ability != null)
                {
                    SetButtonStats(button, 0, ability);
                    button.PsiCost = ability.PSICost;

                    button.Inactive = !LibrarianActions.Instance.IsAvailable(ability);
                    activeObjects.Add(button);

                    button.allowInactiveTooltip = true;
                    if (button.Inactive)
                    {
                        // Reasons are checked in order: AP, then points (psi points for a
                        // Librarian, drug points otherwise), then a general not-available text.
                        if (button.APCost > currentUnit.AP)
                            button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NO_AP");
                        else if (button.PsiCost > currentUnit.PsiPoints)
                            button.ExpandedToolTipText = Localizer.GetText(
                                currentUnit.ClassID == UnitClassID.Librarian ? 
                                "GAME_TOOLTIP_NO_PSI" : "GAME_TOOLTIP_NO_DRUG_POINTS");
                        else
                            button.ExpandedToolTipText = Localizer.GetText("GAME_TOOLTIP_NOT_AVAILABLE");
                    }
                }
            }
        }

		public void UpdateTutorial(string tutorialState)
		{
			// Tutorial overrides apply only with the tutorial on and this level loaded. Outside
			// that level, onlyAllowAimedShot keeps its last value.
			if (WorldModel.Instance.TutorialOn && SHModel.Instance.LevelName == "Tutorial/Intro 1")
			{
				onlyAllowAimedShot = false;

				// The switch reads the model's tutorial state cast to int. Values outside 2 to 6
				// leave the flags as ShowMenu set them. Step 3 is the only one that allows aimed
				// shots only and enables attack.
				switch((int)SHModel.Instance.tutorialState)
				{
					case 2:
						equipmentButton.Inactive = true;
						attackButton.Inactive = true;
						specialButton.Inactive = true;
						overwatchButton.Inactive = true;
						break;
					case 3:
						onlyAllowAimedShot = true;
						equipmentButton.Inactive = true;
						attackButton.Inactive = false;
						specialButton.Inactive = true;
						overwatchButton.Inactive = true;
						break;
					case 4:
						equipmentButton.Inactive = true;
						attackButton.Inactive = true;
						specialButton.Inactive = true;
						overwatchButton.Inactive = false;
						break;
					case 5:
						equipmentButton.Inactive = true;
						attackButton.Inactive = true;
						specialButton.Inactive = true;
						overwatchButton.Inactive = false;
						break;
					case 6:
						equipmentButton.Inactive = true;
						attackButton.Inactive = true;
						specialButton.Inactive = true;
						overwatchButton.Inactive = false;
						break;
				}

                // When the model marks overwatch as not undoable, a unit already in overwatch gets
                // the toggle deselected and disabled.
                SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
                if (unit != null && unit.OverwatchMode && SHModel.Instance.OverwatchUndisablable)
                {
                    overwatchButton.Selected = false;
                    overwatchButton.Inactive = true;
                }
			}
		}

        private void Update()
        {
            float zoom = CameraManager.Instance.OverviewCamera.CurrentZoomDist;
            if (zoom != lastZoom)
            {
                // The scale grows linearly with zoom distance plus a 0.4 offset. For example, with
                // minZoom 30, maxZoom 10 and zoom 20, the scale is 20/20+0.4=1.4.
                float scale = (zoom / (CameraManager.Instance.OverviewCamera.minZoom - CameraManager.Instance.OverviewCamera.maxZoom) + .4f);

                this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
                lastZoom = zoom;
            }
        }

        private void ActionButtonClicked(ActionButton button)
        {
            // Clicks are ignored unless the game is waiting for user input.
            if (StateManager.State != GameStates.UserInput)
                return;
            
            // Dispatches on the GameObject name, so renaming a button in the scene breaks its
            // click.
            switch (button.name)
            {
                case "Attack":
                    OnAttackPressed();
                    break;
                case "Overwatch":
                    OnOverwatchPressed();
                    // Overwatch acts at once and closes the menu. The other main buttons only open
                    // an expanded ring.
                    HideMenu();
                    break;
                case "Equipment":
                    OnEquipmentPressed();
                    break;
                case "PSI":
                    OnPsiSkillsPressed();
                    break;
                case "Special":
                    OnSpecialPressed();
                    break;
            }

        }

        private void ExpandedActionButtonClicked(ActionButton button)
        {
            if (StateManager.State != GameStates.UserInput)
                return;

            // Expanded buttons must be named by their slot number. A non-numeric name makes
            // int.Parse throw.
            int index = int.Parse(button.name);

            if (expandedMenuState == ExpandedMenuState.PsiAbilities ||
                expandedMenuState == ExpandedMenuState.ApothecaryAbilities)
            {
                // Ability clicks resolve straight from the unit's ability slot by index, without
                // any slot record.
                LibrarianActions.Instance.PerformAction(currentUnit.GeneratedUnit.GetSelectedPsiOrAptAbility(index));
            }
            else if (expandedMenuState == ExpandedMenuState.Attack)
            {
                WeaponButtonData data = weaponButtonsData[index];
				// A record with mode -1 selects the plain attack and clears any mode on the unit.
				// Any other mode is both selected as the action and stored on the unit.
				if (data.extendedMode == -1)
				{
					ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), data.Weapon);
                    currentUnit.SelectedWeapon = data.Weapon;
                    currentUnit.ClearSelectedExtendedMode();
				}
				else
				{
					ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), data.Weapon, data.extendedMode);
                    currentUnit.SelectedWeapon = data.Weapon;
                    currentUnit.SetSelectedExtendedMode(data.extendedMode);
				}
            }
            else if (expandedMenuState == ExpandedMenuState.Special)
            {
                WeaponButtonData data = weaponButtonsData[index];
                ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), data.Weapon);
                currentUnit.SelectedWeapon = data.Weapon;
            }
            else if (expandedMenuState == ExpandedMenuState.Equipment)
            {
                // The kit is selected without a mode and is not stored on the unit as a weapon.
                WeaponButtonData data = weaponButtonsData[index];
                SHKit kit = data.Kit;
                ActionManager.Instance.SafeSelectAction(typeof(ActivateItemActionView), kit);
            }

            // Every expanded click collapses the ring afterwards, and the side buttons stay hidden
            // until ShowMenu runs again.
            SetExpandedMenuState(ExpandedMenuState.None);
        }

        public void OnAttackPressed()
        {
            SetExpandedMenuState(ExpandedMenuState.Attack);
        }

        public void OnOverwatchPressed()
        {

            ActionManager.Instance.SafeSelectAction(typeof(OverwatchActionView));

        }

        public void OnEquipmentPressed()
        {
            SetExpandedMenuState(ExpandedMenuState.Equipment);
        }

        public void OnSpecialPressed()
        {
            SetExpandedMenuState(ExpandedMenuState.Special);
        }

        public void OnPsiSkillsPressed()
        {
            SHUnit unit = currentUnit;

            // Acts as a toggle, because SetExpandedMenuState ignores a repeat request. Pressing
            // again while the class's ability ring is open collapses it to None.
            if (unit.ClassID == UnitClassID.Librarian && expandedMenuState != ExpandedMenuState.PsiAbilities)
                SetExpandedMenuState(ExpandedMenuState.PsiAbilities);
            else if (unit.ClassID == UnitClassID.Apothecary && expandedMenuState != ExpandedMenuState.ApothecaryAbilities)
                SetExpandedMenuState(ExpandedMenuState.ApothecaryAbilities);
            else
                SetExpandedMenuState(ExpandedMenuState.None);
        }

        /// <summary>
        /// Sets cost, icon and both tooltip texts from the item data. It resets PsiCost to 0, so
        /// ability buttons must set their PSI cost after this call.
        /// </summary>
        private void SetButtonStats(ActionButton button, int ap, ItemBaseData item)
        {
            button.APCost = ap;
            button.PsiCost = 0;
            button.Icon = item.GameIcon;
            button.ToolTipText = Localizer.GetText(item.TooltipName);
            button.ExpandedToolTipText = Localizer.GetText(item.Tooltip);
        }

        private void OnRollOverActionButton(ActionButton sender)
        {
            // Shows the button's cost through UnitPanel.GetButtonCost, the same cost ShowMenu
            // checks against AP for revive and pass object.
            IngameGUIManager.Instance.IndicateCost(UnitPanel.GetButtonCost(sender));
            OnRollOverBG();
        }

        private void OnRollOutActionButton(ActionButton sender)
        {
            IngameGUIManager.Instance.CancelIndicateCost();
        }

        public void OnInteractPressed()
        {
            // Interacting takes priority. Otherwise activating a level object is requested, which
            // mirrors the branch order in ProcessInteractButton.
            if (ActionManager.Instance.IsActionAvailable<InteractActionView>())
            {
                ActionManager.Instance.SafeSelectAction(typeof(InteractActionView));
            }
            else
            {
                ActionManager.Instance.SafeSelectAction(typeof(ActivateObjectActionView));
            }
        }

        public void OnPassObjectPressed()
        {
            ActionManager.Instance.SafeSelectActionView<PassObjectActionView>();
        }

        public void OnActionZonePressed()
        {
            // The custom action is selected only when available. A click while it is not available
            // does nothing.
            if (ActionManager.Instance.IsActionAvailable<CustomActionView>())
                ActionManager.Instance.SafeSelectAction(typeof(CustomActionView));
        }

        public void OnRevivePressed()
        {
            ActionManager.Instance.SafeSelectActionView<UnitReviveActionView>();
        }

        private void OnBGPressed()
        {
            // Only touch ID -1 cancels the current action. In NGUI, -1 is the left mouse button,
            // so other touches and mouse buttons on the background do nothing.
            if (UICamera.currentTouchID == -1)
            {
                ActionManager am = ActionManager.Instance as ActionManager;
                am.CancelCurrentAction();
            }
        }
    }
}
