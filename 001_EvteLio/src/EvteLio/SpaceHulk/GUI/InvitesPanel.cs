using UnityEngine;
using EvteLio.SpaceHulk.Multiplayer;
using dk.evtelio.sh.data;
using EvteLio.Helpers;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Lists game invites, meaning those whose RoomId is not -1. Releasing one raises
    /// InviteGameClick with that request.
    /// </summary>
    public class InvitesPanel : MonoBehaviour
    {
        public delegate void InviteGameClickDelegate(GameRequest invite);

        public event InviteGameClickDelegate InviteGameClick;

        [SerializeField]
        private UIScrollView invitesSlotList;

        [SerializeField]
        private MenuButton inviteButtonPrefab;

        private bool started = false;

        void Start()
        {
            started = true;
            UpdateList(true);
        }

        /// <summary>
        /// Linear search by id. Returns null when there is no data or no match.
        /// </summary>
        private GameRequest GetInvite(int inviteId)
        {
            if (mpData == null || mpData.Invites == null) return null;
            foreach (GameRequest gameRequest in mpData.Invites)
            {
                if (gameRequest.Id == inviteId)
                {
                    return gameRequest;
                }
            }
            return null;
        }

        MultiplayerData mpData = null;

        public MultiplayerData MPData
        {
            private get { return mpData; }
            set
            {
                mpData = value;
                UpdateList(true);
            }
        }
        public void UpdateList(bool resetPosition)
        {
            if (invitesSlotList.transform.childCount == 0)
            {
                resetPosition = true;
            }
            // Overrides the empty-list reset above, so no scroll reset happens before Start.
            if (!started)
            {
                resetPosition = false;
            }
            TransformHelper.DestroyAllChildren(invitesSlotList.transform);
            if (mpData == null) 
                return;
            foreach(GameRequest invite in mpData.Invites)
            {
                // Invites with RoomId -1 are friend requests and are left out of this list.
                if (invite.RoomId != -1)
                {
                    MenuButton inviteButton = NGUITools.AddChild(invitesSlotList.gameObject, inviteButtonPrefab.gameObject).GetComponent<MenuButton>();

                    inviteButton.gameObject.SetActive(true);
                    inviteButton.onReleasedEventHandler.Target = gameObject;
                    inviteButton.onReleasedEventHandler.FunctionName = "OnButtonClicked";
                    // Holds the invite id as text. OnButtonClicked reads it back from the button
                    // itself.
                    inviteButton.onReleasedEventHandler.Parameter = invite.Id.ToString();
                    inviteButton.onReleasedEventHandler.IncludeParameter = false;
                    inviteButton.Text = invite.Timestamp.ToShortDateString() + " : " + invite.Player.NickName;

                    // Added per button so hover reaches the scroll view.
                    UIForwardEvents forwardEvents = inviteButton.gameObject.AddComponent<UIForwardEvents>();
                    forwardEvents.onHover = true;
                    forwardEvents.target = invitesSlotList.gameObject;
                }
            }
            if (resetPosition)
            {
                invitesSlotList.ResetPosition();
            }
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender != null)
            {
                MenuButton friendButton = sender.GetComponent<MenuButton>();
                if (friendButton != null)
                {
                    int friendId = -1;
                    // An unparsable or unknown id is ignored. InviteGameClick is invoked without a
                    // check, so it needs a subscriber.
                    if (!int.TryParse(friendButton.onReleasedEventHandler.Parameter, out friendId))
                    {
                        return;
                    }
                    GameRequest requestData = GetInvite(friendId);
                    if (requestData == null)
                    {
                        return;
                    }
                    InviteGameClick.Invoke(requestData);
                }
            }
        }
    }
}
