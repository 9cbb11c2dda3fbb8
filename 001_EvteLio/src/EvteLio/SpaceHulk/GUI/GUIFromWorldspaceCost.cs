using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Represents an additional cost label on the screen.
    /// </summary>
    public class GUIFromWorldspaceCost : GUIFromWorldspace
    {
        public UILabel apLabel;
        public UILabel cpLabel;

        public UISprite iconSprite;

        /// <summary>
        /// Updates the ActionPoints label.
        /// </summary>
        public int ActionPoints
        {
            set
            {
               // Resets x to 13. Setting this after CommandPoints undoes the shift made for
               // command points.
               apLabel.transform.localPosition = new Vector3(13, 30, 50);
               apLabel.enabled = true;
               apLabel.text = string.Empty + value;
            }
        }

        /// <summary>
        /// Updates the CommandPoints label.
        /// </summary>
        public int CommandPoints
        {
            set
            {
                if(value > 0){
                    // Moves the action points left to make room for the command points and the
                    // icon.
                    apLabel.transform.localPosition = new Vector3(-4, 30, 50);
                    iconSprite.enabled = true;
                    cpLabel.enabled = true;
                    cpLabel.text = string.Empty + value;
                }
                else
                {
                    // Zero or less hides the icon and the count. The action label keeps its
                    // current position.
                    iconSprite.enabled = false;
                    cpLabel.enabled = false;
                }
            }
        }

        /// <summary>
        /// Sets the image to be shown.
        /// </summary>
        public string Icon
        {
            set
            {
                // Shows the icon even when there are no command points.
                iconSprite.enabled = true;
                iconSprite.spriteName = value;
            }            
        }

    }
}
