// The MainMenu scene's online screens, as the scene file holds them: the main menu's news ticker, the lobby the Multiplayer button opens, with its
// chat panel (scroll view and input), players list (its button template), account panels (login, create account,
// logged in, with their inputs and buttons) and the left, middle and right panel buttons.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>
	/// Builds the main menu's online screens under ui and hands them to menu. The lobby's inner
	/// panels come from ChatPanel, NewGamePanels and LobbyLists, and the last two need the prefabs
	/// holder and the player button template, so both must exist before those calls.
	/// </summary>
	static void OnlineScreens(GameObject ui, MainMenuScreen menu)
	{
		// NotificationsReader stands on its own root object, outside ui and the menu.
		new GameObject("NotificationsReader", typeof(NotificationsReader));
		NewsTicker news = Child(menu, "NewsTicker", typeof(NewsTicker)).GetComponent<NewsTicker>();
		Set(news, "textLabel", Label(news, "NewsText", null));
		Set(menu, "newsTickerContainer", news);
		// The holder is switched off at once, so every template built under it (player, pending
		// game, current game, mission and invite buttons) is inactive in the hierarchy and never
		// shows as a live button.
		GameObject prefabs = new GameObject("OnlinePrefabs");
		prefabs.SetActive(false);
		MultiplayerScreen mp = Child(ui, "MultiplayerScreen", typeof(MultiplayerScreen)).GetComponent<MultiplayerScreen>();
		Set(menu, "multiplayerScreen", mp);
		Set(mp, "invitesButton", AddButton(mp, "InvitesButton", "MENU_BUTTON_MP_INVITES", mp, "OnButtonClicked"));
		Set(mp, "friendListButton", AddButton(mp, "FriendListButton", "MENU_BUTTON_MP_FRIENDS", mp, "OnButtonClicked"));
		// Switched off only after its buttons exist, as each screen here is at the end of its
		// block.
		mp.gameObject.SetActive(false);
		// refs gets the multiplayer screen here; NewGamePanels gives it the briefing screen, which
		// is why refs is passed on.
		ScreenReferences refs = new GameObject("ScreenReferences", typeof(ScreenReferences)).GetComponent<ScreenReferences>();
		refs.MultiPlayerScreen = mp;
		LobbyScreen lobby = Child(ui, "LobbyScreen", typeof(LobbyScreen)).GetComponent<LobbyScreen>();
		Set(menu, "lobbyScreen", lobby);
		// The label key comes from the name: "FriendsButton" drops "Button" and is upper-cased to
		// MENU_BUTTON_LOBBY_FRIENDS, while "CreateGame" has no "Button" and gives
		// MENU_BUTTON_LOBBY_CREATEGAME. Each of the eight buttons reports to the lobby's one
		// OnButtonClicked.
		foreach (string b in new[] { "BackButton", "AccountButton", "CreateGame", "CurrentGame", "Invites", "FriendsButton", "PlayersButton", "FriendRequestsButton" })
			AddButton(lobby, b, "MENU_BUTTON_LOBBY_" + b.Replace("Button", "").ToUpperInvariant(), lobby, "OnButtonClicked");
		// The loop keeps no button, so these two are found again by their direct child names;
		// renaming "CurrentGame" or "Invites" in the loop makes Find return null and GetComponent
		// throw.
		Set(lobby, "currentGameButton", lobby.transform.Find("CurrentGame").GetComponent<MenuButton>());
		Set(lobby, "invitesButton", lobby.transform.Find("Invites").GetComponent<MenuButton>());

		// The match room screen gets its own chat panel from the same method in NewGamePanels.
		Set(lobby, "chatPanel", ChatPanel(lobby));

		PlayersListPanel players = Child(lobby, "PlayersListPanel", typeof(PlayersListPanel)).GetComponent<PlayersListPanel>();
		Set(lobby, "playersListPanel", players);
		Set(players, "playersList", Child(players, "PlayersList", typeof(UIScrollView)).GetComponent<UIScrollView>());
		// The collider lets the template take clicks once copied; it is also the button template
		// of the lobby's friends and friend requests lists and the match room's friends list.
		FriendButton player = Child(prefabs, "PlayerButton", typeof(BoxCollider), typeof(FriendButton), typeof(UIForwardEvents)).GetComponent<FriendButton>();
		Set(player, "profileNameLabel", Label(player, "Name", null));
		Set(players, "playerButtonPrefab", player);

		AccountPanels account = Child(lobby, "AccountPanels", typeof(AccountPanels)).GetComponent<AccountPanels>();
		Set(lobby, "accountPanels", account);
		GameObject login = Child(account, "LoginPanel");
		Set(account, "loginPanel", login);
		Set(account, "usernameInput", TextInput(login, "UserNameInput"));
		Set(account, "passwordInput", TextInput(login, "PasswordInput"));
		GameObject create = Child(account, "CreateAccountPanel");
		Set(account, "createAccountPanel", create);
		Set(account, "acountUsernameInput", TextInput(create, "NewUserNameInput"));
		Set(account, "acountNicknameInput", TextInput(create, "NickNameInput"));
		Set(account, "accountPassword1Input", TextInput(create, "Password1Input"));
		Set(account, "accountPassword2Input", TextInput(create, "Password2Input"));
		GameObject loggedIn = Child(account, "LoggedInPanel");
		Set(account, "loggedInPanel", loggedIn);
		Set(account, "loggedInUserName", Label(loggedIn, "UserName", null));
		// The second string picks the panel: "login" puts the button on the login panel, "create"
		// on the create account panel, anything else ("in") on the logged in panel. For example
		// "SyncToButton" gets MENU_BUTTON_ACCOUNT_SYNCTO under loggedIn; all six report to
		// account, not the lobby.
		foreach (string[] b in new[] { new[] { "LoginButton", "login" }, new[] { "CreateAccountButton", "login" }, new[] { "CreateButton", "create" },
			new[] { "LogoutButton", "in" }, new[] { "SyncToButton", "in" }, new[] { "SyncFromButton", "in" } })
			AddButton((b[1] == "login" ? login : b[1] == "create" ? create : loggedIn).transform, b[0], "MENU_BUTTON_ACCOUNT_" + b[0].Replace("Button", "").ToUpperInvariant(), account, "OnButtonClicked");
		// Both run before the lobby is switched off, and both reuse the prefabs holder and the
		// player template made above.
		NewGamePanels(ui, lobby, prefabs, player, refs);
		LobbyLists(lobby, prefabs, player);
		lobby.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds a chat panel under any parent: a scroll view with one label for the lines and a text
	/// input whose submit calls the panel's OnSubmit. The caller attaches the returned panel
	/// itself.
	/// </summary>
	static LobbyChatPanel ChatPanel(Component parent)
	{
		LobbyChatPanel chat = Child(parent, "ChatPanel", typeof(LobbyChatPanel)).GetComponent<LobbyChatPanel>();
		ScrollView lines = Child(chat, "ChatLines", typeof(ScrollView)).GetComponent<ScrollView>();
		Set(lines, "label", Label(lines, "Label", null));
		Set(chat, "scrollView", lines);
		// The collider is what makes the input clickable; the console host's click also finds only
		// objects with an enabled collider.
		UIInput input = Child(chat, "ChatInput", typeof(BoxCollider), typeof(UIInput)).GetComponent<UIInput>();
		Label(input, "Label", null);
		input.onSubmit.Add(new EventDelegate(chat, "OnSubmit"));
		Set(chat, "inputField", input);
		return chat;
	}

	/// <summary>The lobby's new game panel and pending games list, the match room screen (players, teams, missions, chat)
	/// and the briefing screen a started match opens.</summary>
	static void NewGamePanels(GameObject ui, LobbyScreen lobby, GameObject prefabs, FriendButton player, ScreenReferences refs)
	{
		CreateCoopGamePanel coop = Child(lobby, "CreateCoopGamePanel", typeof(CreateCoopGamePanel)).GetComponent<CreateCoopGamePanel>();
		Set(lobby, "coopGamePanel", coop);
		// The four sliders get no label key.
		foreach (string bar in new[] { "vsCoopSlider", "openFriendSlider", "chapterSlider", "revokeSlider" }) Set(coop, bar, Bar(coop, bar, null));
		// These two report to the lobby rather than to the coop panel, unlike the buttons of the
		// other panels.
		AddButton(coop, "CreateNewGame", "MENU_BUTTON_MP_CREATE", lobby, "OnButtonClicked");
		AddButton(coop, "CancelNewGame", "MENU_BUTTON_CANCEL", lobby, "OnButtonClicked");
		coop.gameObject.SetActive(false);
		PendingGamesPanel pending = Child(lobby, "PendingGamesPanel", typeof(PendingGamesPanel)).GetComponent<PendingGamesPanel>();
		Set(lobby, "pendingGamesPanel", pending);
		Set(pending, "pendingGamesSlotList", Child(pending, "PendingGamesList", typeof(UIScrollView)).GetComponent<UIScrollView>());
		PendingGameSlotButton slot = Child(prefabs, "PendingGameButton", typeof(BoxCollider), typeof(PendingGameSlotButton), typeof(UIForwardEvents)).GetComponent<PendingGameSlotButton>();
		foreach (string label in new[] { "label", "subLabel", "playerNameLabel", "modeLabel", "playersLabel" }) Set(slot, label, Label(slot, label, null));
		Set(slot, "onReleased", new ForwardEvent());
		Set(pending, "pendingGameButtonPrefab", slot);

		// The match room screen points back at the lobby and the lobby at it, so either can switch
		// to the other.
		CreateGameScreen match = Child(ui, "CreateGameScreen", typeof(CreateGameScreen)).GetComponent<CreateGameScreen>();
		Set(lobby, "createGameScreen", match);
		Set(match, "lobbyScreen", lobby);
		Set(match, "chatPanel", ChatPanel(match));
		// Each of the eleven names is both the child's name and the name it is set under on match.
		foreach (string label in new[] { "headerLobbyChat", "headerMatchChat", "modeLabel", "privacyLabel", "chapterLabel", "campaignLabel", "missionLabel", "genestealersLabel", "squadLabel1", "squadLabel2", "squadLabel3" })
			Set(match, label, Label(match, label, null));
		foreach (string b in new[] { "BackButton", "ChatButton" }) AddButton(match, b, "MENU_BUTTON_MP_" + b.Replace("Button", "").ToUpperInvariant(), match, "OnButtonClicked");
		Set(match, "selectMissionButton", AddButton(match, "MissionButton", null, match, "OnButtonClicked"));
		Set(match, "startButton", AddButton(match, "StartGame", null, match, "OnButtonClicked"));
		// Four seats; index i of each of the six arrays belongs to seat Player(i+1), and one loop
		// fills them all so they stay parallel.
		GameObject[] seats = new GameObject[4];
		MenuButton[] squads = new MenuButton[4], invites = new MenuButton[4];
		UILabel[] names = new UILabel[4];
		Button[] bans = new Button[4];
		UISprite[] ready = new UISprite[4];
		for (int i = 0; i < 4; i++)
		{
			// For i = 0 the seat is Player1 with the children Player1Button, Player1InviteButton
			// and Player1BanButton.
			string seat = "Player" + (i + 1);
			seats[i] = Child(match, seat);
			names[i] = Label(seats[i], "Name", null);
			squads[i] = AddButton(seats[i].transform, seat + "Button", null, match, "OnButtonClicked");
			invites[i] = AddButton(seats[i].transform, seat + "InviteButton", "MENU_BUTTON_MP_INVITE", match, "OnButtonClicked");
			// The ban buttons are plain Buttons rather than made by AddButton, so their onReleased
			// is pointed at the match's OnButtonClicked by hand.
			bans[i] = Child(seats[i], seat + "BanButton", typeof(BoxCollider), typeof(Button)).GetComponent<Button>();
			bans[i].onReleased = new ForwardEvent { Target = match.gameObject, FunctionName = "OnButtonClicked" };
			ready[i] = Child(seats[i], "Ready", typeof(UISprite)).GetComponent<UISprite>();
		}
		Set(match, "playerGameObjects", seats);
		Set(match, "playerSquadButtons", squads);
		Set(match, "playerNameLabels", names);
		Set(match, "playerInviteButtons", invites);
		Set(match, "playerBanButtons", bans);
		Set(match, "playerReadySprites", ready);
		TeamsPanel teams = Child(match, "TeamsPanel", typeof(TeamsPanel)).GetComponent<TeamsPanel>();
		Set(match, "teamsPanel", teams);
		// The field name is the button name with its first letter lowered: "Terminator1Button" is
		// set as "terminator1Button".
		foreach (string b in new[] { "RandomButton", "GenestealerButton", "Terminator1Button", "Terminator2Button", "Terminator3Button" })
			Set(teams, char.ToLowerInvariant(b[0]) + b.Substring(1), AddButton(teams, b, null, teams, "OnButtonClicked"));
		MissionsPanel missions = Child(match, "MissionsPanel", typeof(MissionsPanel)).GetComponent<MissionsPanel>();
		Set(match, "missionsPanel", missions);
		Set(missions, "missionListPanel", Child(missions, "MissionList", typeof(UIGrid)).GetComponent<UIGrid>());
		// The mission template is made under prefabs with an Icon sprite; the panel receives its
		// GameObject, not the MenuButton.
		MenuButton missionButton = AddButton(prefabs.transform, "MissionButton", null, missions, "OnButtonClicked");
		Set(missionButton, "icon", Child(missionButton, "Icon", typeof(UISprite)).GetComponent<UISprite>());
		Set(missions, "missionButtonPrefab", missionButton.gameObject);
		FriendsListPanel friends = Child(match, "FriendsListPanel", typeof(FriendsListPanel)).GetComponent<FriendsListPanel>();
		Set(match, "friendListPanel", friends);
		Set(friends, "friendsList", Child(friends, "FriendsList", typeof(UIScrollView)).GetComponent<UIScrollView>());
		Set(friends, "friendButtonPrefab", player);
		match.gameObject.SetActive(false);

		BriefingScreen briefing = Child(ui, "BriefingScreen", typeof(BriefingScreen)).GetComponent<BriefingScreen>();
		// The second screen handed to refs, after the multiplayer screen in OnlineScreens.
		refs.BriefingScreen = briefing;
		Set(briefing, "backButton", AddButton(briefing, "BackButton", "MENU_BUTTON_BACK", briefing, "OnButtonClicked"));
		AddButton(briefing, "ContinueButton", "MENU_BUTTON_CONTINUE", briefing, "OnButtonClicked");
		foreach (string label in new[] { "header", "mainbrief", "objective", "maptext" }) Set(briefing, label, Label(briefing, label, null));
		briefing.gameObject.SetActive(false);
	}

	/// <summary>The lobby's friends, friend requests and invitations lists (the players list's button template) with their info
	/// panels: a player to ask as a friend, a friend or request (accept, remove or reject), an invitation (accept, reject).</summary>
	static void LobbyLists(LobbyScreen lobby, GameObject prefabs, FriendButton player)
	{
		// Both list panels go into one array so the loop below gives each the same FriendsList
		// scroll view and player template; lists[0] must stay the friends list and lists[1] the
		// requests list for the two Set calls.
		MonoBehaviour[] lists = { Child(lobby, "FriendsListPanel", typeof(FriendsListPanel)).GetComponent<FriendsListPanel>(), Child(lobby, "FriendRequestsList", typeof(FriendRequestsList)).GetComponent<FriendRequestsList>() };
		Set(lobby, "friendsListPanel", lists[0]);
		Set(lobby, "friendRequestsList", lists[1]);
		foreach (MonoBehaviour list in lists)
		{
			Set(list, "friendsList", Child(list, "FriendsList", typeof(UIScrollView)).GetComponent<UIScrollView>());
			Set(list, "friendButtonPrefab", player);
		}
		CurrentGamesListPanel games = Child(lobby, "CurrentGamesListPanel", typeof(CurrentGamesListPanel)).GetComponent<CurrentGamesListPanel>();
		Set(lobby, "currentGamesPanel", games);
		Set(games, "currentGamesSlotList", Child(games, "CurrentGamesList", typeof(UIScrollView)).GetComponent<UIScrollView>());
		// Unlike the player and pending game templates, this one has no UIForwardEvents.
		NetworkSlotButton slot = Child(prefabs, "CurrentGameButton", typeof(BoxCollider), typeof(NetworkSlotButton)).GetComponent<NetworkSlotButton>();
		Set(slot, "label", Label(slot, "Label", null));
		Set(slot, "onReleased", new ForwardEvent());
		Set(slot, "gameContent", Child(slot, "GameContent"));
		// Find reaches the GameContent child made on the line before, so the three labels sit
		// under it rather than on the slot.
		foreach (string label in new[] { "missionNameLabel", "otherNameLabel", "lastActivityLabel" }) Set(slot, label, Label(slot.transform.Find("GameContent").gameObject, label, null));
		Set(games, "currentGameButtonPrefab", slot);
		CurrentGameInfoPanel game = Child(lobby, "CurrentGameInfoPanel", typeof(CurrentGameInfoPanel)).GetComponent<CurrentGameInfoPanel>();
		Set(lobby, "currentGameInfoPanel", game);
		Set(game, "label", Label(game, "label", null));
		// The key drops "SelectedSlotButton": "PlaySelectedSlotButton" gives MENU_BUTTON_MP_PLAY
		// and "DeleteSelectedSlotButton" MENU_BUTTON_MP_DELETE.
		foreach (string b in new[] { "PlaySelectedSlotButton", "DeleteSelectedSlotButton" }) AddButton(game, b, "MENU_BUTTON_MP_" + b.Replace("SelectedSlotButton", "").ToUpperInvariant(), game, "OnButtonClicked");
		InvitesPanel invites = Child(lobby, "InvitesPanel", typeof(InvitesPanel)).GetComponent<InvitesPanel>();
		Set(lobby, "invitesPanel", invites);
		Set(invites, "invitesSlotList", Child(invites, "InvitesList", typeof(UIScrollView)).GetComponent<UIScrollView>());
		Set(invites, "inviteButtonPrefab", AddButton(prefabs.transform, "InviteButton", null, invites, "OnButtonClicked"));
		FriendInfoPanel friend = Child(lobby, "FriendInfoPanel", typeof(FriendInfoPanel)).GetComponent<FriendInfoPanel>();
		Set(lobby, "friendInfoPanel", friend);
		foreach (string label in new[] { "headerLabel", "descLabel", "friendName", "friendEmail" }) Set(friend, label, Label(friend, label, null));
		Set(friend, "acceptFriendRequestButton", AddButton(friend, "AcceptFriendRequestButton", "MENU_BUTTON_MP_ACCEPTINVITE", friend, "OnButtonClicked"));
		Set(friend, "deleteFriendButton", AddButton(friend, "DeleteFriendButton", null, friend, "OnButtonClicked"));
		AddFriendInfoPanel add = Child(lobby, "AddFriendInfoPanel", typeof(AddFriendInfoPanel)).GetComponent<AddFriendInfoPanel>();
		Set(lobby, "addFriendInfoPanel", add);
		Set(add, "friendName", Label(add, "friendName", null));
		// On this panel friendEmail is a text input, while on FriendInfoPanel the same name holds
		// a label.
		Set(add, "friendEmail", TextInput(add.gameObject, "FriendEmailInput"));
		AddButton(add, "AddInvite", "MENU_BUTTON_MP_ADDFRIEND", add, "OnButtonClicked");
		InviteInfoPanel invite = Child(lobby, "InviteInfoPanel", typeof(InviteInfoPanel)).GetComponent<InviteInfoPanel>();
		Set(lobby, "inviteInfoPanel", invite);
		foreach (string label in new[] { "senderLabel", "missionLabel", "revokeTimeLabel", "receivedLabel" }) Set(invite, label, Label(invite, label, null));
		// "AcceptInvite" gives MENU_BUTTON_MP_ACCEPTINVITE, the same key as the friend panel's
		// accept request button.
		foreach (string b in new[] { "AcceptInvite", "RejectInvite" }) AddButton(invite, b, "MENU_BUTTON_MP_" + b.ToUpperInvariant(), invite, "OnButtonClicked");
	}

	/// <summary>The battle log's online status lines of the other players (three at most), each with its add-as-friend button.</summary>
	static void BattleLogNetwork(BattleLogPanel log)
	{
		GameObject status = Child(log, "NetworkStatus");
		// Opponent1 to Opponent3 line up by index with the three add buttons below.
		Set(log, "otherPlayersNetworkStatusLabels", new[] { Label(status, "Opponent1", null), Label(status, "Opponent2", null), Label(status, "Opponent3", null) });
		Button[] add = new Button[3];
		for (int i = 0; i < 3; i++)
		{
			add[i] = Child(status, "AddAsFriend" + (i + 1), typeof(BoxCollider), typeof(Button)).GetComponent<Button>();
			// Each button forwards its own name, so the second sends "AddAsFriend2" and the one
			// OnButtonClicked handler receives which of the three was pressed.
			add[i].onReleased = new ForwardEvent { Target = log.gameObject, FunctionName = "OnButtonClicked", IncludeParameter = true, Parameter = "AddAsFriend" + (i + 1) };
		}
		Set(log, "otherPlayersAddFriendButtons", add);
	}

	/// <summary>
	/// A clickable text input with a child label named "Label"; it serves the account inputs, the
	/// endless mode's seed and the friend email.
	/// </summary>
	static UIInput TextInput(GameObject parent, string name)
	{
		UIInput input = Child(parent, name, typeof(BoxCollider), typeof(UIInput)).GetComponent<UIInput>();
		Label(input, "Label", null);
		return input;
	}
}
