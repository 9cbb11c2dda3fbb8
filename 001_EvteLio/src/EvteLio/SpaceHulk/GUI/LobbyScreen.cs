/*
 * Runs the multiplayer lobby: three columns of panels (game lists, detail views, player lists),
 * each showing one panel at a time, plus the lobby chat. OnShowHandler resets the columns and
 * then, based on login and network state, starts a logout/id request, joins the lobby, or just
 * refreshes the lists. JoinLobbyRequestDone attaches the LobbyManager and panel event handlers and
 * subscribes to the multiplayer message queue. RemoveAllCallbacks undoes that setup, and it is
 * called before every path that leaves the lobby: briefing, direct game join, back to menu,
 * connection loss, logout and re-login. User-slot data from the server is passed to the list
 * panels after invites for unavailable missions are declined.
 */
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using Sfs2X.Entities;
using Sfs2X.Requests;
using System;
using System.Collections.Generic;
using GarroTix.Core;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
	
	/// <summary>
	/// Implements IMessageSubscriber so the message broker can deliver multiplayer queue messages
	/// to OnMessage.
	/// </summary>
	public class LobbyScreen : GUIScreen, IMessageSubscriber {
		
		//data
		[SerializeField] PlayersListPanel playersListPanel;

		//left column
		[SerializeField] PendingGamesPanel pendingGamesPanel;
		[SerializeField] CurrentGamesListPanel currentGamesPanel;

		[SerializeField] FriendsListPanel friendsListPanel;
		[SerializeField] FriendRequestsList friendRequestsList;
		[SerializeField] InvitesPanel invitesPanel;

		//middle panel
		[SerializeField] LobbyChatPanel chatPanel;
		[SerializeField] CreateCoopGamePanel coopGamePanel;
		[SerializeField] CurrentGameInfoPanel currentGameInfoPanel;
		[SerializeField] InviteInfoPanel inviteInfoPanel;
		[SerializeField] FriendInfoPanel friendInfoPanel;
		[SerializeField] AddFriendInfoPanel addFriendInfoPanel;
		[SerializeField] AccountPanels accountPanels;

		//left panel detail buttons
		[SerializeField] MenuButton currentGameButton;
		[SerializeField] MenuButton invitesButton;

		[SerializeField] Checkbox friendGameButton;
		[SerializeField] Checkbox vsGameButton;
		[SerializeField] Checkbox coOpGameButton;
		//screens
		[SerializeField] CreateGameScreen createGameScreen;

		/// <summary>
		/// Chat history owned by this screen. OnShowHandler gives it to the chat panel, and
		/// HandleRoomJoinResult gives it to the create-game screen, so lines written there land
		/// here too. RemoveAllCallbacks does not clear it.
		/// </summary>
		List<string> lobbyRoomChatLines = new List<string>();
		/// <summary>
		/// Replaced by the lobby room's user list on join or show, then kept current by
		/// HandleRoomUserChange; cleared by RemoveAllCallbacks.
		/// </summary>
		List<User> lobbyRoomUsers = new List<User>();

		/// <summary>
		/// Set when a list click opens a detail panel in the middle column. The next
		/// OnButtonClicked call returns that column to chat after handling its button.
		/// </summary>
		private bool resetOnButtonPress = false;
		/// <summary>
		/// Latest user-slot data from HandleGetUserSlots; null after RemoveAllCallbacks until the
		/// next reply arrives.
		/// </summary>
		private MultiplayerData mpData;

		/// <summary>
		/// Runs the lobby keep-alive every frame while this screen's object is active.
		/// </summary>
		void Update() {
			LobbyManagerUtils.KeepAliveUpdate();
		}

		void ClearScreen() {
			chatPanel.ClearChat();
		}

		/// <summary>
		/// Ids of zero or below are ignored before the waiting state is set, so the menu never
		/// waits on a join request that was never sent.
		/// </summary>
		void JoinMatchGame(int roomId) {
			if (roomId <= 0)
				return;
			MultiplayerMenuManager.Instance.SetWaitingState();
			LobbyManagerUtils.JoinMatchRoom(roomId);
		}

		/// <summary>
		/// Activates only the panel whose object matches the argument, so an unmatched object hides
		/// all three. The button of the panel being shown is relabelled "pending games", so a
		/// second press of that button toggles back. For example, showing current games sets
		/// currentGameButton to the pending label and resets invitesButton to its invites label.
		/// </summary>
		private void SelectLeftPanel(GameObject gameObject) {
			pendingGamesPanel.gameObject.SetActive(pendingGamesPanel.gameObject == gameObject);
			currentGamesPanel.gameObject.SetActive(currentGamesPanel.gameObject == gameObject);
			invitesPanel.gameObject.SetActive(invitesPanel.gameObject == gameObject);

			currentGameButton.Text = (currentGamesPanel.gameObject == gameObject) ? Localizer.GetText("MENU_TEXT_MP_PENDINGGAMES") : Localizer.GetText("MENU_TEXT_MP_CURRENTGAMES");
			invitesButton.Text = (invitesPanel.gameObject == gameObject) ? Localizer.GetText("MENU_TEXT_MP_PENDINGGAMES") : Localizer.GetText("MENU_BUTTON_MP_INVITES");
		}

		/// <summary>
		/// Same one-of-N rule as SelectLeftPanel, applied to the seven middle panels.
		/// </summary>
		private void SelectMiddlePanel(GameObject gameObject) {
			chatPanel.gameObject.SetActive(chatPanel.gameObject == gameObject);
			coopGamePanel.gameObject.SetActive(coopGamePanel.gameObject == gameObject);
			inviteInfoPanel.gameObject.SetActive(inviteInfoPanel.gameObject == gameObject);
			currentGameInfoPanel.gameObject.SetActive(currentGameInfoPanel.gameObject == gameObject);
			friendInfoPanel.gameObject.SetActive(friendInfoPanel.gameObject == gameObject);
			accountPanels.gameObject.SetActive(accountPanels.gameObject == gameObject);
			addFriendInfoPanel.gameObject.SetActive(addFriendInfoPanel.gameObject == gameObject);
		}

		/// <summary>
		/// One-of-three selection for the right column.
		/// </summary>
		private void SelectRightPanel(GameObject gameObject) {
			playersListPanel.gameObject.SetActive(playersListPanel.gameObject == gameObject);
			friendsListPanel.gameObject.SetActive(friendsListPanel.gameObject == gameObject);
			friendRequestsList.gameObject.SetActive(friendRequestsList.gameObject == gameObject);
		}

		/// <summary>
		/// Checks at most one filter checkbox; None unchecks all three. The filter is stored on the
		/// pending panel, and callers refresh that list afterwards.
		/// </summary>
		private void SelectFilterButton(PendingGamesFilter filter) {
			friendGameButton.Checked = filter == PendingGamesFilter.Friends;
			vsGameButton.Checked = filter == PendingGamesFilter.Vs;
			coOpGameButton.Checked = filter == PendingGamesFilter.Coop;

			pendingGamesPanel.PendingGamesFilter = filter;
		}

		//properties
		public MultiplayerData MPData { get { return this.mpData; } }

		//events
		public void JoinLobbyRequestDone() {
			// Attaches handlers with +=, so calling this twice without RemoveAllCallbacks in
			// between would attach every handler twice and run each event twice.
			NetworkNotification.HideCurrent();

			chatPanel.OnInputSubmit = HandleChatSubmit;
			
			// Seeds the local user list from the lobby room; HandleRoomUserChange keeps it current
			// from here on.
			this.lobbyRoomUsers = LobbyManagerUtils.MainLobbyRoom.UserList;
			playersListPanel.UpdateList(lobbyRoomUsers);

			pendingGamesPanel.UpdateList(true);
			
			// The detail panels get a back-reference so they can call this screen's public methods
			// such as JoinMatchGame or ResetMiddlePanel.
			accountPanels.LobbyScreen = this;
			currentGameInfoPanel.LobbyScreen = this;
			inviteInfoPanel.LobbyScreen = this;
			friendInfoPanel.LobbyScreen = this;
			addFriendInfoPanel.LobbyScreen = this;

			LobbyManager.Instance.RoomUserChange += HandleRoomUserChange;
			LobbyManager.Instance.LobbyMessage += HandleLobbyMessage;
			LobbyManager.Instance.RoomUserCountChange += HandleRoomUserCountChange;
			LobbyManager.Instance.RoomCreateResult += HandleRoomCreateResult;
			LobbyManager.Instance.RoomJoinResult += HandleRoomJoinResult;
			LobbyManager.Instance.ConnectionLost += HandleConnectionLost;
			LobbyManager.Instance.RoomRemove += HandleRoomRemove;
			LobbyManager.Instance.KickedMatchRoom += HandleKickedMatchRoom;
			LobbyManager.Instance.GetUserSlots += HandleGetUserSlots;
			LobbyManager.Instance.LoginSuccess += HandleLoginSuccess;
			LobbyManager.Instance.CreateAccountSuccess += HandleCreateAccountSuccess;
			LobbyManager.Instance.SyncFromCloud += HandleSyncFromCloud;
			LobbyManager.Instance.SyncToCloud += HandleSyncToCloud;
			pendingGamesPanel.PendingGameClick += HandlePendingGameClick;
			currentGamesPanel.CurrentGameClick += HandleCurrentGameClick;
			invitesPanel.InviteGameClick += HandleInviteGameClick;
			friendsListPanel.FriendClick += HandleFriendClick;
			friendRequestsList.FriendRequestClick += HandleFriendRequestClick;
			playersListPanel.PlayerListClick += HandlePlayerListClick;

			// refresh user slots info
			LobbyManagerUtils.GetUserSlots();
			// subscribe to multiplayer messages
			var messages = new List<int>() { 
				(int)MultiplayerMessages.NotificationReceived,
			    (int)MultiplayerMessages.LoginResult,
			    (int)MultiplayerMessages.CreateAccountResult
			};
			// Subscribes to three message ids, but OnMessage acts only on NotificationReceived.
			MessageBroker.Instance.AddSubscriber(CombatViewQueues.MultiplayerQueue, this, messages);
		}

		/// <summary>
		/// Detaches the panel click handlers directly and leaves the lobby events to
		/// LobbyManager.RemoveCallbacks. It then leaves the broker and drops the slot data and user
		/// list, while the chat lines are kept.
		/// </summary>
		public void RemoveAllCallbacks() {
			pendingGamesPanel.PendingGameClick -= HandlePendingGameClick;
			currentGamesPanel.CurrentGameClick -= HandleCurrentGameClick;
			invitesPanel.InviteGameClick -= HandleInviteGameClick;
			friendsListPanel.FriendClick -= HandleFriendClick;
			friendRequestsList.FriendRequestClick -= HandleFriendRequestClick;
			playersListPanel.PlayerListClick -= HandlePlayerListClick;
			
			LobbyManager.Instance.RemoveCallbacks();
			// unsubscribe from multiplayer messages
			MessageBroker.Instance.RemoveSubscriber(this);

			mpData = null;
			lobbyRoomUsers.Clear();
		}

		/// <summary>
		/// Picks the chat colour by priority. Own messages get the localized "me" label and the Me
		/// colour. A null room means a private message. A room other than the lobby means a match
		/// message, and anything else is a lobby opponent.
		/// </summary>
		public static string GetMsgNicknameColor(User sender, Room room, out LobbyChatPanel.ChatColors color) {
			string username = LobbyManagerUtils.GetUserNickname(sender);
			color = LobbyChatPanel.ChatColors.Opponent;
			if (sender.IsItMe) {
				username = Localizer.GetText("GAME_TEXT_BATTLELOG_ME");
				color = LobbyChatPanel.ChatColors.Me;
			} else if (room == null) {
				color = LobbyChatPanel.ChatColors.OpponentPrivate;
			} else if (room.Name != LobbyManager.LobbyRoom) {
				color = LobbyChatPanel.ChatColors.OpponentMatch;
			}
			return username;
		}

		/// <summary>
		/// Public way for detail panels to return the middle column to chat; it also clears the
		/// pending reset so the next button press is not affected.
		/// </summary>
		public void ResetMiddlePanel() {
			resetOnButtonPress = false;
			SelectMiddlePanel(chatPanel.gameObject);
		}

		// join to match from invite click
		public void JoinMatchGame(GameRequest inviteData) {
			// Clears the reset flag so the next button press doesn't override the join flow;
			// invites with a room id of zero or below are ignored by the overload.
			resetOnButtonPress = false;
			JoinMatchGame(inviteData.RoomId);
		}

		/// <summary>
		/// Handlers are detached before the lobby is left, and GameStartData carries the game, this
		/// screen and its mission (as level name) to the briefing. Every menu screen is then hidden
		/// and the briefing runs.
		/// </summary>
		public void StartMPBriefing(GameData multiplayerGame) {
			createGameScreen.Hide();
			RemoveAllCallbacks();

			MultiplayerManager.Instance.ExitLobby();

			GameStartData.MPGame = multiplayerGame;
			GameStartData.MPScreen = this;
			GameStartData.LevelName = multiplayerGame.Mission;

			Hide();
			ScreenReferences.Instance.MultiPlayerScreen.Hide();
			ScreenReferences.Instance.CampaignScreen.Hide();
			ScreenReferences.Instance.MPCampaignScreen.Hide();
			ScreenReferences.Instance.BriefingScreen.Show();
			ScreenReferences.Instance.BriefingScreen.RunBriefing();
		}

		/// <summary>
		/// Same hand-off as StartMPBriefing but without a briefing: the briefing screen is hidden
		/// too, and the game is joined directly. Unlike StartMPBriefing, createGameScreen is not
		/// hidden here.
		/// </summary>
		public void JoinMultiplayerGame(GameData multiplayerGame) {
			RemoveAllCallbacks();

			MultiplayerManager.Instance.ExitLobby();

			GameStartData.MPGame = multiplayerGame;
			GameStartData.MPScreen = this;
			GameStartData.LevelName = multiplayerGame.Mission;

			Hide();
			ScreenReferences.Instance.MultiPlayerScreen.Hide();
			ScreenReferences.Instance.CampaignScreen.Hide();
			ScreenReferences.Instance.MPCampaignScreen.Hide();
			ScreenReferences.Instance.BriefingScreen.Hide();

			MultiplayerManager.Instance.JoinGame(multiplayerGame);
		}

		/// <summary>
		/// Resets the columns to chat, pending games and players, with no filter. Then it branches
		/// on state. An empty user name takes the logout path, which requests a new id. A Ready
		/// state clears chat, joins the lobby and resets the keep-alive timer. A state already in
		/// the lobby only refreshes the lists. Any other state stops after the panel reset.
		/// </summary>
		protected override void OnShowHandler() {
			this.resetOnButtonPress = false;
			this.chatPanel.ChatLines = lobbyRoomChatLines;

			this.SelectMiddlePanel(this.chatPanel.gameObject);
			this.SelectLeftPanel(this.pendingGamesPanel.gameObject);
			this.SelectRightPanel(this.playersListPanel.gameObject);
			this.SelectFilterButton(PendingGamesFilter.None);

			//if not loged in -> goto login
			if (PlayerProfile.Instance.NetworkData.UserName == string.Empty) {
				MultiplayerMenuManager.Instance.SetCurrentScreen(this);
				HandleLogout();
			} else if (MultiplayerManager.Instance.State == NetworkStates.Ready) {
				this.ClearScreen();
				MultiplayerMenuManager.Instance.JoinLobby(this);
				LobbyManagerUtils.KeepAliveTimerReset();
			} else if (MultiplayerManager.Instance.State == NetworkStates.Lobby) {
				this.lobbyRoomUsers = LobbyManagerUtils.MainLobbyRoom.UserList;
				playersListPanel.UpdateList(lobbyRoomUsers);
				pendingGamesPanel.UpdateList(true);
			}
		}

		void OnButtonClicked(MonoBehaviour sender) {
			// Buttons are dispatched by their GameObject name, so renaming an object in the scene
			// silently disables its case. Back first returns a non-chat middle panel to chat; a
			// press from chat leaves the lobby for the main menu.
			if (sender.name == "BackButton") {
				if (!chatPanel.gameObject.activeSelf) {
					SelectMiddlePanel(chatPanel.gameObject);
				} else {
					this.RemoveAllCallbacks();

					MultiplayerManager.Instance.ExitLobby();
					MultiplayerMenuManager.Instance.BackToMainMenu();
				}
			} else if (sender.name == "CreateGame") {
				SelectMiddlePanel(coopGamePanel.gameObject);
			} else if (sender.name == "FindGame") {
			} else if (sender.name == "CreateNewGame") {
				// Reads the settings from the create panel; the outcome arrives asynchronously in
				// HandleRoomCreateResult.
				MultiplayerMenuManager.Instance.SetWaitingState();
				bool open = coopGamePanel.IsOpen;
				bool pvp = coopGamePanel.IsVS;
				int chapter = coopGamePanel.Chapter;
				int revokeTimeout = coopGamePanel.RevokeTimeout;

				LobbyManagerUtils.CreateMatchGame(open, pvp, chapter, revokeTimeout);
			} else if (sender.name == "CancelNewGame") {
				SelectMiddlePanel(chatPanel.gameObject);
			} else if (sender.name == "CurrentGame") {
				// Toggles: pressed while current games are shown, it returns to pending games.
				SelectLeftPanel(currentGamesPanel.gameObject.activeSelf ? pendingGamesPanel.gameObject : currentGamesPanel.gameObject);
			} else if (sender.name == "Invites") {
				SelectLeftPanel(invitesPanel.gameObject.activeSelf ? pendingGamesPanel.gameObject : invitesPanel.gameObject);
			} else if (sender.name == "FriendGame") {
				// Reads the checkbox state after the click, so unchecking gives None;
				// SelectFilterButton also unchecks the other two filters.
				SelectFilterButton(friendGameButton.Checked ? PendingGamesFilter.Friends : PendingGamesFilter.None);
				pendingGamesPanel.UpdateList(true);
			} else if (sender.name == "VSGame") {
				SelectFilterButton(vsGameButton.Checked ? PendingGamesFilter.Vs : PendingGamesFilter.None);
				pendingGamesPanel.UpdateList(true);
			} else if (sender.name == "CoOpGame") {
				SelectFilterButton(coOpGameButton.Checked ? PendingGamesFilter.Coop : PendingGamesFilter.None);
				pendingGamesPanel.UpdateList(true);
			} else if (sender.name == "AccountButton") {
				SelectMiddlePanel(accountPanels.gameObject);
			} else if (sender.name == "FriendsButton") {
				SelectRightPanel(friendsListPanel.gameObject);
				// the list as the server holds it now: a friend may have removed this player (no notification tells of that)
				LobbyManagerUtils.GetUserSlots();
			} else if (sender.name == "SearchFriendButton") {
				SelectMiddlePanel(addFriendInfoPanel.gameObject);
				addFriendInfoPanel.ShowUser(-1);
			} else if (sender.name == "AddFriendButton") {
				//do nothing
			} else if (sender.name == "PlayersButton") {
				SelectRightPanel(playersListPanel.gameObject);
			} else if (sender.name == "FriendRequestsButton") {
				SelectRightPanel(friendRequestsList.gameObject);
			}
			//-----
			if (resetOnButtonPress) {
				SelectMiddlePanel(chatPanel.gameObject);
				resetOnButtonPress = false;
			}
		}

		void HandleChatSubmit(string msg) {
			// Chat input always goes to the main lobby room as a public message.
			LobbyManagerUtils.SendPublicMessage(msg, null, LobbyManager.Instance.LobbyMainRoom);
		}

		void HandleLobbyMessage(bool isPrivate, User sender, Room room, string msg) {
			// Messages from match rooms are dropped; private messages arrive with a null room and
			// pass through.
			if (room != null && room.Name != LobbyManager.LobbyRoom)
				return;

			LobbyChatPanel.ChatColors color;
			string username = GetMsgNicknameColor(sender, room, out color);

			chatPanel.AddChatLine(lobbyRoomChatLines, msg, username, color);
		}

		void HandleRoomUserChange(bool enterRoom, User user, Room room) {
			string lobbyRoom = LobbyManager.LobbyRoom;
			// When this client leaves a non-lobby room (such as a match room) and the client still
			// holds the lobby room, the lobby is marked joined again and the slots are refreshed.
			if (!enterRoom && user.IsItMe && room.Name != lobbyRoom && SFSManager.SmartFoxClient.RoomManager.ContainsRoom(lobbyRoom)) {
				LobbyManagerUtils.SetLobbyJoined();
				LobbyManagerUtils.GetUserSlots();
			}
			if (room.Name != lobbyRoom)
				return;

			// The Contains checks keep duplicate enter or leave events from adding a user twice or
			// removing a missing one.
			if (enterRoom && !lobbyRoomUsers.Contains(user))
				lobbyRoomUsers.Add(user);
			else if (!enterRoom && lobbyRoomUsers.Contains(user))
				lobbyRoomUsers.Remove(user);

			// While the screen is hidden the list is still updated, but no chat line is written
			// and the panel is not redrawn.
			if (!this.gameObject.activeSelf)
				return;

			// Only other users' arrivals and departures are logged, using the localized entered or
			// left text.
			if (!user.IsItMe) {
				string username = "MENU_TEXT_MP_LOG_USERENTERED";
				if (!enterRoom)
					username = "MENU_TEXT_MP_LOG_USERLEFT";
				chatPanel.AddChatLine(lobbyRoomChatLines, username.GetLocalizedString(), LobbyManagerUtils.GetUserNickname(user), LobbyChatPanel.ChatColors.Lobby);
			}
			playersListPanel.UpdateList(lobbyRoomUsers);
		}

		/// <summary>
		/// Any room's count change refreshes the pending games; the players list is redrawn only
		/// for the lobby room.
		/// </summary>
		void HandleRoomUserCountChange(Room room, int nCount) {
			if (!this.gameObject.activeSelf) {
				return;
			}
			if (room.Name == LobbyManager.LobbyRoom)
				playersListPanel.UpdateList(lobbyRoomUsers);
			pendingGamesPanel.UpdateList(false);
		}

		/// <summary>
		/// On failure the server's error text is shown. On success the room is joined only if this
		/// user owns it, which then leads to HandleRoomJoinResult.
		/// </summary>
		void HandleRoomCreateResult(bool success, Room room, string errorMsg, int errorCode) {
			pendingGamesPanel.UpdateList(false);
            if (!success) {
                NetworkNotification.Show(string.Concat("Could not create Match!\n", errorMsg), true);
            } else if (LobbyManagerUtils.IsMatchRoomOwner(room)) {
                LobbyManagerUtils.JoinMatchRoom(room);
            }
		}

		void HandleRoomRemove(Room room) {
			pendingGamesPanel.UpdateList(false);
		}

		/// <summary>
		/// On success the chat history and room go to the create-game screen, which replaces this
		/// one.
		/// </summary>
		void HandleRoomJoinResult(bool success, Room room, string errorMsg) {
			if (success) {
				NetworkNotification.HideCurrent();
				createGameScreen.LobbyRoomChatLines = lobbyRoomChatLines;
				createGameScreen.SetMatchRoom(room);
				this.Hide();
				createGameScreen.Show();
			} else {
				NetworkNotification.Show("Could not join game!\n", true);
			}
		}

		/// <summary>
		/// The notification's callback returns to the main menu once the player dismisses it.
		/// </summary>
		void HandleConnectionLost(string errorMsg) {
			this.RemoveAllCallbacks();

			MultiplayerManager.Instance.ExitLobby();

			NetworkNotification.Show("MENU_TEXT_MP_MANAGER_CONNECTIONERROR".GetLocalizedString(), true, MultiplayerMenuManager.Instance.BackToMainMenu);
		}

		public void HandleLogout() {
			// Reading stops before the credentials are cleared. The id-success handler is added
			// after RemoveAllCallbacks, so it is in place for the RequestId call that follows.
			NotificationsReader.Instance.StopRead();

			PlayerProfile.Instance.NetworkData.ClearCredentials();

			this.RemoveAllCallbacks();

			MultiplayerManager.Instance.ExitLobby();

			LobbyManager.Instance.IdRequestSuccess += HandleIdRequestSuccess;

			MultiplayerManager.Instance.RequestId(true);
		}

		/// <summary>
		/// A fresh id rejoins the lobby and ends the account panel's wait.
		/// </summary>
		void HandleIdRequestSuccess(string name, string pass, int accountId) {
			MultiplayerManager.Instance.JoinLobby();
			accountPanels.RequestDone();
		}

		void HandleLoginSuccess(int id, string nickName, string userName, string password) {
			// The reader stops before the new credentials are saved and restarts after. The lobby
			// is then exited and rejoined so the session runs under the new account.
			NotificationsReader.Instance.StopRead();
			PlayerProfile.Instance.NetworkData.SaveCredentials(userName, password, nickName, false, id);
			NotificationsReader.Instance.StartRead();

			this.RemoveAllCallbacks();

			MultiplayerManager.Instance.ExitLobby();
			MultiplayerManager.Instance.JoinLobby();

			accountPanels.RequestDone();
		}

		/// <summary>
		/// Same sequence as HandleLoginSuccess, for a newly created account.
		/// </summary>
		void HandleCreateAccountSuccess(int id, string nickName, string userName, string password) {
			NotificationsReader.Instance.StopRead();
			PlayerProfile.Instance.NetworkData.SaveCredentials(userName, password, nickName, false, id);
			NotificationsReader.Instance.StartRead();

			this.RemoveAllCallbacks();

			MultiplayerManager.Instance.ExitLobby();
			MultiplayerManager.Instance.JoinLobby();

			accountPanels.RequestDone();
		}

		/// <summary>
		/// Received cloud data goes to the account panel, which is then told the request finished.
		/// </summary>
		void HandleSyncFromCloud(dk.evtelio.sh.data.CloudData receivedData) {
			accountPanels.Cloud = receivedData;
			accountPanels.RequestDone();
		}

		void HandleSyncToCloud() {
			accountPanels.RequestDone();
		}

		/// <summary>
		/// Clicks while the screen is hidden are ignored.
		/// </summary>
		void HandlePendingGameClick(int roomId) {
			if (!this.gameObject.activeSelf)
				return;
			
			JoinMatchGame(roomId);
		}

		/// <summary>
		/// Detail panels opened from list clicks arm the reset flag; a player-list click
		/// (HandlePlayerListClick) does not.
		/// </summary>
		void HandleCurrentGameClick(GameData gameData) {
			SelectMiddlePanel(currentGameInfoPanel.gameObject);
			currentGameInfoPanel.ShowCurrentGame(gameData);
			resetOnButtonPress = true;
		}

		void HandleInviteGameClick(GameRequest invite) {
			SelectMiddlePanel(inviteInfoPanel.gameObject);
			inviteInfoPanel.ShowInvite(invite);
			resetOnButtonPress = true;
		}

		void HandleFriendClick(PlayerData friendData) {
			SelectMiddlePanel(friendInfoPanel.gameObject);
			friendInfoPanel.ShowFriend(friendData, true);
			resetOnButtonPress = true;
		}

		void HandleFriendRequestClick(PlayerData friendData) {
			SelectMiddlePanel(friendInfoPanel.gameObject);
			friendInfoPanel.ShowFriend(friendData, false);
			resetOnButtonPress = true;
		}

		void HandlePlayerListClick(int userId) {
			SelectMiddlePanel(addFriendInfoPanel.gameObject);
			addFriendInfoPanel.ShowUser(userId);
		}

		void HandleKickedMatchRoom(int sourceRoom, int roomId, int userId) {
			// Only acts when this client is the one kicked and the room id is positive. The room
			// id is remembered so RemoveKickedInvitedRooms can later filter invites.
			if (roomId > 0 && userId == SFSManager.Instance.UserID) {
				LobbyManagerUtils.AddKickedMatchRoomID(roomId);
				chatPanel.AddChatLine(lobbyRoomChatLines, "MENU_TEXT_MP_LOG_USERKICKED".GetLocalizedString(), LobbyManagerUtils.GetUserNickname(SFSManager.SmartFoxClient.MySelf), LobbyChatPanel.ChatColors.Lobby);
			}
		}

		/// <summary>
		/// Walks the invites backwards so RemoveAt doesn't shift unvisited items; invites with a
		/// negative room id are kept unchecked. Example: for [A available, B unavailable], i=1
		/// declines and removes B, and i=0 keeps A. The decline text gets its header once, then one
		/// line per declined invite. The same data object is then shared with all four list panels
		/// before kicked rooms are removed from its invites.
		/// </summary>
		void HandleGetUserSlots(MultiplayerData mpData) {
			string declineReason = string.Empty;
			//declines all invitations, for which campaign is not available
			for (int i = mpData.Invites.Count - 1; i >= 0; i--) {
				if (mpData.Invites[i].RoomId < 0)
					continue;

				if (!PendingGamesPanel.IsMultiplayerMissionAvailable(mpData.Invites[i].DesiredMission)) {
					LobbyManagerUtils.DeclineInvitationRequest(mpData.Invites[i]);

					if (declineReason == string.Empty)
						declineReason = "MENU_TEXT_MP_INVITATION_AUTODECLINED".GetLocalizedString();
					declineReason += "\n" + mpData.Invites[i].Player.NickName + " - " + mpData.Invites[i].DesiredMission + " - " + ChaptersManager.GetChapterTitle((int)mpData.Invites[i].Player.Chapter);
					mpData.Invites.RemoveAt(i);
				}
			}
			//display auto declined
			if (declineReason != string.Empty)
				NetworkNotification.Show(declineReason, true);

			this.mpData = mpData;
			currentGamesPanel.MPData = mpData;
			invitesPanel.MPData = mpData;
			friendsListPanel.MPData = mpData;
			friendRequestsList.MPData = mpData;

			LobbyManagerUtils.RemoveKickedInvitedRooms(mpData.Invites);
		}

		/// <summary>
		/// Ignores other queues; a received notification triggers a user-slot refresh, whose reply
		/// reaches HandleGetUserSlots.
		/// </summary>
		public void OnMessage(string queueName, Message message) {
			if (queueName != CombatViewQueues.MultiplayerQueue)
				return;
			if (message.Is(MultiplayerMessages.NotificationReceived)) {
				LobbyManagerUtils.GetUserSlots();
			}
		}
	}
}
