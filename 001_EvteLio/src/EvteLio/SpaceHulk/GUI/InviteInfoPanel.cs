using dk.evtelio.sh.data;
using UnityEngine;
using EvteLio.SpaceHulk.Multiplayer;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Detail panel for one game invite. Accept joins through LobbyScreen, and reject declines the
    /// invite and resets the middle panel.
    /// </summary>
    public class InviteInfoPanel : MonoBehaviour
    {
        public LobbyScreen LobbyScreen
        {
            private get;
            set;
        }

        [SerializeField]
        private UILabel senderLabel;

        [SerializeField]
        private UILabel missionLabel;

        [SerializeField]
        private UILabel revokeTimeLabel;

        [SerializeField]
        private UILabel receivedLabel;

        private GameRequest inviteData;

        void ClearLabels()
        {
            senderLabel.text = string.Empty;
            missionLabel.text = string.Empty;
            revokeTimeLabel.text = string.Empty;
            receivedLabel.text = string.Empty;
        }

        public int InviteSlotID
        {
            get
            {
                // -1 means no invite is shown.
                if (inviteData == null) return -1;
                return inviteData.Id;
            }
        }

        public void ShowInvite(GameRequest inviteData)
        {
            ClearLabels();
            // Labels are cleared first, and the invite is stored even when null, which leaves the
            // panel blank.
            this.inviteData = inviteData;

            if (inviteData == null)
            {
                return;
            }

            senderLabel.text = inviteData.Player.NickName;
            receivedLabel.text = inviteData.Timestamp.ToShortTimeString() + " " + inviteData.Timestamp.ToShortDateString();
            revokeTimeLabel.text = LobbyManagerUtils.ConvertRevokeTime(inviteData.AutoRevokeMinutes);

            // An empty DesiredMission means a random mission, shown with its localized text.
            if (inviteData.DesiredMission != string.Empty)
            {
                missionLabel.text = inviteData.DesiredMission;
            }
            else
            {
                missionLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_RANDOM");
            }
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            // Buttons are matched by GameObject name, and both actions use the invite last passed
            // to ShowInvite.
            if (sender == null)
            {
                return;
            }

            if (sender.name == "AcceptInvite")
            {
                LobbyScreen.JoinMatchGame(inviteData);
            }
            else if (sender.name == "RejectInvite")
            {
                LobbyManagerUtils.DeclineInvitationRequest(inviteData);
                this.LobbyScreen.ResetMiddlePanel();
            }
        }
    }
}
