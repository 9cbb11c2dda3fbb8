/*
 * Drives the unit customization screen. It keeps the selected unit in one field and hands that
 * unit to the name panel and to each tab. It switches among six tabs so that exactly one of them
 * is open at a time. GameScreen's terminator-selected event feeds SetTerminator, which also
 * decides whether the equipment and PSI buttons appear for this unit and falls back to the loadout
 * tab if the open tab's button disappears. Each button handler activates its tab and shows the
 * full, upper-half or no unit sprite. It then marks its own button Selected and the rest Active,
 * refreshes the free-slot badges and reports the tab change to GameScreen.
 */
using EvteLio.SpaceHulk;
using GarroTix;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
    public class UnitScreen : GUIScreen {
        /// <summary>
        /// Full-body unit sprite, shown only by the loadout and equipment tabs; the upper-half
        /// sprite below is shown only by the skills and PSI tabs, and the stats and appearance tabs
        /// hide both.
        /// </summary>
        [SerializeField]
        private GameObject TerminatorSprite;
        [SerializeField]
        private GameObject TerminatorUpperHalfSprite;

        [SerializeField]
        private UnitNameScreen NamePanel;

        [SerializeField]
        private UnitStatsScreen StatsTab;
        [SerializeField]
        private UnitAppearanceScreen AppearanceTab;
        [SerializeField]
        private UnitLoadoutScreen LoadoutTab;
        [SerializeField]
        private UnitSkillsScreen SkillsTab;
        [SerializeField]
        private UnitEquipmentScreen EquipmentTab;
        [SerializeField]
        private UnitPSIScreen PSITab;

        [SerializeField]
        private MenuButton AppearanceButton;
        [SerializeField]
        private MenuButton LoadoutButton;
        [SerializeField]
        private MenuButton StatsButton;
        [SerializeField]
        private MenuButton SkillsButton;
        [SerializeField]
        private MenuButton EquipmentButton;
        [SerializeField]
        private MenuButton PSIButton;

        /// <summary>
        /// Badge on the stats button that holds the skill-point label; it is visible only while the
        /// stats tab is closed and SkillPoints is nonzero.
        /// </summary>
        [SerializeField]
        private GameObject statsButtonSkillPoints;
        [SerializeField]
        private UILabel statsButtonSkillPointsLabel;
        /// <summary>
        /// Free-slot counters on the PSI, equipment and skills buttons; an empty string hides the
        /// number.
        /// </summary>
        [SerializeField]
        private UILabel psiButtonSlotsLabel;
        [SerializeField]
        private UILabel equipmentButtonSlotsLabel;
        [SerializeField]
        private UILabel skillsButtonSlotsLabel;


        /// <summary>
        /// Unit being edited, null until the first SetTerminator call. While it is null,
        /// UpdateButtonDisplayValues only blanks the badges.
        /// </summary>
        private GeneratedUnit terminator;

        /// <summary>
        /// Subscribes when the screen wakes, so later unit selections made through GameScreen reach
        /// SetTerminator.
        /// </summary>
        protected override void OnAwake() {
            GameScreen.Instance.OnTerminatorSelected += SetTerminator;
        }

        /// <summary>
        /// Each time the screen is shown, it resets the loadout tab's state, opens the loadout tab
        /// and hides the equipment and PSI buttons; only a later SetTerminator call shows those
        /// buttons again, and only for units that qualify.
        /// </summary>
        protected override void OnShowHandler() {
            LoadoutTab.ClearState();
            OnLoadoutButtonPressed();

            EquipmentButton.gameObject.SetActive(false);
            PSIButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Refreshes the skill-point badge and the three slot counters. A counter is blanked while
        /// its own tab is open or when its count is exactly zero; any other count is printed.
        /// Example: EquipmentAmount 3 with one non-empty equipment entry prints "2" on the
        /// equipment button.
        /// </summary>
        private void UpdateButtonDisplayValues(GeneratedUnit unit) {
            if (unit == null) {
                statsButtonSkillPoints.SetActive(false);
                psiButtonSlotsLabel.text = string.Empty;
                equipmentButtonSlotsLabel.text = string.Empty;
                skillsButtonSlotsLabel.text = string.Empty;
                return;
            }


            // Example: with the stats tab closed and SkillPoints 3 the badge appears reading "3";
            // with SkillPoints 0 it stays hidden.
            if (StatsTab.gameObject.activeInHierarchy || unit.SkillPoints == 0) {
                // don't show when in the screen
                statsButtonSkillPoints.SetActive(false);
            } else {
                statsButtonSkillPoints.SetActive(true);
                statsButtonSkillPointsLabel.text = unit.SkillPoints.ToString();
            }

            // The unit is read from the terminator field, not from the unit parameter, so a call
            // must pass the current terminator. The psi count adds one back for the "Prayer" entry
            // that SelectedPsiAbilitiesNotEmpty always lists.
            int availablePsiAbilityslots = terminator.PsiAmount - terminator.SelectedPsiAbilitiesNotEmpty.Length + 1;
            int availableEquipmentSlots = terminator.EquipmentAmount - terminator.SelectedEquipmentNotEmpty.Length;
            int availableSkillSlots = terminator.SkillAmount - terminator.SelectedSkillsNotEmpty.Length;

            if (PSITab.Active() || availablePsiAbilityslots == 0) {
                psiButtonSlotsLabel.text = string.Empty;
            } else {
                psiButtonSlotsLabel.text = availablePsiAbilityslots.ToString();
            }
            if (EquipmentTab.Active() || availableEquipmentSlots == 0) {
                equipmentButtonSlotsLabel.text = string.Empty;
            } else {
                equipmentButtonSlotsLabel.text = availableEquipmentSlots.ToString();
            }
            // SkillsTab.Active() reports whether that tab's contents child is active, which is the
            // object SkillsTab.SetActive toggles.
            if (SkillsTab.Active() || availableSkillSlots == 0) {
                skillsButtonSlotsLabel.text = string.Empty;
            } else {
                skillsButtonSlotsLabel.text = availableSkillSlots.ToString();
            }
        }

        /// <summary>
        /// Read-only access to three of the tabs; the skills, equipment and PSI tabs are not
        /// exposed here.
        /// </summary>
        public UnitLoadoutScreen UnitLoadout {
            get { return LoadoutTab; }
        }

        public UnitStatsScreen UnitStats {
            get { return StatsTab; }
        }

        public UnitAppearanceScreen UnitAppearance {
            get { return AppearanceTab; }
        }

        /// <summary>
        /// Re-runs the badge refresh with the stored unit; before any unit is set it only clears
        /// the labels.
        /// </summary>
        public void UpdateSlotCount() {
            UpdateButtonDisplayValues(terminator);
        }

        /// <summary>
        /// Loads a unit into every panel. The name, loadout, appearance and skills tabs always
        /// receive it, and the stats tab receives it only while open. The equipment and PSI tabs
        /// receive it only when the unit qualifies for them.
        /// </summary>
        public void SetTerminator(GeneratedUnit unit, TerminatorCustomizerView view) {
            terminator = unit;

            // Pending level-up notifications are cleared before SkillsTab.SetTerminator runs,
            // because that call queues new ones when this unit has a level-up.
            LevelUpNotification.Instance.ClearNotifications();
            NamePanel.SetTerminator(unit);
            LoadoutTab.SetTerminator(unit);
            AppearanceTab.SetTerminator(unit, view, unit.GetViewConfiguration());
            SkillsTab.SetTerminator(unit);

            // A closed stats tab is skipped here because OnStatsButtonPressed passes the stored
            // unit whenever the tab opens.
            if (StatsTab.gameObject.activeSelf) {
                StatsTab.SetTerminator(terminator);
            }

            // When the unit cannot use equipment and the equipment tab is open, the screen falls
            // back to the loadout tab so that no tab stays open without a visible button.
            if (unit.CanUseEquipment()) {
                EquipmentButton.gameObject.SetActive(true);
                EquipmentTab.SetTerminator(unit);
            } else {
                EquipmentButton.gameObject.SetActive(false);
                if (EquipmentTab.Active()) {
                    OnLoadoutButtonPressed();
                }
            }

            // Librarians and Apothecaries share the PSI tab and button, and only the button's
            // localization key differs. Any other class hides the button and leaves the PSI tab if
            // it was open.
            if (unit.PlayerUnit.ClassID == UnitClassID.Librarian) {
                PSIButton.gameObject.SetActive(true);

                LocalizeMenuButton loc = PSIButton.GetComponent<LocalizeMenuButton>();
                // The same button serves both classes, so its key is rewritten on every load
                // rather than set once.
                loc.textKey = "GAME_UNITLOADOUT_BUTTON_PSI";
                loc.Invalidate();

                PSITab.SetTerminator(unit);
            } else if (unit.PlayerUnit.ClassID == UnitClassID.Apothecary) {
                PSIButton.gameObject.SetActive(true);

                LocalizeMenuButton loc = PSIButton.GetComponent<LocalizeMenuButton>();
                loc.textKey = "GAME_UNITLOADOUT_BUTTON_APOTHECARY";
                loc.Invalidate();

                PSITab.SetTerminator(unit);
            } else {
                PSIButton.gameObject.SetActive(false);
                if (PSITab.Active()) {
                    OnLoadoutButtonPressed();
                }
            }

            // Runs last so the counters reflect the new unit and whichever tab is open after any
            // fallback above.
            UpdateButtonDisplayValues(terminator);
        }

        // CLIENT BUTTON HANDLERS BELOW
        public bool IsLoadoutOpen() {
            return LoadoutTab.gameObject.activeSelf;
        }

        public bool IsStatsTabOpen() {
            return StatsTab.gameObject.activeSelf;
        }

        /// <summary>
        /// The stats tab is toggled through its GameObject rather than a tab SetActive method, and
        /// it gets the stored unit here and in SetTerminator only.
        /// </summary>
        private void OnStatsButtonPressed() {
            TerminatorSprite.SetActive(false);
            TerminatorUpperHalfSprite.SetActive(false);
            LoadoutTab.SetActive(false);
            AppearanceTab.SetActive(false);
            StatsTab.gameObject.SetActive(true);
            SkillsTab.SetActive(false);
            EquipmentTab.SetActive(false);
            PSITab.SetActive(false);

            AppearanceButton.State = MenuButton.ButtonState.Active;
            LoadoutButton.State = MenuButton.ButtonState.Active;
            StatsButton.State = MenuButton.ButtonState.Selected;
            SkillsButton.State = MenuButton.ButtonState.Active;
            EquipmentButton.State = MenuButton.ButtonState.Active;
            PSIButton.State = MenuButton.ButtonState.Active;

            StatsTab.SetTerminator(terminator);
            UpdateButtonDisplayValues(terminator);
            // Forced off after the refresh because UpdateButtonDisplayValues tests
            // activeInHierarchy, which is still false while a parent object is inactive.
            statsButtonSkillPoints.SetActive(false);
            // Every tab handler ends with this call, so GameScreen hears of the switch only after
            // the new tab and the counters are set up.
            GameScreen.Instance.CallTerminatorCustomizatorTabChanged();
        }

        private void OnAppearanceButtonPressed() {
            TerminatorSprite.SetActive(false);
            TerminatorUpperHalfSprite.SetActive(false);
            LoadoutTab.SetActive(false);
            AppearanceTab.SetActive(true);
            StatsTab.gameObject.SetActive(false);
            SkillsTab.SetActive(false);
            EquipmentTab.SetActive(false);
            PSITab.SetActive(false);

            AppearanceButton.State = MenuButton.ButtonState.Selected;
            LoadoutButton.State = MenuButton.ButtonState.Active;
            StatsButton.State = MenuButton.ButtonState.Active;
            SkillsButton.State = MenuButton.ButtonState.Active;
            EquipmentButton.State = MenuButton.ButtonState.Active;
            PSIButton.State = MenuButton.ButtonState.Active;
            UpdateButtonDisplayValues(terminator);
            GameScreen.Instance.CallTerminatorCustomizatorTabChanged();
        }

        /// <summary>
        /// Also the fallback target used by OnShowHandler and SetTerminator.
        /// </summary>
        private void OnLoadoutButtonPressed() {
            TerminatorSprite.SetActive(true);
            TerminatorUpperHalfSprite.SetActive(false);
            LoadoutTab.SetActive(true);
            AppearanceTab.SetActive(false);
            StatsTab.gameObject.SetActive(false);
            SkillsTab.SetActive(false);
            EquipmentTab.SetActive(false);
            PSITab.SetActive(false);

            AppearanceButton.State = MenuButton.ButtonState.Active;
            LoadoutButton.State = MenuButton.ButtonState.Selected;
            StatsButton.State = MenuButton.ButtonState.Active;
            SkillsButton.State = MenuButton.ButtonState.Active;
            EquipmentButton.State = MenuButton.ButtonState.Active;
            PSIButton.State = MenuButton.ButtonState.Active;
            UpdateButtonDisplayValues(terminator);
            GameScreen.Instance.CallTerminatorCustomizatorTabChanged();
        }

        private void OnSkillButtonPressed() {
            TerminatorSprite.SetActive(false);
            TerminatorUpperHalfSprite.SetActive(true);
            LoadoutTab.SetActive(false);
            AppearanceTab.SetActive(false);
            StatsTab.gameObject.SetActive(false);
            SkillsTab.SetActive(true);
            EquipmentTab.SetActive(false);
            PSITab.SetActive(false);

            AppearanceButton.State = MenuButton.ButtonState.Active;
            LoadoutButton.State = MenuButton.ButtonState.Active;
            StatsButton.State = MenuButton.ButtonState.Active;
            SkillsButton.State = MenuButton.ButtonState.Selected;
            EquipmentButton.State = MenuButton.ButtonState.Active;
            PSIButton.State = MenuButton.ButtonState.Active;
            UpdateButtonDisplayValues(terminator);

            // Init runs after the tab is activated and the counters are refreshed; it closes the
            // skills inventory panel and rebuilds the slot rows from the unit the tab already
            // holds.
            SkillsTab.Init();
            GameScreen.Instance.CallTerminatorCustomizatorTabChanged();
        }

        private void OnEquipmentButtonPressed() {
            TerminatorSprite.SetActive(true);
            TerminatorUpperHalfSprite.SetActive(false);
            LoadoutTab.SetActive(false);
            AppearanceTab.SetActive(false);
            StatsTab.gameObject.SetActive(false);
            SkillsTab.SetActive(false);
            EquipmentTab.SetActive(true);
            PSITab.SetActive(false);

            AppearanceButton.State = MenuButton.ButtonState.Active;
            LoadoutButton.State = MenuButton.ButtonState.Active;
            StatsButton.State = MenuButton.ButtonState.Active;
            SkillsButton.State = MenuButton.ButtonState.Active;
            EquipmentButton.State = MenuButton.ButtonState.Selected;
            PSIButton.State = MenuButton.ButtonState.Active;
            UpdateButtonDisplayValues(terminator);

            // As with the skills tab, the equipment tab is initialized only after it becomes
            // active.
            EquipmentTab.Init();
            GameScreen.Instance.CallTerminatorCustomizatorTabChanged();
        }

        private void OnPSIButtonPressed() {
            TerminatorSprite.SetActive(false);
            TerminatorUpperHalfSprite.SetActive(true);
            LoadoutTab.SetActive(false);
            AppearanceTab.SetActive(false);
            StatsTab.gameObject.SetActive(false);
            SkillsTab.SetActive(false);
            EquipmentTab.SetActive(false);
            PSITab.SetActive(true);

            AppearanceButton.State = MenuButton.ButtonState.Active;
            LoadoutButton.State = MenuButton.ButtonState.Active;
            StatsButton.State = MenuButton.ButtonState.Active;
            SkillsButton.State = MenuButton.ButtonState.Active;
            EquipmentButton.State = MenuButton.ButtonState.Active;
            PSIButton.State = MenuButton.ButtonState.Selected;
            UpdateButtonDisplayValues(terminator);

            // The PSI tab is likewise initialized after activation, for both the Librarian and
            // Apothecary variants.
            PSITab.Init();
            GameScreen.Instance.CallTerminatorCustomizatorTabChanged();
        }
    }
}
