using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// One player in a friends, requests or players list. A click calls OnReleased with this
    /// button as sender; FriendId tells the lists which player it is.
    /// </summary>
    public class FriendButton : MonoBehaviour
    {
        [SerializeField]
        private UILabel profileNameLabel;

        public ForwardEvent OnReleased = new ForwardEvent();

        public int FriendId { get; set; }

        public string ProfileName
        {
            get { return profileNameLabel.text; }
            set { profileNameLabel.text = value; }
        }

        private void OnClick()
        {
            if (GUIAudio.Instance != null)
            {
                NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
            }
            OnReleased.Execute(this);
        }
    }
}
