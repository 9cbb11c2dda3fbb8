/*
 * Drives the multiplayer slot menu: it fills a fixed row of slot buttons from the multiplayer
 * manager's pending requests and games, shows details or a new-game panel for the slot the player
 * picks, and starts, joins or revokes games. Clicks arrive in OnButtonClicked and are dispatched
 * by the sender GameObject's name. The three middle panels are toggled so that at most one is
 * shown after each handler runs. inputState is cleared before work is handed to
 * MultiplayerMenuManager or another screen. It is set again when the slots are refilled, a detail
 * panel is filled, or FinishError is called. A FriendData set from outside opens the new-versus
 * panel for that friend once the screen's transition in finishes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using EvteLio.Helpers;
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.Core;
using Game.Model.DLC;

namespace EvteLio.SpaceHulk.GUI
{
	/// <summary>
	/// Only one instance is expected at a time, reachable through Instance while it exists.
	/// </summary>
	public class SelectMultiplayerSlotScreen : GUIScreen
	{
        /// <summary>
        /// Assigned in OnAwake and set back to null in OnDestroy, so it is null whenever no screen
        /// is alive.
        /// </summary>
        public static SelectMultiplayerSlotScreen Instance { get; private set; }

        /// <summary>
        /// Written only by SetMode, which also copies the same value into currentSelectedMode.
        /// </summary>
        public GameType Mode { get; private set; }
		/// <summary>
		/// Slot buttons are named with a digit at character index 4 (for example "Slot3"), and that
		/// digit minus one is the index into this list. UpdateMPSlots fills the list by position,
		/// so requests plus games must not exceed its count; an extra entry throws inside the try
		/// block and ends in the connection-error path.
		/// </summary>
		[SerializeField]
		private List<NetworkSlotButton> slots;
        [SerializeField]
        private GameObject middlePanelExisting;
        [SerializeField]
        private GameObject middlePanelNewVersus;
        [SerializeField]
        private GameObject middlePanelSelectFriend;
        [SerializeField]
        private SwitchBar opponentSwitch;
        [SerializeField]
        private SwitchBar factionSwith;
        [SerializeField]
        private MenuButton selectFriendButton;
        [SerializeField]
        private UILabel newVersusFriendNameLabel;
        [SerializeField]
        private UIInput newFriendEmailInput;
        [SerializeField]
        private MenuButton newVersusCreateButton;
        [SerializeField]
        private GameObject existingFriendsList;
        [SerializeField]
        private MenuButton newGameLogInButton;
        [SerializeField]
        private MenuButton addNewFriendButton;
        [SerializeField]
        private UILabel existingGameSlotLabel;
        [SerializeField]
        private MenuButton existingGameSelectButton;
        /// <summary>
        /// Index 0 is asynchronous play and index 1 is always online, matching the options built in
        /// OnEnable and the test in IsAlwaysOnline.
        /// </summary>
        [SerializeField]
        private SwitchBar onlineTypeSwitcher;
        [SerializeField]
        private UILabel onlineTypeDescription;        

        [SerializeField]
        private AccountScreen accountScreen;
        [SerializeField]
        private GameObject friendButtonPrefab;

        /// <summary>
        /// Read and cleared in OnTransitionInFinishHandler, and also cleared in Hide and
        /// ContinueAfterUpdateError, so a value set here is used at most once.
        /// </summary>
        public PlayerData FriendData { get; set; }
        private GUIScreen currentScreen;
        private NetworkSlotButton currentSelectedButton;

        /// <summary>
        /// Cleared before network or screen hand-offs and set true only after an operation has
        /// completed or a panel is ready.
        /// </summary>
        private bool inputState = false;
        public bool InputState { get { return inputState; } } 

        private GameType currentSelectedMode;
        public GameType CurrentSelectedMode { get { return currentSelectedMode; } }

        /// <summary>
        /// Holds either a username picked from the friend list or an address typed into
        /// newFriendEmailInput; in friend mode a non-empty value is what enables the create button.
        /// </summary>
        private string friendEmail = string.Empty;
        public string FriendEmail { get { return friendEmail; } }

        private MenuButton currentFactionButton;
        /// <summary>
        /// UnitFaction.None stands for the "any" choice on the faction switch; RequestGame passes
        /// this value on.
        /// </summary>
        private UnitFaction selectedFaction;

        protected override void OnAwake()
        {
            SelectMultiplayerSlotScreen.Instance = this;
        }

        /// <summary>
        /// All three middle panels start hidden, and the separate multiplayer campaign screen is
        /// hidden as well.
        /// </summary>
        void Start()
        {
			this.middlePanelExisting.SetActive(false);
            this.middlePanelNewVersus.SetActive(false);
            this.middlePanelSelectFriend.SetActive(false);
            ScreenReferences.Instance.MPCampaignScreen.Hide();
        }

        /// <summary>
        /// Set only when a chosen game's mission is missing from the mission list;
        /// OnCampaignNotDownloadedPopupFinish reads it after the popup closes.
        /// </summary>
        private CampaignData shopCampaign;

       	/// <summary>
       	/// Resets the view to a blank state: panels hidden, every slot marked empty and input off.
       	/// The refresh is requested only when the manager is Ready, so otherwise the slots stay
       	/// empty and input stays disabled until a later update.
       	/// </summary>
       	public void SetMode(GameType mode)
		{			
			this.Mode = mode;

			this.middlePanelExisting.SetActive(false);
            this.middlePanelNewVersus.SetActive(false);
            this.middlePanelSelectFriend.SetActive(false);

			foreach(NetworkSlotButton btn in slots)
			{
				btn.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Empty;
			}

            this.currentSelectedMode = mode;
            this.inputState = false;
            if (MultiplayerManager.Instance.State == NetworkStates.Ready)
            {
                MultiplayerMenuManager.Instance.RefreshSlots(this, false);
            }
		}

        public bool IsAlwaysOnline()
        {
            return this.onlineTypeSwitcher.GetCurrentIndex() == 1;
        }

        public UnitFaction GetSelectedFaction()
        {
            return selectedFaction;
        }

        /// <summary>
        /// Option lists are rebuilt on every enable, so each switch returns to its first entry.
        /// </summary>
        void OnEnable()
        {
            List<string> opponentTypeOptions = new List<string>();
            opponentTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_OPPONENT_RANDOM"));
            opponentTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_OPPONENT_FRIEND"));
            this.opponentSwitch.SetOptions(opponentTypeOptions.ToArray(), 0);

            List<string> factionTypeOptions = new List<string>();
            factionTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_FACTIONS_ANY"));
            factionTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_FACTIONS_TERMINATORS"));
            factionTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_FACTIONS_GENESTEALERS"));
            this.factionSwith.SetOptions(factionTypeOptions.ToArray(), 0);

            List<string> onlineTypeOptions = new List<string>();
            onlineTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_ASYNCRONOUS"));
            onlineTypeOptions.Add(Localizer.GetText("MENU_LIST_MP_SLOTS_ALWAYSONLINE"));
            this.onlineTypeSwitcher.SetOptions(onlineTypeOptions.ToArray(), 0);

            // An anonymous profile gets the login button and a disabled opponent switch, which
            // leaves random opponents as the only choice.
            if (PlayerProfile.Instance.NetworkData.Anonymous)
            {
                IngameGUIManager.SetActive(this.newGameLogInButton.gameObject, true);
                this.opponentSwitch.Active = false;
            }
            else
            {
                IngameGUIManager.SetActive(this.newGameLogInButton.gameObject, false);
                this.opponentSwitch.Active = true;
            }

            // The online type defaults to always online; the handler is called directly so the
            // description text matches the new index.
            this.onlineTypeSwitcher.SetCurrentIndex(1);
            OnOnlineTypeChangeHandler(null);
        }

        /// <summary>
        /// The previously selected button goes back to Active before the new one is marked
        /// Selected; newButton must not be null because its State is set without a check.
        /// </summary>
        private void SwitchSelectedButton(NetworkSlotButton newButton)
        {
            if (currentSelectedButton != null)
            {
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            }

            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

    	/// <summary>
    	/// Clears both the highlight and the remembered button, so the Delete and Play branches
    	/// need a fresh slot click before they can run.
    	/// </summary>
    	private void ResetSlotSelection()
		{
            if (currentSelectedButton != null)
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            currentSelectedButton = null;
            this.middlePanelExisting.SetActive(false);
		}

        /// <summary>
        /// Only re-enables input; panels and selection are left as they are.
        /// </summary>
        public void FinishError()
        {
            this.inputState = true;
        }

        /// <summary>
        /// Rebuilds every slot from the manager's data in three passes. First all slots are reset
        /// to the "create" look, then pending requests fill slots from index 0, and then games
        /// continue from where requests stopped. For example, 2 requests and 1 game give two
        /// Pending slots at 0 and 1, a game at 2 and empty slots after that.
        /// </summary>
        public void UpdateMPSlots()
        {
            try
            {
                NetworkNotification.HideCurrent();

                foreach (NetworkSlotButton slot in this.slots)
                {
                    slot.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Empty;

                    slot.MissionName = Localizer.GetText("MENU_TEXT_MP_MISSIONNAME_CREATE");
                    slot.SetHintText(Localizer.GetText("MENU_HINT_MP_CREATENEWSAVESLOT"));

                    // On iOS the hint set just above is replaced with a platform-specific text.
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        slot.SetHintText(Localizer.GetText("MENU_HINT_MP_IOS_CREATENEWSAVESLOT"));
                    }
                }

                int i = 0;

                //Requests
                List<GameRequest> requests = MultiplayerManager.Instance.Data.Requests;
                foreach (GameRequest request in requests)
                {
                    NetworkSlotButton newSlot = this.slots[i];
                    newSlot.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Pending;

                    // An empty DesiredMission means the request asks for a random mission, so no
                    // mission lookup is made.
                    if (request.DesiredMission != string.Empty)
                    {
                        MissionData mission = MissionController.Instance.GetMission(request.DesiredMission);

                        newSlot.SetHintText(string.Format(
                            Localizer.GetText("MENU_HINT_MP_PLAYMISSIONAS"),
                            mission.LocalizedName,
                            GarroTix.NetworkedCombatSystem.Model.SHUnit.GetFactionName(request.Player.Faction)));

                        newSlot.MissionName = mission.LocalizedName;
                    }
                    else
                    {
                        newSlot.MissionName = Localizer.GetText("MENU_TEXT_MP_MISSIONNAME_RANDOM");
                        newSlot.SetHintText(string.Format(Localizer.GetText("MENU_HINT_MP_PLAYRANDOMMISSIONAS"),
                            GarroTix.NetworkedCombatSystem.Model.SHUnit.GetFactionName(request.Player.Faction)));
                    }

                    newSlot.TurnState = NetworkSlotButton.TurnStates.Empty;

                    // Request timestamps are formatted as stored, while game timestamps below are
                    // converted with ToLocalTime first.
                    newSlot.LastActivity = request.Timestamp.ToShortTimeString() + " " + request.Timestamp.ToShortDateString();

                    // SlotId is later passed to GetRequest or GetGame to find this entry again
                    // when the slot is deleted, played or inspected.
                    newSlot.SlotId = request.Id;

                    if (request.Friend)
                    {
                        newSlot.OtherName = request.FriendData.NickName;
                    }
                    else
                    {
                        newSlot.OtherName = Localizer.GetText("MENU_TEXT_MP_VSRANDOM");
                    }

                    i++;
                }

                //Games
                List<dk.evtelio.sh.data.GameData> games = MultiplayerManager.Instance.Data.Games;
                foreach (dk.evtelio.sh.data.GameData game in games)
                {
                    NetworkSlotButton newSlot = this.slots[i];

                    // Start shows the game as Running with no turn marker. Active also shows
                    // Running, with YourTurn only when the current turn player's Id equals this
                    // account's AccountId. A state other than Start, Active or Finished keeps the
                    // Empty display set in the first pass.
                    if (game.State == MultiplayerGameState.Start ||
                        game.State == MultiplayerGameState.Active)
                    {
                        newSlot.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Running;

                        if (game.State == MultiplayerGameState.Active)
                        {
                            if (game.CurrentTurnPlayer.Id == PlayerProfile.Instance.NetworkData.AccountId)
                            {
                                newSlot.TurnState = NetworkSlotButton.TurnStates.YourTurn;
                            }
                            else
                            {
                                newSlot.TurnState = NetworkSlotButton.TurnStates.OtherTurn;
                            }
                        }
                        else
                        {
                            newSlot.TurnState = NetworkSlotButton.TurnStates.Empty;
                        }
                    }
                    else if (game.State == MultiplayerGameState.Finished)
                    {
                        newSlot.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Finished;
                        newSlot.TurnState = NetworkSlotButton.TurnStates.Empty;
                    }

                    PlayerData myData = game.GetMyParticipant();
                    PlayerData otherData = game.GetOtherParticipant();
                    
                    // Participant state overrides the game state: if this player was auto-revoked
                    // or the other player dropped, the slot shows Finished even while the game is
                    // still Start or Active.
                    if (myData != null && myData.State == ParticipantState.AutoRevoked)
                    {
                        newSlot.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Finished;
                        newSlot.TurnState = NetworkSlotButton.TurnStates.Empty;
                    }
                    else if (otherData != null && otherData.State == ParticipantState.Dropped)
                    {
                        newSlot.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Finished;
                        newSlot.TurnState = NetworkSlotButton.TurnStates.Empty;
                    }

                    MissionData mission = MissionController.Instance.GetMission(game.Mission);
                    newSlot.MissionName = mission.LocalizedName;

                    // The hint is formatted with the mission's localized name and the player's own
                    // faction name, with a separate text used on iOS.
                    string hintDeleteGame = Localizer.GetText("MENU_HINT_MP_CLICKPLAYMISSIONAS");
                    if(Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        hintDeleteGame = Localizer.GetText("MENU_HINT_MP_IOS_CLICKPLAYMISSIONAS");
                    }
                    newSlot.SetHintText(string.Format(hintDeleteGame,
                        mission.LocalizedName,
                        GarroTix.NetworkedCombatSystem.Model.SHUnit.GetFactionName(game.GetMyParticipant().Faction)));

                    DateTime gameTurnDate = game.Timestamp.ToLocalTime();
                    newSlot.LastActivity = gameTurnDate.ToShortTimeString() + " " + gameTurnDate.ToShortDateString();

                    newSlot.SlotId = game.Id;
                    newSlot.OtherName = game.GetOtherParticipant().NickName;

                    i++;
                }

                // The old selection is cleared because the button it pointed to may now hold a
                // different entry; input comes back only when the whole refill succeeds.
                ResetSlotSelection();
                this.inputState = true;
            }
            catch (Exception ex)
            {
                // Any exception in the refill, including a missing mission or an index past the
                // slot list, lands here and sends the player to the error popup.
                Debug.LogError("Exception updating the slots list: " + ex.Message + " " + ex.StackTrace);
                NetworkNotification.Show(Localizer.GetText("MENU_TEXT_MP_MANAGER_CONNECTIONERROR"), true, ContinueAfterUpdateError);
            }

			
		}

        /// <summary>
        /// Runs when the connection-error popup is closed: credentials are wiped and the menu
        /// returns to the main menu, so the player has to log in again.
        /// </summary>
        private void ContinueAfterUpdateError()
        {
            this.inputState = false;
            this.FriendData = null;
            PlayerProfile.Instance.NetworkData.ClearCredentials();

            MultiplayerMenuManager.Instance.BackToMainMenu();
        }

        /// <summary>
        /// The faction sent is whatever OnFactionChangedHandler last stored from the faction
        /// switch.
        /// </summary>
        public void RequestGame(string friendName, string missionName, int revokeMinutes, bool online)
        {
            MultiplayerScreen.Instance.Show();
            this.middlePanelNewVersus.SetActive(false);
            MultiplayerMenuManager.Instance.StartGameRequest(friendName, missionName, selectedFaction, revokeMinutes, online);
        }

		/// <summary>
		/// Input and FriendData are cleared and the menu manager is reset before the base class
		/// hides the screen.
		/// </summary>
		public override void Hide ()
		{
            this.inputState = false;
            this.FriendData = null;

            MultiplayerMenuManager.Instance.Reset();

			base.Hide ();
		}

        protected void OnDestroy()
        {
            SelectMultiplayerSlotScreen.Instance = null;
        }

        /// <summary>
        /// Maps switch index 0, 1 and 2 to None, Faction1 and Faction2; any other index leaves the
        /// previous faction unchanged.
        /// </summary>
        private void OnFactionChangedHandler(MonoBehaviour sender)
        {
            int index = this.factionSwith.GetCurrentIndex();

            if (index == 0)
            {
                selectedFaction = UnitFaction.None;
            }
            else if (index == 1)
            {
                selectedFaction = UnitFaction.Faction1;
            }
            else if (index == 2)
            {
                selectedFaction = UnitFaction.Faction2;
            }            
        }

        /// <summary>
        /// Also sets the campaign screen's MPModeType, which stays in effect when
        /// CreateVersusButton later opens mission selection.
        /// </summary>
        private void OnOpponentChangedHandler(MonoBehaviour sender)
        {
            if (this.opponentSwitch.GetCurrentIndex() == 0)
            {                
                ScreenReferences.Instance.CampaignScreen.MPModeType = CampaignScreen.MPMode.Random;
                this.selectFriendButton.State = MenuButton.ButtonState.Inactive;
                this.newVersusCreateButton.State = MenuButton.ButtonState.Active;
                this.newVersusFriendNameLabel.text = Localizer.GetText("MENU_TEXT_MP_NEWVSRANDOM");
            }
            else
            {                
                ScreenReferences.Instance.CampaignScreen.MPModeType = CampaignScreen.MPMode.Friend;
                this.selectFriendButton.State = MenuButton.ButtonState.Active;
                // In friend mode the create button is enabled only once a friend email or username
                // has been chosen.
                if (this.friendEmail != string.Empty)
                {
                    this.newVersusFriendNameLabel.text = friendEmail;
                    this.newVersusCreateButton.State = MenuButton.ButtonState.Active;
                }
                else
                {
                    this.newVersusFriendNameLabel.text = Localizer.GetText("MENU_TEXT_MP_NEWVSFRIEND");
                    this.newVersusCreateButton.State = MenuButton.ButtonState.Inactive;
                }

            }
        }

        /// <summary>
        /// The parameter's string becomes friendEmail; the friend buttons built in OnButtonClicked
        /// carry each friend's username as their parameter.
        /// </summary>
        private void OnFriendButtonClicked(ForwardEvent.SenderParameters parameter)
        {
            this.middlePanelSelectFriend.SetActive(false);
            this.middlePanelNewVersus.SetActive(true);
            this.friendEmail = parameter.Parameter;
            this.newVersusFriendNameLabel.text = friendEmail;
            this.newVersusCreateButton.State = MenuButton.ButtonState.Active;
        }

        private void OnFriendBackButtonClicked(MonoBehaviour sender)
        {
            this.middlePanelSelectFriend.SetActive(false);
            this.middlePanelNewVersus.SetActive(true);
        }

        /// <summary>
        /// Opens the new-versus panel for an empty slot. selectedFaction is set to None, but the
        /// handler then re-reads the faction switch, so it ends up matching the switch's current
        /// index. A non-null friendData preselects that friend, which also enables the create
        /// button because friendEmail is then non-empty.
        /// </summary>
        private void EmptySlotClicked(PlayerData friendData)
        {
            this.inputState = false;
            this.middlePanelNewVersus.SetActive(true);
            selectedFaction = UnitFaction.None;
            OnFactionChangedHandler(null);

            if(friendData == null)
            {
                this.opponentSwitch.SetCurrentIndex(0);
                OnOpponentChangedHandler(null);
            }
            else
            {
                this.friendEmail = friendData.UserName;
                this.opponentSwitch.SetCurrentIndex(1);
                OnOpponentChangedHandler(null);
            }
            
        }

        /// <summary>
        /// Input comes back first; a DlcId of 0 means the campaign has no store entry, so only an
        /// error is logged and no overlay opens.
        /// </summary>
        private void OnCampaignNotDownloadedPopupFinish()
        {
            this.inputState = true;

            if (this.shopCampaign.DlcId == 0)
            {
                Debug.LogError("Steam DLC id is not specified for campaign: " + this.shopCampaign.CampaignId);
                return;
            }

            DLCSystem.Instance.CallDLCOverlay(this.shopCampaign.DlcId);
        }
        
        /// <summary>
        /// Every click is ignored unless the multiplayer manager is Ready; otherwise the branch is
        /// chosen by the sender GameObject's name.
        /// </summary>
        public void OnButtonClicked(MonoBehaviour sender)
        {
            if (MultiplayerManager.Instance.State != NetworkStates.Ready)
                return;

			if(sender.name == "SelectExistingFriendButton")
			{
                this.middlePanelSelectFriend.SetActive(true);
                this.middlePanelNewVersus.SetActive(false);
                this.newFriendEmailInput.value = string.Empty;
                this.addNewFriendButton.State = MenuButton.ButtonState.Inactive;

                // The friend list is rebuilt from Buddies each time, with earlier buttons
                // destroyed first so none are duplicated.
                TransformHelper.DestroyAllChildren(this.existingFriendsList.transform);

                List<dk.evtelio.sh.data.PlayerData> list = MultiplayerManager.Instance.Data.Buddies;

                if (list.Count > 0)
                {
                    int i = 0;
                    foreach (dk.evtelio.sh.data.PlayerData data in list)
                    {
                        MenuButton button = NGUITools.AddChild(this.existingFriendsList, this.friendButtonPrefab).GetComponent<MenuButton>();
                        // Buttons are stacked 55 units apart downward, so the third friend (i = 2)
                        // sits at y = -110.
                        button.transform.localPosition = new Vector3(0, -55 * i, 0);

                        i++;

                        button.Text = data.UserName + " (" + data.NickName + ")";
                        // The username goes into the button's parameter and this screen's object
                        // is set as the target, which is how OnFriendButtonClicked receives the
                        // chosen name.
                        button.onReleasedEventHandler.Parameter = data.UserName;
                        button.onReleasedEventHandler.Target = this.gameObject;
                    }
                }
			}
			else if(sender.name == "AddNewFriendButton")
			{
                this.middlePanelSelectFriend.SetActive(false);
                this.middlePanelNewVersus.SetActive(true);
                // The typed text is taken as is; the add button that leads here is only enabled
                // while OnInput finds the field to be a valid email.
                this.friendEmail = this.newFriendEmailInput.value;
                this.newVersusFriendNameLabel.text = Localizer.GetText("MENU_TEXT_MP_NEWVSFRIEND_ADDNEW") + ": " + this.friendEmail;
                this.newVersusCreateButton.State = MenuButton.ButtonState.Active;
			}
			else if(sender.name == "CreateVersusButton")
			{                
                // Hides this screen and the multiplayer screen and resets the menu manager before
                // opening mission selection; whether the new game is random or with a friend comes
                // from the MPModeType set earlier.
                GUIScreenManager.Instance.CreateNewState();

                ScreenReferences.Instance.MultiPlayerScreen.Hide();
                middlePanelExisting.SetActive(false);
                middlePanelNewVersus.SetActive(false);
                middlePanelSelectFriend.SetActive(false);
                this.Hide();
                MultiplayerMenuManager.Instance.Reset();

                ScreenReferences.Instance.CampaignScreen.ShowMissionSelection();
                ScreenReferences.Instance.MPCampaignScreen.Show();
			}
			else if(sender.name == "DeleteSelectedSlotButton")
			{
                this.inputState = false;
				// The slot index comes from the fifth character of the selected button's name:
				// "Slot3" parses to 3 and picks slots[2]. This needs a current selection, and only
				// one digit is read.
				int slotNumber = DataHelper.ParseInt(this.currentSelectedButton.name.Substring(4, 1));
				NetworkSlotButton selectedSlotButton = slots[slotNumber - 1];

                // Pending slots revoke the request, while Running and Finished slots revoke the
                // game; an Empty slot matches neither branch and leaves input disabled.
                if (selectedSlotButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Pending)
                {
                    GameRequest request = MultiplayerManager.Instance.Data.GetRequest(selectedSlotButton.SlotId);
                    MultiplayerMenuManager.Instance.RevokeRequest(request);
                }
                else if (selectedSlotButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Finished ||
                    selectedSlotButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Running)
                {
                    GameData game = MultiplayerManager.Instance.Data.GetGame(selectedSlotButton.SlotId);
                    MultiplayerMenuManager.Instance.RevokeGame(game);                    
                }
			}
			else if(sender.name == "PlaySelectedSlotButton")
			{
                this.inputState = false;
				int slotNumber = DataHelper.ParseInt(this.currentSelectedButton.name.Substring(4, 1));
				NetworkSlotButton selectedSlotButton = slots[slotNumber - 1];

                // A pending request cannot be played, so the selection is dropped and input is
                // turned back on.
                if (selectedSlotButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Pending)
                {
                    this.ResetSlotSelection();
                    this.inputState = true;
                }
                else
                {
                    GameData game = MultiplayerManager.Instance.Data.GetGame(selectedSlotButton.SlotId);

                    //Check mission exists
                    if (!MultiplayerMenuManager.Instance.CheckMissionInList(game.Mission))
                    {
                        MissionData missionData = MissionController.Instance.GetMission(game.Mission);
                        this.shopCampaign = missionData.Campaign;
                        MultiplayerMenuManager.Instance.ShowCampaignNotDownloadedMessage(OnCampaignNotDownloadedPopupFinish, shopCampaign.LocalizedCampaignName);
                        return;
                    }
                    else
                    {
                        //This is new game
                        if (!game.GetMyParticipant().Touched)
                        {
                            MultiplayerMenuManager.Instance.SetWaitingState();
                            this.StartMPBriefing(game);
                        }
                        else
                        {
                            MultiplayerMenuManager.Instance.JoinGame(this, game);
                        }
                    }
                }
			}

			else if(sender.name.StartsWith("Slot"))
			{
                // A slot click starts by hiding all panels and enables the select button; the
                // Pending branch turns that button off again.
                this.middlePanelExisting.SetActive(false);
                this.middlePanelNewVersus.SetActive(false);
                this.middlePanelSelectFriend.SetActive(false);

				SwitchSelectedButton((NetworkSlotButton)sender);
                this.existingGameSelectButton.State = MenuButton.ButtonState.Active;

                if (currentSelectedButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Empty)
                {
                    this.EmptySlotClicked(null);
                }
                else if (currentSelectedButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Running ||
                            currentSelectedButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Finished)
                {
                    // Reads the same fifth-character slot digit as the Delete and Play branches,
                    // this time from the clicked sender's name.
                    int slotNumber = DataHelper.ParseInt(sender.name.Substring(4, 1));
                    NetworkSlotButton selectedSlotButton = slots[slotNumber - 1];

                    GameData game = MultiplayerManager.Instance.Data.GetGame(selectedSlotButton.SlotId);

                    // Shows the raw mission value rather than a localized name. Faction1 is listed
                    // under the terminators label, so the player's own faction decides which row
                    // says "you".
                    this.existingGameSlotLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_MISSION") + ": " + game.Mission + "\n";

                    if(game.GetMyParticipant().Faction == UnitFaction.Faction1)
                    {
                        this.existingGameSlotLabel.text +=
                            (Localizer.GetText("MENU_TEXT_MP_SLOT_TERMINATORS") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_YOU") + "\n");

                        this.existingGameSlotLabel.text +=
                        (Localizer.GetText("MENU_TEXT_MP_SLOT_GENESTEALERS") + ": " + game.GetOtherParticipant().NickName + "\n");

                        // The turn line compares CurrentTurnPlayer by reference with the other
                        // participant; if they are not the same object, the line names the
                        // player's own side.
                        if (game.CurrentTurnPlayer == game.GetOtherParticipant())
                        {
                            this.existingGameSlotLabel.text +=
                            (Localizer.GetText("MENU_TEXT_MP_SLOT_CURRENTTURN") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_GENESTEALERS") + "\n");
                        }
                        else
                        {
                            this.existingGameSlotLabel.text +=
                            (Localizer.GetText("MENU_TEXT_MP_SLOT_CURRENTTURN") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_TERMINATORS") + "\n");
                        }
                    }
                    else
                    {
                        this.existingGameSlotLabel.text +=
                        (Localizer.GetText("MENU_TEXT_MP_SLOT_TERMINATORS") + ": " + game.GetOtherParticipant().NickName + "\n");

                        this.existingGameSlotLabel.text +=
                            (Localizer.GetText("MENU_TEXT_MP_SLOT_GENESTEALERS") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_YOU") + "\n");

                        if (game.CurrentTurnPlayer == game.GetOtherParticipant())
                        {
                            this.existingGameSlotLabel.text +=
                            (Localizer.GetText("MENU_TEXT_MP_SLOT_CURRENTTURN") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_TERMINATORS") + "\n");
                        }
                        else
                        {
                            this.existingGameSlotLabel.text +=
                            (Localizer.GetText("MENU_TEXT_MP_SLOT_CURRENTTURN") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_GENESTEALERS") + "\n");
                        }
                    }

                    if (game.Online)
                    {
                        this.existingGameSlotLabel.text +=
                        ("\n" + Localizer.GetText("MENU_TEXT_MP_SLOT_ONLINEGAMETYPE") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_ALWAYSONLINE"));                        
                    }
                    else
                    {
                        this.existingGameSlotLabel.text +=
                        ("\n" + Localizer.GetText("MENU_TEXT_MP_SLOT_ONLINEGAMETYPE") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_ASYNCRONOUS"));
                    }

                    // Game times here are shown without the ToLocalTime conversion used in
                    // UpdateMPSlots.
                    this.existingGameSlotLabel.text +=
                                "\n" + Localizer.GetText("MENU_TEXT_MP_SLOT_LASTACTIVITY") + ": " + 
                                    game.Timestamp.ToShortTimeString() + " " + game.Timestamp.ToShortDateString();

                    this.inputState = true;
                    this.middlePanelExisting.SetActive(true);
                }
                else if (currentSelectedButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Pending)
                {
                    int slotNumber = DataHelper.ParseInt(sender.name.Substring(4, 1));
                    NetworkSlotButton selectedSlotButton = slots[slotNumber - 1];

                    GameRequest request = MultiplayerManager.Instance.Data.GetRequest(selectedSlotButton.SlotId);

                    // An empty DesiredMission is shown as a random mission, the same rule
                    // UpdateMPSlots uses.
                    if (request.DesiredMission == string.Empty)
                    {
                        this.existingGameSlotLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_MISSION") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_RANDOM") + "\n";
                    }
                    else
                    {
                        this.existingGameSlotLabel.text = Localizer.GetText("MENU_TEXT_MP_SLOT_MISSION") + ": " + request.DesiredMission + "\n";
                    }

                    this.existingGameSlotLabel.text +=
                        (Localizer.GetText("MENU_TEXT_MP_SLOT_CURRENTSTATUS") + ": " + Localizer.GetText("MENU_TEXT_MP_SLOT_WAITINGFOROTHERPLAYER") + "\n");

                    this.existingGameSlotLabel.text +=
                        "\n" + Localizer.GetText("MENU_TEXT_MP_SLOT_INVITESENT") + ": " + request.Timestamp.ToShortTimeString() + " " + request.Timestamp.ToShortDateString();

                    this.inputState = true;
                    this.middlePanelExisting.SetActive(true);

                    // The select button is disabled because the Play branch does nothing useful
                    // for a pending request.
                    this.existingGameSelectButton.State = MenuButton.ButtonState.Inactive;
                }
                else if (sender.name == "BackButton")
                {
                    this.middlePanelSelectFriend.SetActive(false);
                    this.middlePanelNewVersus.SetActive(true);
                }
			}
            else if (sender.name == "LoginButton")
            {
                // Input stays off while the multiplayer screen switches to its account view for
                // login.
                this.inputState = false;
                ScreenReferences.Instance.MultiPlayerScreen.SwitchToAccountScreen();
            }
		}

        /// <summary>
        /// The game, this screen and the level name are stored in the static GameStartData before
        /// the menus are hidden, so the briefing screen can read them once it is shown and run.
        /// </summary>
        public void StartMPBriefing(dk.evtelio.sh.data.GameData multiplayerGame)
        {
            this.inputState = false;
            GameStartData.MPGame = multiplayerGame;

            GameStartData.MPScreen = this;

            GameStartData.LevelName = multiplayerGame.Mission;

            GUIScreenManager.Instance.CreateNewState();
            this.Hide();
            ScreenReferences.Instance.MultiPlayerScreen.Hide();
            ScreenReferences.Instance.CampaignScreen.Hide();
            ScreenReferences.Instance.MPCampaignScreen.Hide();

            NetworkNotification.HideCurrent();

            ScreenReferences.Instance.BriefingScreen.Show();
            ScreenReferences.Instance.BriefingScreen.RunBriefing();
        }

		/// <summary>
		/// Re-running both handlers keeps selectedFaction, the create button and the campaign
		/// screen's mode in step with the switch positions kept from earlier.
		/// </summary>
		public override void Show ()
		{
            base.Show();

			OnFactionChangedHandler(null);
            OnOpponentChangedHandler(null);
		}

        /// <summary>
        /// A pending FriendData is applied only after the transition in finishes, then cleared so
        /// that it opens the new-versus panel once.
        /// </summary>
        protected override void OnTransitionInFinishHandler()
        {
            base.OnTransitionInFinishHandler();

            if (this.FriendData != null)
            {
                this.EmptySlotClicked(this.FriendData);
                this.FriendData = null;
            }
        }

        /// <summary>
        /// The argument is ignored; the current text of newFriendEmailInput is checked, and the add
        /// button is enabled only while it forms a valid email address.
        /// </summary>
        private void OnInput(string inputText)
        {
            if (RegexUtilities.Instance.IsValidEmail(this.newFriendEmailInput.value))
            {
                addNewFriendButton.State = MenuButton.ButtonState.Active;
            }
            else
            {
                addNewFriendButton.State = MenuButton.ButtonState.Inactive;
            }
        }


        /// <summary>
        /// Submitting the field re-runs the same validation.
        /// </summary>
        private void OnSubmit()
        {
            OnInput(string.Empty);
        }

        /// <summary>
        /// Leaving the field (isSelected false) re-runs the validation so the add button reflects
        /// the final text.
        /// </summary>
        private void OnSelect(bool isSelected)
        {
            if (isSelected == false)
            {
                OnInput(string.Empty);
            }
        }

        /// <summary>
        /// Index 0 shows the play-later description and index 1 the must-be-online description; any
        /// other index leaves the text unchanged.
        /// </summary>
        private void OnOnlineTypeChangeHandler(MonoBehaviour sender)
        {
            if (onlineTypeSwitcher.GetCurrentIndex() == 0)
            {
                this.onlineTypeDescription.text = Localizer.GetText("MENU_TEXT_MP_SLOT_ONLINETYPE_PLAYLATER");
            }
            else if (onlineTypeSwitcher.GetCurrentIndex() == 1)
            {
                this.onlineTypeDescription.text = Localizer.GetText("MENU_TEXT_MP_SLOT_ONLINETYPE_MUSTBEONLINE");
            }
        }
		
	}
}
