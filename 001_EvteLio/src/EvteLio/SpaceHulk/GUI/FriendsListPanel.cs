using EvteLio.SpaceHulk.Multiplayer;
using dk.evtelio.sh.data;
using UnityEngine;
using EvteLio.Helpers;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Lists mpData.Buddies, one FriendButton per friend. Releasing one raises FriendClick with
    /// that player.
    /// </summary>
    public class FriendsListPanel : MonoBehaviour
    {
        public delegate void FriendClickDelegate(PlayerData friendData);
        public event FriendClickDelegate FriendClick;
        [SerializeField]
        private UIScrollView friendsList;
        [SerializeField]
        private FriendButton friendButtonPrefab;

        /// <summary>
        /// Stays false until Start, and until then rebuilds never reset the scroll position.
        /// </summary>
        private bool started = false;

        void Start()
        {
            started = true;
            UpdateList(true);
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
            if (friendsList.transform.childCount == 0)
            {
                resetPosition = true;
            }
            // Overrides the empty-list reset above, so nothing scrolls before Start.
            if (!started)
            {
                resetPosition = false;
            }
            TransformHelper.DestroyAllChildren(friendsList.transform);
            if (mpData == null) return;
            int i = 0;
            foreach (PlayerData playerData in mpData.Buddies)
            {
                FriendButton friendButton = NGUITools.AddChild(friendsList.gameObject, friendButtonPrefab.gameObject).GetComponent<FriendButton>();

                friendButton.gameObject.SetActive(true);
                friendButton.OnReleased.Target = gameObject;
                friendButton.OnReleased.FunctionName = "OnButtonClicked";
                friendButton.OnReleased.Parameter = string.Empty;
                friendButton.OnReleased.IncludeParameter = false;
                // Here FriendId is the player id, resolved through GetFriend on click.
                friendButton.FriendId = playerData.Id;
                friendButton.ProfileName = playerData.NickName;

                UIForwardEvents forwardEvents = friendButton.GetComponent<UIForwardEvents>();
                forwardEvents.target = friendsList.gameObject;
                
                // Rows are 40 units apart: i = 2 gives y = -80.
                friendButton.transform.localPosition = new Vector3(0, -40 * i, -1);
                i++;
            }
            if (resetPosition)
            {
                friendsList.ResetPosition();
            }
        }
        /// <summary>
        /// A click is ignored when nothing subscribes to FriendClick.
        /// </summary>
        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (sender != null)
            {
                FriendButton friendButton = sender.GetComponent<FriendButton>();
                if (friendButton != null && FriendClick != null)
                {
                    FriendClick(mpData.GetFriend(friendButton.FriendId));
                }
            }
        }

    }
}
