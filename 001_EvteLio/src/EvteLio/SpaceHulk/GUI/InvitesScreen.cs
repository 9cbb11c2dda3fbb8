using System.Collections.Generic;
using UnityEngine;
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.Core;
using EvteLio.Helpers;
using dk.evtelio.sh;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;


namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Full-screen invite list with a detail panel. InputState reports whether the screen takes
    /// input; it goes false while a popup, a server call or the briefing start is pending.
    /// </summary>
    public class InvitesScreen : GUIScreen
    {
        [SerializeField]
        private GameObject emptyInvitePanel;

        [SerializeField]
        private GameObject invitePanel;

        [SerializeField]
        private UILabel fromLabel;

        [SerializeField]
        private UILabel missionNameLabel;

        [SerializeField]
        private UILabel receivedDateLabel;

        [SerializeField]
        private UILabel factionLabel;

        [SerializeField]
        private UILabel onlineTypeLabel;

        [SerializeField]
        private GameObject inviteList;

        [SerializeField]
        private GameObject inviteButtonPrefab;

        private MenuButton currentSelectedButton = null;

        private GameRequest data;

        /// <summary>
        /// False until a list has been built, and after each action until a popup finishes or the
        /// list is rebuilt.
        /// </summary>
        private bool inputState = false;

        /// <summary>
        /// Kept so the not-downloaded popup callback knows which campaign's DLC overlay to open.
        /// </summary>
        private CampaignData shopCampaign;

        protected override void OnAwake()
        {
            invitePanel.SetActive(false);
            emptyInvitePanel.SetActive(false);
        }

        private void SwitchSelectedButton(MenuButton newButton)
        {
            if (currentSelectedButton != null) currentSelectedButton.State = MenuButton.ButtonState.Active;
            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        public bool InputState
        {
            get
            {
                return inputState;
            }
        }

        /// <summary>
        /// The detail panel is hidden because the rebuild destroys the selected button. Input is
        /// re-enabled at the end.
        /// </summary>
        public void UpdateInvites()
        {
            NetworkNotification.HideCurrent();
            invitePanel.SetActive(false);



            List<GameRequest> invites = MultiplayerManager.Instance.Data.Invites;
            TransformHelper.DestroyAllChildren(inviteList.transform);



            if (invites.Count > 0)
            {
                emptyInvitePanel.SetActive(false);
            }
            else
            {
                emptyInvitePanel.SetActive(true);
            }

            if (invites.Count > 0)
            {
                int n = 0;
                foreach (GameRequest invite in invites)
                {
                    MenuButton slotButton = NGUITools.AddChild(inviteList, inviteButtonPrefab).GetComponent<MenuButton>();

                    // Rows are 55 units apart: the third invite sits at y = -110.
                    slotButton.transform.localPosition = new Vector3(0f, -55 * n, 0);
                    n++;

                    slotButton.Text = invite.Timestamp.ToShortDateString() + " : " + invite.Player.NickName;
                    slotButton.onReleasedEventHandler.Target = gameObject;

                    // Carries the invite id as text, which OnFriendButtonClicked parses back.
                    slotButton.onReleasedEventHandler.Parameter = string.Empty + invite.Id;
                }
            }

            inputState = true;
        }

        /// <summary>
        /// The game, this screen and the level name are stored in GameStartData before any screen
        /// is hidden. The briefing is shown only after the other menu screens are hidden.
        /// </summary>
        public void StartMPBriefing(GameData multiplayerGame)
        {
            
            inputState = false;

            GameStartData.MPGame = multiplayerGame;
            GameStartData.MPScreen = this;


            GameStartData.LevelName = multiplayerGame.Mission;

            GUIScreenManager.Instance.CreateNewState();

            Hide();

            ScreenReferences.Instance.MultiPlayerScreen.Hide();
            ScreenReferences.Instance.CampaignScreen.Hide();
            ScreenReferences.Instance.MPCampaignScreen.Hide();
            NetworkNotification.HideCurrent(); 
            ScreenReferences.Instance.BriefingScreen.Show();
            ScreenReferences.Instance.BriefingScreen.RunBriefing();
        }

        void OnPopupFinish()
        {
            inputState = true;
        }

        /// <summary>
        /// Re-enables input first. A DlcId of 0 means no DLC id is set, so the error is logged and
        /// no overlay opens.
        /// </summary>
        void OnCampaignNotDownloadedPopupFinish()
        {
            inputState = true;
            if (shopCampaign.DlcId == 0)
            {
                Debug.LogError("Steam DLC id is not specified for campaign: " + shopCampaign.CampaignId);
                return;
            }
            Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay(shopCampaign.DlcId);
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            // The checks run in order: a named mission whose campaign is not in the list, then the
            // slot limit, then accept. Each blocking popup turns input back on when it finishes.
            if (sender.name == "AcceptInviteButton")
            {
                inputState = false;
                // An empty DesiredMission means a random mission and skips the campaign check.
                if (!string.IsNullOrEmpty(data.DesiredMission) && !MultiplayerMenuManager.Instance.CheckMissionInList(data.DesiredMission))
                {
                    MissionData mission = MissionController.Instance.GetMission(data.DesiredMission);
                    shopCampaign = mission.Campaign;
                    MultiplayerMenuManager.Instance.ShowCampaignNotDownloadedMessage(new NetworkNotification.OnContinueDelegate(OnCampaignNotDownloadedPopupFinish), shopCampaign.LocalizedCampaignName);
                    return;
                }

                if (MultiplayerManager.Instance.Data.HasMaxSlots())
                {
                    MultiplayerMenuManager.Instance.ShowMaxSlotsMessage(new NetworkNotification.OnContinueDelegate(OnPopupFinish));
                    return;
                }

                MultiplayerMenuManager.Instance.AcceptInvitation(this, data);
            }
            else if (sender.name == "RejectInviteButton")
            {
                inputState = false;
                MultiplayerMenuManager.Instance.RejectInvitation(this, data);
            }
        }

        public override void Show()
        {
            base.Show();

            // The detail panel is hidden on every show, so no selection carries over.
            IngameGUIManager.SetActive(invitePanel, false);
        }

        private void OnFriendButtonClicked(ForwardEvent.SenderParameters parameters)
        {
            inputState = false;
            data = null;
            List<GameRequest> invites = MultiplayerManager.Instance.Data.Invites;
            // Looks up the invite by the id carried in the button parameter. data stays null if it
            // is gone.
            foreach (GameRequest invite in invites)
            {
                if (invite.Id == DataHelper.ParseInt(parameters.Parameter))
                {
                    data = invite;
                    break;
                }
            }
            SwitchSelectedButton((MenuButton)parameters.Sender);
            if (data != null)
            {
                fromLabel.text = data.FriendData.NickName;
                receivedDateLabel.text = data.Timestamp.ToShortTimeString() + " " + data.Timestamp.ToShortDateString();
                if (data.DesiredMission != string.Empty)
                {
                    missionNameLabel.text = data.DesiredMission;
                }
                else
                {
                    missionNameLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_RANDOM");
                }

                // Replaces the NickName set above, so fromLabel ends up showing the sender's
                // UserName.
                fromLabel.text = data.Player.UserName;

                // Shows the faction opposite the sender's. A sender on Faction1 gives Faction2,
                // and any other faction gives Faction1.
                if (data.Player.Faction != UnitFaction.Faction1)
                {
                    factionLabel.text = SHUnit.GetFactionName(UnitFaction.Faction1);
                } 
                else
                {
                    factionLabel.text = SHUnit.GetFactionName(UnitFaction.Faction2);
                }


                if (data.Online) onlineTypeLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_ALWAYSONLINE");
                else onlineTypeLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_ASYNCRONOUS");

                invitePanel.SetActive(true);
            }
        }

        protected override void OnShowHandler()
        {
            base.OnShowHandler();
            // Input stays off on show until UpdateInvites or a popup callback turns it back on.
            // Slots are refreshed only when the network is Ready.
            inputState = false;
            if (MultiplayerManager.Instance.State == NetworkStates.Ready)
            {
                MultiplayerMenuManager.Instance.RefreshSlots(this, false);
            }
        }
    }
}
