using UnityEngine;
using EvteLio.SpaceHulk.Multiplayer;
using dk.evtelio.sh.data;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Detail panel for one player, shown either as a friend or as a pending friend request.
    /// isFriend sets the labels and decides which call the delete button makes.
    /// </summary>
    public class FriendInfoPanel : MonoBehaviour
    {
        public LobbyScreen LobbyScreen
        {
            private get;
            set;
        }

        [SerializeField]
        private UILabel headerLabel;

        [SerializeField]
        private UILabel descLabel;

        [SerializeField]
        private MenuButton acceptFriendRequestButton;

        [SerializeField]
        private MenuButton deleteFriendButton;

        [SerializeField]
        private UILabel friendName;

        [SerializeField]
        private UILabel friendEmail;

        private PlayerData playerData;

        private bool isFriend = true;

        void ClearLabels()
        {
            friendName.text = string.Empty;
            friendEmail.text = string.Empty;
        }

        /// <summary>
        /// Request mode shows the accept button and relabels delete as reject. Friend mode hides
        /// the accept button.
        /// </summary>
        void SetIsFriend(bool isFriend)
        {
            this.isFriend = isFriend;
            headerLabel.text = isFriend ? Localizer.GetText("MENU_TEXT_MP_FRIENDS_INFO_FRIEND_TITLE") : Localizer.GetText("MENU_TEXT_MP_FRIENDS_INFO_FRIENDREQUEST_TITLE");
            descLabel.text = isFriend ? Localizer.GetText("MENU_TEXT_MP_FRIENDS_INFO_FRIEND_DESC") : Localizer.GetText("MENU_TEXT_MP_FRIENDS_INFO_FRIENDREQUEST_DESC");
            deleteFriendButton.Text = isFriend ? Localizer.GetText("MENU_BUTTON_MP_REMOVE") : Localizer.GetText("MENU_BUTTON_MP_REJECTINVITE");
            acceptFriendRequestButton.gameObject.SetActive(!isFriend);
        }

        /// <summary>
        /// Labels are cleared and the mode is set before the null check. A null player leaves an
        /// empty panel in the chosen mode, and playerData is stored even when null.
        /// </summary>
        public void ShowFriend(dk.evtelio.sh.data.PlayerData playerData, bool isFriend)
        {
            ClearLabels();
            SetIsFriend(isFriend);
            this.playerData = playerData;

            if (playerData == null)
            {
                return;
            }

            friendName.text = playerData.NickName;
            friendEmail.text = playerData.UserName;
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            // Buttons are told apart by GameObject name, so the scene objects must keep these
            // exact names. Each action resets the LobbyScreen middle panel, so LobbyScreen has to
            // be assigned first.
            if (sender.name == "AcceptFriendRequestButton")
            {
                LobbyManagerUtils.AcceptFriendRequest(playerData.Id);  
                this.LobbyScreen.ResetMiddlePanel();
            }
            else if (sender.name == "DeleteFriendButton")
            {
                if (isFriend)
                {
                    LobbyManagerUtils.RemoveFriend(playerData.Id);
                }
                else
                {
                    LobbyManagerUtils.DeclineFriendRequest(playerData.Id);
                }
                this.LobbyScreen.ResetMiddlePanel();
            }
        }
    }
}
