/*
 * Runs the match-room setup screen where players gather before a multiplayer game: it shows the
 * pending game's settings, four player slots, squad choices, chat and the start/ready button.
 * SetMatchRoom must be called before the screen is enabled, because OnEnable reads matchRoom to
 * fill every view, while OnDisable nulls it and unsubscribes. Server snapshots arrive through
 * HandleMatchRoomUpdate, which replaces matchRoomInfo and reruns the player, team and start-button
 * refreshes. Buttons are routed by sender name through OnButtonClicked to panel switches, kicks,
 * invites and the ready request. Leaving, removal of the room or the local user's exit returns to
 * the lobby screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Game.Model;
using Game.Model.DLC;
using EvteLio.SpaceHulk.Multiplayer;

using GarroTix;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

using Sfs2X.Entities;

using dk.evtelio.sh.data;

namespace EvteLio.SpaceHulk.GUI
{
	public class CreateGameScreen : GUIScreen
	{
		[SerializeField]
		private	LobbyChatPanel			chatPanel;
		[SerializeField]
		private	TeamsPanel				teamsPanel;
		[SerializeField]
		private	MissionsPanel			missionsPanel;
		[SerializeField]
		private	FriendsListPanel		friendListPanel;

		[SerializeField]
		private	UILabel					headerLobbyChat;
		[SerializeField]
		private	UILabel					headerMatchChat;
		[SerializeField]
		private	UILabel					modeLabel;
		[SerializeField]
		private	UILabel					privacyLabel;
		[SerializeField]
		private	UILabel					chapterLabel;
		[SerializeField]
		private	UILabel					campaignLabel;
		[SerializeField]
		private	UILabel					missionLabel;
		[SerializeField]
		private	UILabel					genestealersLabel;
		[SerializeField]
		private	UILabel					squadLabel1;
		[SerializeField]
		private	UILabel					squadLabel2;
		[SerializeField]
		private	UILabel					squadLabel3;
		[SerializeField]
		private	MenuButton				selectMissionButton;
		[SerializeField]
		private	GameObject[]			playerGameObjects;
		[SerializeField]
		private	MenuButton[]			playerSquadButtons;
		[SerializeField]
		private	UILabel[]				playerNameLabels;
		[SerializeField]
		private	MenuButton[]			playerInviteButtons;
		[SerializeField]
		private	Button[]				playerBanButtons;
		[SerializeField]
		private	UISprite[]				playerReadySprites;
		[SerializeField]
		private	MenuButton				startButton;
		
		[SerializeField]
		private	LobbyScreen				lobbyScreen;
		
		/// <summary>
		/// Set by SetMatchRoom and nulled in OnDisable, so each showing needs a new SetMatchRoom
		/// call; every handler returns early while it is null.
		/// </summary>
		private	Room					matchRoom;
		/// <summary>
		/// Latest snapshot from the server; OnEnable swaps in a new instance so slot data from a
		/// previous room is not shown before the first update arrives.
		/// </summary>
		private	MatchRoomInfo			matchRoomInfo;
		private	UnitChapter				selectedChapter;
		
		/// <summary>
		/// True shows the match room's chat, false the lobby chat; it also chooses which room
		/// HandleChatSubmit sends to.
		/// </summary>
		private	bool					matchRoomChat = true;
		/// <summary>
		/// Supplied from outside through LobbyRoomChatLines and set to null in OnDisable, so it
		/// must be supplied again before the next showing.
		/// </summary>
		private	List<string>			lobbyRoomChatLines;
		private	List<string>			matchRoomChatLines = new List<string>();

		/// <summary>
		/// Slot index (1 to 3) picked with an invite button, later passed to
		/// CreateMatchGameInvitation when a friend is clicked; -1 until an invite button is used.
		/// </summary>
		private int selectedPlayerIndex = -1;

		private void OnEnable()
		{
			matchRoomInfo = new MatchRoomInfo();
			
			matchRoomChat = true;
			selectedPlayerIndex = -1;

			friendListPanel.MPData = lobbyScreen.MPData;

			// These refreshes read matchRoom, so they depend on SetMatchRoom having run before
			// activation.
			UpdateGameInfo();
			UpdateTeamInfo();
			UpdatePlayerList();
			UpdateStartButton();
			SetChatPanel( matchRoomChat);
			chatPanel.ClearChat();
			chatPanel.OnInputSubmit = HandleChatSubmit;

			// Each subscription here is removed in OnDisable; adding one without its removal
			// leaves a handler on the singleton after the screen hides.
			LobbyManager.Instance.RoomUserChange +=		HandleRoomUserChange;
			LobbyManager.Instance.RoomRemove +=			HandleRoomRemove;
			LobbyManager.Instance.LobbyMessage +=		HandleLobbyMessage;
			LobbyManager.Instance.MatchRoomUpdate +=		HandleMatchRoomUpdate;
			LobbyManager.Instance.KickedMatchRoom +=		HandleKickedMatchRoom;
			
			teamsPanel.SquadSelect +=		HandleSquadSelect;
			missionsPanel.MissionSelect +=	HandleMissionSelect;
			friendListPanel.FriendClick +=	HandleFriendClick;
			
			// Only the room owner may pick a mission, so the owner opens on the missions panel and
			// everyone else on chat.
			if( LobbyManagerUtils.IsMatchRoomOwner( matchRoom))
			{
				selectMissionButton.State = MenuButton.ButtonState.Active;
				SelectPanel( missionsPanel.gameObject);
			}
			else
			{
				selectMissionButton.State = MenuButton.ButtonState.Inactive;
				SelectPanel( chatPanel.gameObject);
			}
		}
		
		private void OnDisable()
		{
			matchRoom = null;
			lobbyRoomChatLines = null;
			friendListPanel.MPData = null;
			
			LobbyManager.Instance.RoomUserChange -=		HandleRoomUserChange;
			LobbyManager.Instance.RoomRemove -=			HandleRoomRemove;
			LobbyManager.Instance.LobbyMessage -=		HandleLobbyMessage;
			LobbyManager.Instance.MatchRoomUpdate -=		HandleMatchRoomUpdate;
			LobbyManager.Instance.KickedMatchRoom -=		HandleKickedMatchRoom;
			
			teamsPanel.SquadSelect -=		HandleSquadSelect;
			missionsPanel.MissionSelect -=	HandleMissionSelect;
			friendListPanel.FriendClick -=	HandleFriendClick;
		}
		
		/// <summary>
		/// Runs the lobby keep-alive every frame while the screen is active.
		/// </summary>
		private void Update()
		{
			LobbyManagerUtils.KeepAliveUpdate();
		}

		/// <summary>
		/// Fills the four player slots. An occupied slot (PlayerID &gt;= 0) shows the nickname,
		/// with "*" for the owner, the squad, the ready sprite, and a ban button only when the
		/// local user is owner and the slot is someone else. A free slot within range shows
		/// placeholders and, for the owner only, an invite button. Example: squadCount 2 makes
		/// slots 0 to 2 visible and hides slot 3.
		/// </summary>
		private void UpdatePlayerList()
		{
			int ownerId = LobbyManagerUtils.GetMatchRoomOwnerID( matchRoom);
			bool isItMeOwner = LobbyManagerUtils.IsItMe( ownerId);
			bool missionSelected = !string.IsNullOrEmpty( LobbyManagerUtils.GetMatchRoomMissionKey( matchRoom));
			selectMissionButton.State = isItMeOwner ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;

			int squadCount = LobbyManagerUtils.GetMatchRoomSquadCount( matchRoom);

			// The loop is fixed at four, so each UI array needs at least four entries.
			for( int idx = 0; idx < 4; idx++)
			{
				if( matchRoomInfo.PlayerID[idx] >= 0)
				{
					bool isItMe = LobbyManagerUtils.IsItMe( matchRoomInfo.PlayerID[idx]);
					bool isOwner = matchRoomInfo.OwnerID == matchRoomInfo.PlayerID[idx];
					
					// A player can change only their own squad, and only once a mission key is
					// set.
					MenuButton.ButtonState squadButtonState = (isItMe && missionSelected) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
					string playerName = isOwner ? "*" : string.Empty;
					playerName += LobbyManagerUtils.GetUserNickname( matchRoomInfo.PlayerID[idx]);
					playerNameLabels[idx].text			= playerName;
					playerSquadButtons[idx].State		= squadButtonState;
					playerSquadButtons[idx].Text		= GetSquadName( matchRoomInfo.PlayerSquad[idx]);
					playerBanButtons[idx].Visible			= isItMeOwner && !isItMe ? true : false;
					playerReadySprites[idx].enabled	= matchRoomInfo.PlayerReady[idx];
					playerInviteButtons[idx].gameObject.SetActive( false);
				}
				else if( idx < (squadCount + 1))
				{
					playerNameLabels[idx].text			= Localizer.GetText( "MENU_TEXT_MP_EMPTY");
					playerSquadButtons[idx].State		= MenuButton.ButtonState.Inactive;
					playerSquadButtons[idx].Text		= Localizer.GetText( "MENU_TEXT_MP_NONE");
					playerBanButtons[idx].Visible			= false;
					playerReadySprites[idx].enabled	= false;
					playerInviteButtons[idx].gameObject.SetActive( isItMeOwner);
					// A slot that already has an invitation shows its invite button inactive.
					playerInviteButtons[idx].State = matchRoomInfo.HasInvitation( idx) ? MenuButton.ButtonState.Inactive : MenuButton.ButtonState.Active;
				}
				
				// Visibility depends only on the index, so an occupied slot at or past squadCount
				// + 1 is filled but hidden.
				playerGameObjects[idx].SetActive( idx < (squadCount + 1));
			}
		}
		
		private void UpdateGameInfo()
		{
			// Without a pending game the method logs and returns, leaving the labels and
			// selectedChapter from before.
			PendingGame pendingGame = LobbyManagerUtils.GetPendingGame( matchRoom);
			if( pendingGame == null)
			{
				Debug.LogError( "CreateGameScene:UpdateGameInfo => pendingGame is null");
				return;
			}

			missionsPanel.VersusMode = pendingGame.Vs;

			// HandleMissionSelect later reads selectedChapter to look up a mission's squad count.
			selectedChapter	= (UnitChapter)pendingGame.Chapter;
			privacyLabel.text	= pendingGame.Open ? Localizer.GetText( "MENU_LIST_MP_NEWGAME_OPEN") : Localizer.GetText( "MENU_LIST_MP_NEWGAME_FRIEND");
			modeLabel.text		= pendingGame.Vs ? Localizer.GetText( "MENU_LIST_MP_NEWGAME_VERSUS") : Localizer.GetText( "MENU_LIST_MP_NEWGAME_COOP");
			chapterLabel.text	= ChaptersManager.GetChapterTitle( pendingGame.Chapter);
			// The same button reads Start for the owner and Ready for others; both arrive in
			// OnButtonClicked as "StartGame".
			startButton.Text = LobbyManagerUtils.IsMatchRoomOwner( matchRoom) ? Localizer.GetText( "MENU_BUTTON_MP_START") : Localizer.GetText( "MENU_BUTTON_MP_READY");
		}

		/// <summary>
		/// Id 0 is random and 1 is genestealer; 2 to 4 are terminator squads numbered from one,
		/// e.g. 3 formats as squad 2. Any other id gives the none text.
		/// </summary>
		private string GetSquadName( int squadId)
		{
			if( squadId == 0)								return Localizer.GetText( "MENU_TEXT_MP_RANDOM");
			else if( squadId == 1)							return Localizer.GetText( "MENU_TEXT_MP_GENESTEALER");
			else if( squadId >= 2 && squadId <= 4)			return string.Format( Localizer.GetText( "MENU_TEXT_MP_TERMINATOR"), squadId - 1);
			else											return Localizer.GetText( "MENU_TEXT_MP_NONE");
		}

		/// <summary>
		/// Shows the chosen campaign and mission on the labels and the mission button, then the
		/// player holding each squad and which squads the local user may still pick.
		/// </summary>
		private void UpdateTeamInfo()
		{
			string missionKey = LobbyManagerUtils.GetMatchRoomMissionKey( matchRoom);
			campaignLabel.text	= GetCampaignName( missionKey);
			missionLabel.text	= GetMissionName( missionKey);
			
			if( !string.IsNullOrEmpty( missionKey))
			{
				selectMissionButton.Text = campaignLabel.text;
				selectMissionButton.SubText = missionLabel.text;
			}
			else
			{
				selectMissionButton.Text = Localizer.GetText( "MENU_BUTTON_CAMPAIGN_SELECT");
				selectMissionButton.SubText = string.Empty;
			}

			// Squad id to nickname and to user id; if two slots hold the same squad, the later
			// slot overwrites the earlier one.
			Dictionary<int, string> squadNicknames = new Dictionary<int, string>();
			Dictionary<int, int> squadUsers = new Dictionary<int, int>();
			for( int idx = 0; idx < MatchRoomInfo.PlayerCount; idx++)
			{
				if( matchRoomInfo.PlayerID[idx] >= 0)
				{
					squadNicknames[matchRoomInfo.PlayerSquad[idx]] = LobbyManagerUtils.GetUserNickname( matchRoomInfo.PlayerID[idx]);
					squadUsers[matchRoomInfo.PlayerSquad[idx]] = matchRoomInfo.PlayerID[idx];
				}
			}

			int squadCount = LobbyManagerUtils.GetMatchRoomSquadCount( matchRoom);
			// No player on squad 1 means the genestealers are shown as AI-controlled.
			genestealersLabel.text	= squadNicknames.ContainsKey( 1) ? squadNicknames[1] : Localizer.GetText( "MENU_TEXT_MP_GENESTEALERAICONTROLLED");
			squadLabel1.text			= squadNicknames.ContainsKey( 2) ? squadNicknames[2] : string.Empty;
			squadLabel2.text			= squadNicknames.ContainsKey( 3) ? squadNicknames[3] : string.Empty;
			squadLabel3.text			= squadNicknames.ContainsKey( 4) ? squadNicknames[4] : string.Empty;

			int myID = SFSManager.Instance.UserID;
			// A squad stays selectable unless another user holds it, so the user's own squad stays
			// selectable. Because && binds before ||, squads 3 and 4 are also closed when
			// squadCount is below 2 or 3. Example: squadCount 1 with squad 3 free gives
			// squadAvailable2 false.
			bool genestealerAvailable = squadUsers.ContainsKey( 1) && squadUsers[1] != myID ? false : true;
			bool squadAvailable1 = squadUsers.ContainsKey( 2) && squadUsers[2] != myID ? false : true;
			bool squadAvailable2 = squadUsers.ContainsKey( 3) && squadUsers[3] != myID || squadCount < 2 ? false : true;
			bool squadAvailable3 = squadUsers.ContainsKey( 4) && squadUsers[4] != myID || squadCount < 3 ? false : true;
			teamsPanel.SetAvailable( genestealerAvailable, squadAvailable1, squadAvailable2, squadAvailable3);
		}
		
		/// <summary>
		/// The owner gets an active button only when squadCount &gt; 0 and IsMatchRoomReady holds.
		/// For anyone else the button is inactive until a mission is set, shown Selected once that
		/// user is ready, and Active otherwise.
		/// </summary>
		private void UpdateStartButton()
		{
			if( LobbyManagerUtils.IsMatchRoomOwner( matchRoom))
			{
				int squadCount = LobbyManagerUtils.GetMatchRoomSquadCount( matchRoom);
				startButton.State = squadCount > 0 && matchRoomInfo.IsMatchRoomReady( squadCount) ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
			}
			else if( string.IsNullOrEmpty( LobbyManagerUtils.GetMatchRoomMissionKey( matchRoom)))
			{
				startButton.State = MenuButton.ButtonState.Inactive;
			}
			else if( matchRoomInfo.IsPlayerIDReady( SFSManager.Instance.UserID))
			{
				startButton.State = MenuButton.ButtonState.Selected;
			}
			else
			{
				startButton.State = MenuButton.ButtonState.Active;
			}
		}
		
		/// <summary>
		/// The parameter hides the field of the same name; callers pass the field.
		/// </summary>
		private void SetChatPanel( bool matchRoomChat)
		{
			chatPanel.ChatLines = matchRoomChat ? matchRoomChatLines : lobbyRoomChatLines;
			headerLobbyChat.gameObject.SetActive( !matchRoomChat);
			headerMatchChat.gameObject.SetActive( matchRoomChat);
		}
		
		/// <summary>
		/// Exactly the matching panel is activated; passing any other object hides all four.
		/// </summary>
		private void SelectPanel( GameObject panelGameObject)
		{
			chatPanel.gameObject.SetActive( chatPanel.gameObject == panelGameObject);
			teamsPanel.gameObject.SetActive( teamsPanel.gameObject == panelGameObject);
			missionsPanel.gameObject.SetActive( missionsPanel.gameObject == panelGameObject);
			friendListPanel.gameObject.SetActive( friendListPanel.gameObject == panelGameObject);
		}
		
		public List<string> LobbyRoomChatLines
		{
			set { lobbyRoomChatLines = value; }
		}
		
		public void SetMatchRoom( Room matchRoom)
		{
			this.matchRoom = matchRoom;
		}
		
		/// <summary>
		/// A random key gets a fixed label; other keys, null included, go to the mission lookup,
		/// and a missing mission or campaign gives the none text.
		/// </summary>
		public static string GetCampaignName( string missionKey)
		{
			if( missionKey != null && LobbyManagerUtils.IsMissionRandom( missionKey))
			{
				return Localizer.GetText( "MENU_TEXT_CAMPAIGN_SELECT_CAMPAIGN_RANDOMMISSION");
			}
			else
			{
				MissionData mission = MissionController.Instance.GetMission( missionKey);
				return mission != null && mission.Campaign != null ? mission.Campaign.LocalizedCampaignName : Localizer.GetText( "MENU_TEXT_MP_NONE");
			}
		}
		
		public static string GetMissionName( string missionKey)
		{
			// Random missions have no mission name, because the campaign label already carries the
			// random text.
			if( missionKey != null && LobbyManagerUtils.IsMissionRandom( missionKey))
			{
				return string.Empty;
			}
			else
			{
				MissionData mission = MissionController.Instance.GetMission( missionKey);
				return mission != null ? mission.LocalizedName : Localizer.GetText( "MENU_TEXT_MP_NONE");
			}
		}
		
		public void OnButtonClicked( MonoBehaviour sender)
		{
			// Back unwinds one level. In the missions panel outside campaign mode it resets the
			// list. From a panel other than chat or missions it returns to chat. Otherwise it
			// leaves the room and goes back to the lobby.
			if( sender.name == "BackButton")
			{
				if( missionsPanel.gameObject.activeSelf && !missionsPanel.CampaignMode)
				{
					missionsPanel.Reset();
				}
				else if( !chatPanel.gameObject.activeSelf && !missionsPanel.gameObject.activeSelf)
				{
					SelectPanel( chatPanel.gameObject);
				}
				else
				{
					LobbyManagerUtils.LeaveMatchRoom( matchRoom);
					Hide();
					lobbyScreen.Show();
				}
			}
			else if( sender.name == "StartGame")
			{
				bool isMatchRoomOwner = LobbyManagerUtils.IsMatchRoomOwner( matchRoom);
				int squadCount = LobbyManagerUtils.GetMatchRoomSquadCount( matchRoom);
				string missionKey = LobbyManagerUtils.GetMatchRoomMissionKey( matchRoom);
				// The owner may send ready only when the room is ready; other players only once a
				// mission key is set. The ready call carries the banner config and the multiplayer
				// mission keys for the current squad count.
				if( (isMatchRoomOwner && matchRoomInfo.IsMatchRoomReady( squadCount)) || (!isMatchRoomOwner && !string.IsNullOrEmpty( missionKey)))
				{
					string bannerConfig = PlayerProfile.Instance.PersonalBannerConfig;
					List<string> missionKeys = MissionController.Instance.GetMultiplayerMissionKeys( squadCount);
					
					LobbyManagerUtils.SetUserReady( matchRoom, true, bannerConfig, missionKeys.ToArray());
				}
			}
			else if( sender.name == "ChatButton")
			{
				matchRoomChat = !matchRoomChat;
				SetChatPanel( matchRoomChat);
				UICamera.currentTouch.pressed = null;
			}
			else if( sender.name == "MissionButton")
			{
				SelectPanel( missionsPanel.gameObject);
			}
			else if( sender.name == "Player1Button" || sender.name == "Player2Button" || sender.name == "Player3Button" || sender.name == "Player4Button")
			{
				SelectPanel( teamsPanel.gameObject);
			}
			else if( sender.name == "Player2BanButton")
			{
				LobbyManagerUtils.KickUserId( matchRoom, matchRoomInfo.PlayerID[1]);
			}
			else if( sender.name == "Player3BanButton")
			{
				LobbyManagerUtils.KickUserId( matchRoom, matchRoomInfo.PlayerID[2]);
			}
			else if( sender.name == "Player4BanButton")
			{
				LobbyManagerUtils.KickUserId( matchRoom, matchRoomInfo.PlayerID[3]);
			}
			else if( sender.name == "Player2InviteButton")
			{
				SelectPanel( friendListPanel.gameObject);
				// The slot is remembered here and used only when HandleFriendClick fires.
				selectedPlayerIndex = 1;
			}
			else if( sender.name == "Player3InviteButton")
			{
				SelectPanel( friendListPanel.gameObject);
				selectedPlayerIndex = 2;
			}
			else if( sender.name == "Player4InviteButton")
			{
				SelectPanel( friendListPanel.gameObject);
				selectedPlayerIndex = 3;
			}
		}
		
		private void HandleChatSubmit( string msg)
		{
			string	text	= msg;
			// Messages go to whichever chat is shown: the match room or the lobby main room.
			Room	room	= matchRoomChat ? matchRoom : LobbyManager.Instance.LobbyMainRoom;
			
			LobbyManagerUtils.SendPublicMessage( text, null, room);
		}
		
		private void HandleSquadSelect( int squadId)
		{
			LobbyManagerUtils.SetUserSquad( matchRoom, squadId);
			SelectPanel( chatPanel.gameObject);
		}

		private void HandleMissionSelect( string missionKey)
		{
			// Versus rooms always use one squad. Random keys take the count from the key.
			// Otherwise the count comes from the level data for the chapter set in UpdateGameInfo.
			int squadCount = 1;
			if( LobbyManagerUtils.IsMatchRoomVS( matchRoom))
			{
				squadCount = 1;
			}
			else if( LobbyManagerUtils.IsMissionRandom( missionKey))
			{
				squadCount = LobbyManagerUtils.GetMissionRandomSquadCount( missionKey);
			}
			else
			{
				squadCount = LevelStorage.GetSquadCount( missionKey, selectedChapter);
			}
			
			LobbyManagerUtils.SetMatchRoomMissionKey( matchRoom, missionKey, squadCount);
			SelectPanel( chatPanel.gameObject);
		}
		
		/// <summary>
		/// Polls once per frame until the screen reaches State In, then hides it and shows the
		/// lobby; hiding is put off until then.
		/// </summary>
		private IEnumerator QuitAfterShow()
		{
			while( true)
			{
				if( State == ScreenStates.In)
				{
					Hide();
					lobbyScreen.Show();
					yield break;
				}
				yield return null;
			}
		}

		private void HandleFriendClick( PlayerData friendData)
		{
			SelectPanel( chatPanel.gameObject);
			LobbyManagerUtils.CreateMatchGameInvitation( matchRoom, friendData.UserName, selectedPlayerIndex);
		}
		
		private void HandleMatchRoomUpdate( int sourceRoom, MatchRoomInfo matchRoomInfo)
		{
			// Ignores snapshots for other rooms and any that arrive while the screen is inactive.
			if( !gameObject.activeSelf || matchRoom == null || matchRoom.Id != sourceRoom)		return;
			
			this.matchRoomInfo = matchRoomInfo;
			UpdatePlayerList();
			UpdateTeamInfo();
			UpdateStartButton();

			// Once the owner is ready and game data is present, every client in the room moves to
			// the briefing.
			if( matchRoomInfo.IsPlayerIDReady( matchRoomInfo.OwnerID) && matchRoomInfo.GameData != null)
			{
				lobbyScreen.StartMPBriefing( matchRoomInfo.GameData);
			}
		}
		
		private void HandleRoomUserChange( bool enterRoom, User user, Room room)
		{
			if( !gameObject.activeSelf || matchRoom == null || matchRoom != room)		return;
			
			// The local user leaving returns to the lobby. Another user entering or leaving adds a
			// log line and redraws the slots from the current snapshot.
			if( user.IsItMe && !enterRoom)
			{
				StartCoroutine( QuitAfterShow());
			}
			else
			{
				string logMsg = "MENU_TEXT_MP_LOG_USERENTERED";
				if( !enterRoom)
				{
					logMsg = "MENU_TEXT_MP_LOG_USERLEFT";
				}
				chatPanel.AddChatLine( matchRoomChatLines, Localizer.GetText( logMsg), LobbyManagerUtils.GetUserNickname( user), LobbyChatPanel.ChatColors.Lobby);
				
				UpdatePlayerList();
			}
		}

		private void HandleRoomRemove( Room room)
		{
			if( !gameObject.activeSelf || matchRoom == null || matchRoom != room)		return;
			
			// Marks the lobby as joined again before returning there.
			LobbyManagerUtils.SetLobbyJoined();
			Hide();
			lobbyScreen.Show();
		}

		private void HandleLobbyMessage( bool isPrivate, User sender, Room room, string msg)
		{
			if( !gameObject.activeSelf || matchRoom == null)		return;
			
			// A message from another room while lobby chat is shown only refreshes the panel. Any
			// other message, including one from another room while match chat is shown, is added
			// to the match history with its sender colour.
			if( matchRoom != room && !matchRoomChat)
			{
				chatPanel.UpdateChat();
			}
			else
			{
				LobbyChatPanel.ChatColors color;
				string nickname = LobbyScreen.GetMsgNicknameColor( sender, room, out color);
				chatPanel.AddChatLine( matchRoomChatLines, msg, nickname, color);
			}
		}

		private void HandleKickedMatchRoom( int sourceRoom, int roomId, int userId)
		{
			// Kicks of other users are logged to the match chat; a kick of the local user writes
			// nothing here.
			if( roomId > 0 && userId != SFSManager.Instance.UserID)
			{
				chatPanel.AddChatLine( matchRoomChatLines, Localizer.GetText( "MENU_TEXT_MP_LOG_USERKICKED"), LobbyManagerUtils.GetUserNickname( userId), LobbyChatPanel.ChatColors.Lobby);
			}
		}
	}
}
