/*
 * Shows one rules panel at a time with its menu button highlighted. OnButtonClicked maps a
 * button's GameObject name to a panel and passes both to SwitchSelectedButton and
 * SwitchSelectedPanel. Those two methods remember currentSelectedButton and currentScreen, so the
 * previous pair can be switched back off. Start hides the panels listed in DisableAllPanels, and
 * the "RulesButton" branch does the same before returning to the navigation panel.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class RulesChapterSelector : GUIScreen
    {
        /// <summary>
        /// Panels are tied to buttons only by the names in OnButtonClicked, so a button name and
        /// its panel field may differ; for example, "2Structure" opens deployment.
        /// </summary>
        [SerializeField]
        private GameObject pressHold;
        
        [SerializeField]
        private GameObject deployment;
        
        [SerializeField]
        private GameObject movementap;

        [SerializeField]
        private GameObject navigation;

        [SerializeField]
        private GameObject commandpoints;

        [SerializeField]
        private GameObject turning;

        [SerializeField]
        private GameObject revealingentry;

        [SerializeField]
        private GameObject attacking;

        [SerializeField]
        private GameObject overwatchguard;

        [SerializeField]
        private GameObject genestealersblips;

        [SerializeField]
        private GameObject brokendoors;

        [SerializeField]
        private GameObject passobjects;

        [SerializeField]
        private GameObject ladders;

        [SerializeField]
        private GameObject deploymentGenestealer;

        [SerializeField]
        private GameObject SustainJam;

        [SerializeField]
        private GameObject MoveFire;

        [SerializeField]
        private GameObject AirDucts;

        [SerializeField]
        private GameObject Bulkhead;

        [SerializeField]
        private GameObject ActionZone;

        /// <summary>
        /// Marked Selected when the "RulesButton" branch resets to the navigation panel.
        /// </summary>
        [SerializeField]
        private MenuButton navigationButton;

        /// <summary>
        /// Last panel shown through SwitchSelectedPanel; null until the first switch.
        /// </summary>
        private GameObject currentScreen;

        /// <summary>
        /// Last button highlighted through SwitchSelectedButton; null until the first switch.
        /// </summary>
        private MenuButton currentSelectedButton;

        private void Start()
        {
            DisableAllPanels();
        }

        /// <summary>
        /// pressHold and navigation are not in this list; they are hidden only when
        /// SwitchSelectedPanel replaces them as currentScreen.
        /// </summary>
        private void DisableAllPanels()
        {
            deployment.SetActive(false);
            movementap.SetActive(false);
            commandpoints.SetActive(false);
            turning.SetActive(false);
            revealingentry.SetActive(false);
            attacking.SetActive(false);
            overwatchguard.SetActive(false);
            genestealersblips.SetActive(false);
            brokendoors.SetActive(false);
            passobjects.SetActive(false);
            ladders.SetActive(false);
            deploymentGenestealer.SetActive(false);
            SustainJam.SetActive(false);
            MoveFire.SetActive(false);
            AirDucts.SetActive(false);
            Bulkhead.SetActive(false);
            ActionZone.SetActive(false);
        }

        private void SwitchSelectedPanel(GameObject newPanel)
        {
            // currentScreen is null only before the first switch. newPanel must be non-null, or
            // SetActive throws NullReferenceException. Picking the current panel again hides it
            // and then shows it, so it ends active.
            if (currentScreen != null)
            {
                currentScreen.SetActive(false);
            }

            currentScreen = newPanel;
            currentScreen.SetActive(true);
        }

        /// <summary>
        /// Demotes the previous button to Active before promoting the new one, so re-clicking the
        /// selected button still leaves it Selected.
        /// </summary>
        private void SwitchSelectedButton(MenuButton newButton)
        {
            if (currentSelectedButton != null)
            {
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            }

            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        /// <summary>
        /// Dispatch is on an exact, case-sensitive name match, and unlisted names change nothing.
        /// Every branch except "RulesButton" casts sender to MenuButton, which throws
        /// InvalidCastException for any other sender type.
        /// </summary>
        private void OnButtonClicked(UnityEngine.MonoBehaviour sender)
        {
            if (sender.name == "RulesButton")
            {
                // Hides every listed panel first, so the reset view starts clean; a visible
                // pressHold or navigation is switched off through currentScreen instead.
                DisableAllPanels();
                SwitchSelectedButton(navigationButton);
                SwitchSelectedPanel(navigation);
            }
            else if (sender.name == "0PressHold")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(pressHold);
            }
            else if (sender.name == "1Navigation")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(navigation);
            }
            else if (sender.name == "2Structure")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(deployment);
            }
            else if (sender.name == "3ActionPoints")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(movementap);
            }
            else if (sender.name == "4CommandPoints")
            {
				SwitchSelectedButton((MenuButton)sender);
				SwitchSelectedPanel(commandpoints);
            }
            else if (sender.name == "5MoveAndTurn")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(turning);
            }
            else if (sender.name == "6Health")
            {
				SwitchSelectedButton((MenuButton)sender);
				SwitchSelectedPanel(revealingentry);
            }
            else if (sender.name == "7Shooting")
            {
				SwitchSelectedButton((MenuButton)sender);
				SwitchSelectedPanel(attacking);
            }
            else if (sender.name == "8Overwatch")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(overwatchguard);
            }
            else if (sender.name == "9CloseAssault")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(genestealersblips);
            }
            else if (sender.name == "10Guard")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(brokendoors);
            }
            else if (sender.name == "11EnemyBlips")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(passobjects);
            }
            else if (sender.name == "12Ladders")
            {
				SwitchSelectedButton((MenuButton)sender);
				SwitchSelectedPanel(ladders);
            }
            else if (sender.name == "13Objects")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(deploymentGenestealer);
            }
            else if (sender.name == "88SustainJam")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(SustainJam);
            }
            else if (sender.name == "99MoveAndFire")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(MoveFire);
            }
            else if (sender.name == "100AirDucts")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(AirDucts);
            }
            else if (sender.name == "110BulkHeadDoor")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(Bulkhead);
            }
            else if (sender.name == "120ActionZone")
            {
                SwitchSelectedButton((MenuButton)sender);
                SwitchSelectedPanel(ActionZone);
            }
        }
    }
}
