using System.Collections.Generic;
using UnityEngine;
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.Core;
using EvteLio.Helpers;
using dk.evtelio.sh;
using System.Collections;
using GarroTix.NetworkedCombatSystem;


namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Full-screen friends list. Selecting a friend fills the detail panel, from which an invite or
    /// a removal starts.
    /// </summary>
    public class FriendslistScreen : GUIScreen
    {
        [SerializeField]
        private GameObject emptyFriendsPanel;

        [SerializeField]
        private GameObject friendsPanel;

        [SerializeField]
        private UILabel friendNameLabel;

        [SerializeField]
        private UILabel friendEmailLabel;

        [SerializeField]
        private GameObject friendsList;

        [SerializeField]
        private GameObject friendButtonPrefab;

        private MenuButton currentSelectedButton = null;

        private PlayerData data;

        /// <summary>
        /// Both panels start hidden until UpdateFriends decides which one applies.
        /// </summary>
        protected override void OnAwake()
        {
            friendsPanel.SetActive(false);
            emptyFriendsPanel.SetActive(false);
        }

        /// <summary>
        /// Slots are refreshed only when the network is Ready. Otherwise the list keeps whatever
        /// was last built.
        /// </summary>
        protected override void OnShowHandler()
        {
            base.OnShowHandler();

            if (MultiplayerManager.Instance.State == NetworkStates.Ready)
            {
                MultiplayerMenuManager.Instance.RefreshSlots(this, false);
            }
        }

        /// <summary>
        /// Keeps a single selected button: the previous one goes back to Active. newButton must not
        /// be null.
        /// </summary>
        private void SwitchSelectedButton(MenuButton newButton)
        {
            if (currentSelectedButton != null) currentSelectedButton.State = MenuButton.ButtonState.Active;
            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        /// <summary>
        /// The detail panel is hidden because the buttons, including the selected one, are
        /// destroyed and rebuilt.
        /// </summary>
        public void UpdateFriends()
        {
            NetworkNotification.HideCurrent();
            friendsPanel.SetActive(false);
            TransformHelper.DestroyAllChildren(friendsList.transform);




            List<PlayerData> friends = MultiplayerManager.Instance.Data.Buddies;
            Debug.Log(Debug.Type.MultiplayerSystem, "friendsCount: " + friends.Count);
            // The empty placeholder shows only when there are no buddies.
            if (friends.Count > 0)
            {
                emptyFriendsPanel.SetActive(false);
            }
            else
            {
                emptyFriendsPanel.SetActive(true);
            }


            if (friends.Count > 0)
            {
                int n = 0;
                foreach (PlayerData friendData in friends)
                {
                    MenuButton slotButton = NGUITools.AddChild(friendsList, friendButtonPrefab).GetComponent<MenuButton>();

                    // Rows are 55 units apart: the third friend sits at y = -110.
                    slotButton.transform.localPosition = new Vector3(0f, -55 * n, 0);
                    slotButton.onReleasedEventHandler.Target = gameObject;
                    // Carries the friend id as text, which OnFriendButtonClicked parses back with
                    // DataHelper.ParseInt.
                    slotButton.onReleasedEventHandler.Parameter = string.Empty + friendData.Id;

                
                    slotButton.Text = friendData.NickName;

                    n++;
                }
            }
        }

        public override void Hide()
        {
            // Resets the menu manager before the base hide runs.
            MultiplayerMenuManager.Instance.Reset();
            base.Hide();
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender.name == "InviteFriendButton")
            {
                // The slot limit is checked before any reset, so a full account only sees the
                // message and stays on this screen.
                if(MultiplayerManager.Instance.Data.HasMaxSlots())
                {
                    MultiplayerMenuManager.Instance.ShowMaxSlotsMessage(null);
                    return;
                }

                MultiplayerMenuManager.Instance.Reset();
                MultiplayerMenuManager.Instance.SetWaitingState();
                StartCoroutine(OpenStartGame());
            }
            else if (sender.name == "DeleteFriendButton")
            {
                MultiplayerMenuManager.Instance.RemoveFriend(this, data);
            }
        }

        /// <summary>
        /// Hides this screen, then waits frame by frame until MultiplayerScreen reaches In. Only
        /// then is the selected friend handed to it.
        /// </summary>
        IEnumerator OpenStartGame()
        {
            Hide();
        
            MultiplayerScreen.Instance.Show();

            while (MultiplayerScreen.Instance.State != ScreenStates.In)
            {
                yield return 1;
            }
            MultiplayerScreen.Instance.SetSlotsVSFriendState(data);
        }

        private void OnFriendButtonClicked(ForwardEvent.SenderParameters parameters)
        {
            SwitchSelectedButton((MenuButton)parameters.Sender);
            // Cleared first, so Invite and Delete only get a friend found in the current Buddies
            // list. An unknown id leaves the detail panel unchanged.
            data = null;
            List<PlayerData> friends = MultiplayerManager.Instance.Data.Buddies;
            foreach (PlayerData playerData in friends)
            {
                if (playerData.Id == DataHelper.ParseInt(parameters.Parameter))
                {
                    data = playerData;
                    break;
                }
            }

            if (data != null)
            {
                friendNameLabel.text = data.NickName;
                friendEmailLabel.text = data.UserName;

                friendsPanel.SetActive(true);
            }
        }
    }
}
