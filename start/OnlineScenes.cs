// The MainMenu scene's online screens, as the scene file holds them: the lobby the Multiplayer button opens, with its
// chat panel (scroll view and input), players list (its button template), account panels (login, create account,
// logged in, with their inputs and buttons) and the left, middle and right panel buttons.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void OnlineScreens(GameObject ui, MainMenuScreen menu)
	{
		new GameObject("NotificationsReader", typeof(NotificationsReader));
		GameObject prefabs = new GameObject("OnlinePrefabs");
		prefabs.SetActive(false);
		MultiplayerScreen mp = Child(ui, "MultiplayerScreen", typeof(MultiplayerScreen)).GetComponent<MultiplayerScreen>();
		Set(menu, "multiplayerScreen", mp);
		Set(mp, "invitesButton", AddButton(mp, "InvitesButton", "MENU_BUTTON_MP_INVITES", mp, "OnButtonClicked"));
		Set(mp, "friendListButton", AddButton(mp, "FriendListButton", "MENU_BUTTON_MP_FRIENDS", mp, "OnButtonClicked"));
		mp.gameObject.SetActive(false);
		new GameObject("ScreenReferences", typeof(ScreenReferences)).GetComponent<ScreenReferences>().MultiPlayerScreen = mp;
		LobbyScreen lobby = Child(ui, "LobbyScreen", typeof(LobbyScreen)).GetComponent<LobbyScreen>();
		Set(menu, "lobbyScreen", lobby);
		foreach (string b in new[] { "BackButton", "AccountButton", "CreateGame", "CurrentGame", "Invites", "FriendsButton", "PlayersButton", "FriendRequestsButton" })
			AddButton(lobby, b, "MENU_BUTTON_LOBBY_" + b.Replace("Button", "").ToUpperInvariant(), lobby, "OnButtonClicked");
		Set(lobby, "currentGameButton", lobby.transform.Find("CurrentGame").GetComponent<MenuButton>());
		Set(lobby, "invitesButton", lobby.transform.Find("Invites").GetComponent<MenuButton>());

		LobbyChatPanel chat = Child(lobby, "ChatPanel", typeof(LobbyChatPanel)).GetComponent<LobbyChatPanel>();
		Set(lobby, "chatPanel", chat);
		ScrollView lines = Child(chat, "ChatLines", typeof(ScrollView)).GetComponent<ScrollView>();
		Set(lines, "label", Label(lines, "Label", null));
		Set(chat, "scrollView", lines);
		UIInput input = Child(chat, "ChatInput", typeof(BoxCollider), typeof(UIInput)).GetComponent<UIInput>();
		Label(input, "Label", null);
		input.onSubmit.Add(new EventDelegate(chat, "OnSubmit"));
		Set(chat, "inputField", input);

		PlayersListPanel players = Child(lobby, "PlayersListPanel", typeof(PlayersListPanel)).GetComponent<PlayersListPanel>();
		Set(lobby, "playersListPanel", players);
		Set(players, "playersList", Child(players, "PlayersList", typeof(UIScrollView)).GetComponent<UIScrollView>());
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
		foreach (string[] b in new[] { new[] { "LoginButton", "login" }, new[] { "CreateAccountButton", "login" }, new[] { "CreateButton", "create" },
			new[] { "LogoutButton", "in" }, new[] { "SyncToButton", "in" }, new[] { "SyncFromButton", "in" } })
			AddButton((b[1] == "login" ? login : b[1] == "create" ? create : loggedIn).transform, b[0], "MENU_BUTTON_ACCOUNT_" + b[0].Replace("Button", "").ToUpperInvariant(), account, "OnButtonClicked");
		Child(ui, "GlobalNotification", typeof(GlobalNotification));
		GameObject match = Child(ui, "CreateGameScreen", typeof(CreateGameScreen));
		match.SetActive(false);
		Set(lobby, "createGameScreen", match.GetComponent<CreateGameScreen>());
		lobby.gameObject.SetActive(false);
	}

	static UIInput TextInput(GameObject parent, string name)
	{
		UIInput input = Child(parent, name, typeof(BoxCollider), typeof(UIInput)).GetComponent<UIInput>();
		Label(input, "Label", null);
		return input;
	}
}
