/*
 * Shows one weapon description panel at a time for ten weapons. Clicks arrive in OnButtonClicked,
 * which picks a branch by the sender's GameObject name. Each entry marks its button Selected with
 * SwitchSelectedButton and swaps the visible panel with SwitchSelectedPanel. currentScreen and
 * currentSelectedButton remember the current pair between clicks. Opening the section through
 * "WeaponsButton" hides all ten panels first, then selects the storm bolter button and panel.
 */
using UnityEngine;
using GarroTix.Achievements;
namespace EvteLio.SpaceHulk.GUI
{
    public class WeaponsChapterSelector : GUIScreen
    {

        #region Private fields

        [SerializeField]
        private UILabel storyLabel = null;
        /// <summary>
        /// The button marked as selected when the section opens, paired with the stormBolter panel.
        /// </summary>
        [SerializeField]
        private MenuButton stormBolterButton = null;
        [SerializeField]
        private GameObject stormBolter = null;
        [SerializeField]
        private GameObject powerFist = null;
        [SerializeField]
        private GameObject assaultCannon = null;
        [SerializeField]
        private GameObject chainFist = null;
        [SerializeField]
        private GameObject heavyFlamer = null;
        [SerializeField]
        private GameObject powerSword = null;
        [SerializeField]
        private GameObject stormShield = null;
        [SerializeField]
        private GameObject thunderHammer = null;
        [SerializeField]
        private GameObject forceAxe = null;
        [SerializeField]
        private GameObject lightningClaws = null;
        
        /// <summary>
        /// The panel made visible by the last switch; it starts null, so the first switch hides
        /// nothing.
        /// </summary>
        private GameObject currentScreen;
        private MenuButton currentSelectedButton;	
        #endregion

        /// <summary>
        /// Hides all ten panels whatever currentScreen says, so a stray active panel left in the
        /// scene does not stay visible next to the selected one. A new weapon needs an entry here
        /// as well as a click branch.
        /// </summary>
        private void DisableAllPanels()
        {
			this.stormBolter.SetActive(false);
			this.powerFist.SetActive(false);
			this.assaultCannon.SetActive(false);
			this.chainFist.SetActive(false);
			this.heavyFlamer.SetActive(false);
			this.lightningClaws.SetActive(false);
			this.powerSword.SetActive(false);
			this.stormShield.SetActive(false);
			this.thunderHammer.SetActive(false);
			this.forceAxe.SetActive(false);
		}

        /// <summary>
        /// Puts the previously selected button back to Active before marking the new one Selected,
        /// so only one entry looks selected.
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
        /// Hides only the recorded panel and shows the new one; the pair currentScreen and newPanel
        /// is what keeps one weapon visible.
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
            if (sender.name.Equals("WeaponsButton"))
            {
                // The section opens on the storm bolter: all panels are cleared first, then its
                // button and panel are selected.
                this.DisableAllPanels();
				this.SwitchSelectedButton(stormBolterButton);
                this.SwitchSelectedPanel(this.stormBolter);
			}
            else if (sender.name.Equals("1StormBolter"))
            {
                // The list entries cast the sender to MenuButton and match exact names; the number
                // prefixes in the names must match the scene objects.
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.stormBolter);
            }
            else if (sender.name.Equals("2PowerFist"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.powerFist);
            }
            else if (sender.name.Equals("3AssaultCannon"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.assaultCannon);
            }
            else if (sender.name.Equals("4ChainFist"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.chainFist);
            }
            else if (sender.name.Equals("5HeavyFlamer"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.heavyFlamer);
            }
            else if (sender.name.Equals("6LightningClaws"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.lightningClaws);
            }
            else if (sender.name.Equals("7PowerSword"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.powerSword);
            }
            else if (sender.name.Equals("8StormShield"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.stormShield);
            }
            else if (sender.name.Equals("9ThunderHammer"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.thunderHammer);
            }
			else if (sender.name.Equals("10ForceAxe"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                this.SwitchSelectedPanel(this.forceAxe);
            }
        }

       
    }
}
