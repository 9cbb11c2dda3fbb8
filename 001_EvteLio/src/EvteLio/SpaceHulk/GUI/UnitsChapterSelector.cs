/*
 * Shows one unit description panel at a time. Clicks arrive in OnButtonClicked, which picks a
 * branch by the sender's GameObject name. Each list entry selects its button with
 * SwitchSelectedButton and shows its panel with SwitchSelectedPanel; currentScreen and
 * currentSelectedButton remember what is currently shown. Opening the section through
 * "UnitsButton" first hides all five panels, then selects the Terminator button and panel.
 */
using UnityEngine;
using GarroTix.Achievements;
namespace EvteLio.SpaceHulk.GUI
{
    public class UnitsChapterSelector : GUIScreen
    {

        #region Private fields

        [SerializeField]
        private UILabel storyLabel = null;
        [SerializeField]
        private MenuButton TerminatorButton = null;
        [SerializeField]
        private GameObject Genestealers = null;
        [SerializeField]
        private GameObject Sergeants= null;
        [SerializeField]
        private GameObject Librarians = null;
        [SerializeField]
        private GameObject Terminators = null;
        [SerializeField]
        private GameObject Broodlords = null;
        
        /// <summary>
        /// The panel shown by the last SwitchSelectedPanel call; it is null until the first switch.
        /// </summary>
        private GameObject currentScreen;
        private MenuButton currentSelectedButton;	
        #endregion

        /// <summary>
        /// Hides every panel whatever currentScreen says, so any panel left active in the scene is
        /// cleared when the section opens. A new panel must be added here as well as to the click
        /// branches.
        /// </summary>
        private void DisableAllPanels()
        {
			this.Genestealers.SetActive(false);
            this.Sergeants.SetActive(false);
            this.Librarians.SetActive(false);
            this.Terminators.SetActive(false);
            this.Broodlords.SetActive(false);
		}

        /// <summary>
        /// Returns the previous button to Active before marking the new one Selected, so only one
        /// entry looks selected.
        /// </summary>
        private void SwitchSelectedButton(MenuButton newButton)
        {
            if (this.currentSelectedButton != null)
            {
                this.currentSelectedButton.State = MenuButton.ButtonState.Active;
            }

            this.currentSelectedButton = newButton;
            this.currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        /// <summary>
        /// Hides only the panel recorded as current, then shows and records the new one. Choosing
        /// the same panel again hides it and shows it again.
        /// </summary>
        private void SwitchSelectedPanel(GameObject newPanel)
        {
            if (this.currentScreen != null)
            {
                this.currentScreen.SetActive(false);
            }

            this.currentScreen = newPanel;
            this.currentScreen.SetActive(true);
        }

        private void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name.Equals("UnitsButton"))
            {
                // The panels are cleared before switching, because currentScreen may not match
                // what is actually visible when the section opens.
                this.DisableAllPanels();
				this.SwitchSelectedButton(TerminatorButton);
                this.SwitchSelectedPanel(this.Terminators);
			}
            else if (sender.name.Equals("1TerminatorArmourWeapons"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.Terminators);
            }
            else if (sender.name.Equals("2Sergeants"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.Sergeants);
            }
            else if (sender.name.Equals("3Librarians"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.Librarians);
            }
            else if (sender.name.Equals("4Genestealers"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.Genestealers);
            }
            else if (sender.name.Equals("5Broodlord"))
            {
                // The "5Broodlord" entry maps to the Broodlords panel.
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.Broodlords);
            }
		}

      
    }
}
