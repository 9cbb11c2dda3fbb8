/*
 * Lets the player pick one tactics chapter from a list and shows that chapter's text in the story
 * label. Clicks arrive in OnButtonClicked, which picks a branch by the sender's GameObject name.
 * Each branch marks one button as selected through SwitchSelectedButton and writes the matching
 * text. The section's own "TacticsButton" click selects the first chapter entry.
 */
using UnityEngine;
using GarroTix.Achievements;
namespace EvteLio.SpaceHulk.GUI
{
    public class TacticsChapterSelector : GUIScreen
    {

        #region Private fields

        [SerializeField]
        private UILabel storyLabel = null;

        private GUIScreen currentScreen;
        private MenuButton currentSelectedButton;	
        #endregion

        /// <summary>
        /// Keeps at most one button in the Selected state: the previous one goes back to Active
        /// before the new one is marked. On the first call there is no previous button to restore.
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


        private void OnButtonClicked(MonoBehaviour sender)
        {
            // On opening the section, the first entry is found by its path under
            // RightPanel/TacticsChapterList; renaming or moving "1Underdog" breaks this lookup.
            if (sender.name.Equals("TacticsButton"))
            {
				
				
				GameObject backCampaignButton = (GameObject)this.transform.Find("RightPanel/TacticsChapterList/1Underdog").gameObject;
				this.SwitchSelectedButton(backCampaignButton.GetComponent<MenuButton>());
                storyLabel.text = "1Underdog text here localized - bla bla";
			}
            else if (sender.name.Equals("1Underdog"))
            {
                // The list entries cast the sender to MenuButton, so each entry GameObject's name
                // must match one of these strings and the sender must be a MenuButton.
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "1Underdog text here localized - bla bla";
            }
            else if (sender.name.Equals("2Flamers"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "2Flamers text here localized - bla bla";
            }
            else if (sender.name.Equals("3Overwatch"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "3Overwatch text here localized - bla bla";
            }
            else if (sender.name.Equals("4ShootNotPunch"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "4ShootNotPunch text here localized - bla bla";
            }
            else if (sender.name.Equals("5MissionObjective"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "5MissionObjective text here localized - bla bla";
            }
            else if (sender.name.Equals("6MoveAndFireDoor"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "6MoveAndFireDoor text here localized - bla bla";
            }
            else if (sender.name.Equals("7OverlappingOverwatch"))
            {
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "7OverlappingOverwatch text here localized - bla bla";
            }
			else if (sender.name.Equals("8Death"))
			{
                this.SwitchSelectedButton((MenuButton)sender);
                storyLabel.text = "8Death text here localized - bla bla";
            }

        }

       
    }
}
