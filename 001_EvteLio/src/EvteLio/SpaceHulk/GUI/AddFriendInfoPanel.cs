/*
 * Lets the player send a friend request, either by typing an email address (userId -1) or for a
 * known user whose nickname is displayed. AddInvite sends the request through LobbyManagerUtils
 * and resets the lobby's middle panel.
 */
using EvteLio.SpaceHulk.Multiplayer;
using UnityEngine;


namespace EvteLio.SpaceHulk.GUI
{
    public class AddFriendInfoPanel : MonoBehaviour
    {
        [SerializeField]
        UIInput friendEmail;
        [SerializeField]
        UILabel friendName;

        /// <summary>
        /// -1 means no known user: the email field is shown and must be validated.
        /// </summary>
        int userId = -1;

        public LobbyScreen LobbyScreen { private get; set; }

        public void ShowUser(int userId)
        {
            this.userId = userId;
            friendEmail.value = string.Empty;
            if (userId == -1)
            {
                friendEmail.gameObject.SetActive(true);
                friendName.gameObject.SetActive(false);
            }
            else
            {
                friendEmail.gameObject.SetActive(false);
                friendName.gameObject.SetActive(true);
                friendName.text = LobbyManagerUtils.GetUserNickname(userId);
            }
        }

        public void OnButtonClicked (MonoBehaviour sender)
	    {
	        if(sender.name == "AddInvite")
		    {
                // For a known user the email stays empty, and userId identifies the target.
                var email = string.Empty;
				if (userId == -1)
				{
					email = friendEmail.value;
					// An invalid address shows a message and returns before any request, leaving
					// the panel open.
					if (!RegexUtilities.Instance.IsValidEmail(email))
					{
						NetworkNotification.Show(Localizer.GetText("MP_TEXT_LOGIN_USERNAMEINVALID"));
						return;
					}
				}
				
				LobbyManagerUtils.CreateFriendRequest(email, userId);
				LobbyScreen.ResetMiddlePanel();
		    }
		}      
    }
}
