/*
 * Rebuilds a scrollable list with one button per user passed to UpdateList, and raises
 * PlayerListClick with that user's id when a button is released. Each call destroys the previous
 * buttons, stacks the new ones 40 units apart and resets the scroll view.
 */
namespace EvteLio.SpaceHulk.GUI
{
    using System.Collections.Generic;
    using EvteLio.Helpers;
    using EvteLio.SpaceHulk.Multiplayer;
    using Sfs2X.Entities;
    using UnityEngine;

    public class PlayersListPanel : MonoBehaviour
    {
        public delegate void PlayerListClickDelegate(int userId);
        [SerializeField]
        private UIScrollView playersList;

        [SerializeField]
        private FriendButton playerButtonPrefab;

        public event PlayerListClickDelegate PlayerListClick;

        public void UpdateList(List<User> lobbyRoomUsers)
        {
            // While the panel is inactive, the call is ignored and the old buttons stay.
            if (!gameObject.activeSelf)
            {
                return;
            }

            this.playersList.transform.DestroyAllChildren();

            // Create new ones
            int i = 0;
            foreach (User roomUser in lobbyRoomUsers)
            {
                // Add friend button
                FriendButton playerButton = NGUITools.AddChild(this.playersList.gameObject, this.playerButtonPrefab.gameObject).GetComponent<FriendButton>();
                // Releasing the button calls OnButtonClicked on this panel, which reads FriendId,
                // set below to the user's Id.
                playerButton.OnReleased.FunctionName = "OnButtonClicked";
                playerButton.OnReleased.Target = this.gameObject;
                playerButton.OnReleased.Parameter = roomUser.Id.ToString();
                playerButton.ProfileName = LobbyManagerUtils.GetUserNickname(roomUser);
                playerButton.FriendId = roomUser.Id;

                UIForwardEvents forwardEvents = playerButton.GetComponent<UIForwardEvents>();
                forwardEvents.target = this.playersList.gameObject;
                // For example, the fourth user, with i = 3, is placed at y = -120.
                playerButton.transform.localPosition = new Vector3(0.0f, -40 * i, -1.0f);
                i++;
            }

            this.playersList.ResetPosition();
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender != null)
            {
                FriendButton friendButton = sender.GetComponent<FriendButton>();
                // Nothing happens when no handler is subscribed or when the sender has no
                // FriendButton.
                if (friendButton != null && this.PlayerListClick != null)
                {
                    this.PlayerListClick(friendButton.FriendId);
                }
            }
        }
    }
}
