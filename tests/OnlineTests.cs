using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServerStandIn;
using Xunit;

/// <summary>Online jobs from the start against the server stand-in (stubs/GameServer) on free loopback ports: each player is
/// a run of the program with its own data path and a Connection.xml pointing at the stand-in.</summary>
public class OnlineTests : IDisposable
{
	readonly Server server = new Server();
	readonly int port, webPort;

	public OnlineTests()
	{
		port = server.Listen(0);
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		webPort = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		server.ListenWeb(webPort);
	}

	public void Dispose() { server.Stop(); }

	string PlayerDir()
	{
		string dir = Directory.CreateTempSubdirectory("online").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string xml = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Connection.xml"));
		File.WriteAllText(Path.Combine(dir, "Connection.xml"), xml.Replace("\"9933\"", "\"" + port + "\"").Replace("\"8080\"", "\"" + webPort + "\""));
		return dir;
	}

	/// <summary>Anonymous id and the lobby on the first Multiplayer click, then an account created in the lobby's account
	/// panel and the profile (a guidon chosen in the hub) saved to the cloud; after a restart the lobby is joined under that
	/// account; another data folder logged in to the account loads the profile from the cloud (the banner model shows it).</summary>
	[Fact]
	public void AccountCreatedInLobbyAndKeptAfterRestartProfileSyncedThroughTheCloud()
	{
		string dir = PlayerDir();
		string first = StartTests.Run(dir, "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click UltraMarinesButton", "click Normal",
			"wait 3", "click SinOfDamnation", "click ConfirmButton", "wait 1", "click 1 CustomizeBannerButton", "click GuidonsButton", "click NextShapeButton",
			"click 6 MissionsButton", "key Escape", "click MainMenuButton", "wait 2", "click MultiplayerButton", "wait 1", "show", "click AccountButton", "click CreateAccountButton",
			"click NewUserNameInput", "type alice@example.com", "click NickNameInput", "type Alice", "click Password1Input", "type secret1",
			"click Password2Input", "type secret1", "click CreateButton", "wait 1", "show", "click SyncToButton", "wait 1", "quit");
		StartTests.AssertInOrder(first, "> show", "banner Banner_Personal: Guidon2", "LobbyScreen", "PlayerButton(Clone): Anonymous#",
			"> click CreateButton", "> show", "PlayerButton(Clone): Alice#", "label UserName: alice@example.com / Alice", "button LogoutButton");
		string second = StartTests.Run(dir, "click MultiplayerButton", "wait 1", "show", "quit");
		Assert.DoesNotContain("Anonymous#", second);
		StartTests.AssertInOrder(second, "> show", "LobbyScreen", "PlayerButton(Clone): Alice#");
		string other = StartTests.Run(PlayerDir(), "click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click AccountButton", "click UserNameInput",
			"type alice@example.com", "click PasswordInput", "type secret1", "click LoginButton", "wait 1", "show", "click SyncFromButton", "wait 1", "show", "quit");
		Assert.DoesNotContain("Exception", other);
		StartTests.AssertInOrder(other, "> show", "banner Banner_Personal: Guidon1", "label UserName: alice@example.com", "> click SyncFromButton", "> show", "banner Banner_Personal: Guidon2");
	}

	/// <summary>Two players in the lobby: each sees the other in the players list, and a chat line one sends reaches both.</summary>
	[Fact]
	public void LobbyChatBetweenTwoPlayers()
	{
		using (Player a = new Player(PlayerDir()), b = new Player(PlayerDir()))
		{
			a.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "show");
			a.Until("PlayerButton(Clone)");
			b.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "show");
			b.Until("PlayerButton(Clone)");
			b.Send("click ChatInput", "type hello from b", "key Return", "wait 1", "show");
			b.Until("Me:[-] hello from b");
			a.Send("wait 1", "show", "wait 0.2");
			string shown = a.Until("> wait 0.2");
			StartTests.AssertInOrder(shown, "> click MultiplayerButton", "> wait 1", "> show", "LobbyScreen",
				"Anonymous#", "entered the lobby", "Anonymous#", ":[-] hello from b", "PlayerButton(Clone): Anonymous#", "PlayerButton(Clone): Anonymous#");
		}
	}

	/// <summary>A versus match room: one player creates it in the lobby and picks a random mission, the other joins it from the
	/// pending games list, takes the genestealers and is ready; the owner starts and both reach the mission briefing.</summary>
	[Fact]
	public void MatchRoomCreatedJoinedAndStarted()
	{
		using (Player a = new Player(PlayerDir()), b = new Player(PlayerDir()))
		{
			a.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click CreateGame", "click CreateNewGame", "wait 1", "click 998_AnyButton", "wait 1", "show", "wait 0.1");
			StartTests.AssertInOrder(a.Until("> wait 0.1"), "> click CreateNewGame", "> show", "CreateGameScreen", "label modeLabel: Versus",
				"label campaignLabel: Random mission", "button MissionButton: Random mission\n", "button StartGame: Start [Inactive]", "label Name: *Anonymous#", "label Name: Empty");
			b.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "show", "wait 0.1");
			StartTests.AssertInOrder(b.Until("> wait 0.1"), "LobbyScreen", "button PendingGameButton(Clone): Random mission");
			b.Send("click PendingGameButton(Clone)", "wait 1", "click Player2Button", "click GenestealerButton", "wait 1", "click StartGame", "wait 1", "show", "wait 0.2");
			StartTests.AssertInOrder(b.Until("> wait 0.2"), "> click PendingGameButton(Clone)", "> show", "CreateGameScreen", "label genestealersLabel: Anonymous#",
				"button StartGame: Ready [Selected]", "label Name: *Anonymous#", "label Name: Anonymous#", "button Player2Button: Genestealers");
			a.Send("wait 1", "show", "click StartGame", "wait 1", "show", "wait 0.2");
			string owner = a.Until("> wait 0.2");
			StartTests.AssertInOrder(owner.Substring(owner.IndexOf("> wait 0.1")), "> show", "CreateGameScreen", "button StartGame: Start", "label Name: Anonymous#",
				"> click StartGame", "> show", "BriefingScreen", "button ContinueButton");
			b.Send("wait 1", "show", "wait 0.3");
			string joined = b.Until("> wait 0.3");
			StartTests.AssertInOrder(joined.Substring(joined.IndexOf("> wait 0.2")), "> show", "BriefingScreen", "button ContinueButton");
		}
	}

	/// <summary>A started versus match: both players continue from the briefing, join the game room and load the mission; the
	/// marines' player confirms the deployment, which ends the turn: the other player gets that state from the server, replays it
	/// and has the turn; the genestealers' player places a blip in each lurk zone, which ends that turn, and the marines' player
	/// replays both and has the next one; in the second round the marines' player deploys, moves two marines, shoots and turns one,
	/// the other replays it, brings a genestealer out of a lurk zone and moves it, and the marines' player replays that; a chat line
	/// the marines' player types in the battle log shows at the other player, who adds the first as a friend there; the
	/// genestealers' player leaves and the marines' player, quitting from the strategic view with the opponent offline, ends the game
	/// (a forfeit won) and gets the mission end screen (the squad's XP, the debriefing); the other player, started again, opens the
	/// game from the lobby's current games and is told the game is over (the mission end screen). No exception on the way.</summary>
	[Fact]
	public void MatchMissionTurnsBothWaysAndInGameChat()
	{
		string bDir = PlayerDir();
		using (Player a = new Player(PlayerDir()), b = new Player(bDir))
		{
			a.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click CreateGame", "click CreateNewGame", "wait 1", "click 998_AnyButton", "wait 1", "show", "wait 0.1");
			a.Until("> wait 0.1");
			b.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click PendingGameButton(Clone)", "wait 1", "click Player2Button", "click GenestealerButton", "wait 1", "click StartGame", "wait 1", "show", "wait 0.1");
			b.Until("> wait 0.1");
			a.Send("wait 1", "click StartGame", "wait 1", "show", "wait 0.2");
			a.Until("> wait 0.2");
			b.Send("wait 1", "show", "wait 0.2");
			b.Until("> wait 0.2");
			a.Send("click ContinueButton", "wait 3", "click PlayButton", "wait 2", "show", "wait 0.3");
			b.Send("click ContinueButton", "wait 3", "click PlayButton", "wait 2", "show", "wait 0.3");
			string owner = a.Until("> wait 0.3"), joined = b.Until("> wait 0.3");
			StartTests.AssertInOrder(owner.Substring(owner.IndexOf("> click ContinueButton")), "Joined the game room", "> show", "scene game",
				"board SinOfDamnation_SE/Mission 1: Game, turn 0, Faction1 to play", "input: UserInput", "button ConfirmButton: Confirm deployment", "label networkStatusLabel: Your turn");
			StartTests.AssertInOrder(joined.Substring(joined.IndexOf("> click ContinueButton")), "Joined the game room", "> show", "scene game",
				"board SinOfDamnation_SE/Mission 1: Game, turn 0, Faction1 to play", "input: Processing", "label networkStatusLabel: Waiting for the opponent");
			a.Send("click ConfirmButton", "wait 5", "show", "wait 0.4");
			StartTests.AssertInOrder(a.Until("> wait 0.4").Substring(owner.Length), "Sending user action to server", "Action is accepted by server",
				"> show", "turn 1, Faction2 to play", "input: Processing", "label networkStatusLabel: Waiting for the opponent");
			string polled = joined;
			for (int i = 1; i <= 20 && !polled.Substring(joined.Length).Contains("input: UserInput"); i++)
			{
				b.Send("wait 2", "show", "wait 0.0" + i.ToString("00"));
				polled = b.Until("> wait 0.0" + i.ToString("00"));
			}
			StartTests.AssertInOrder(polled.Substring(joined.Length), "Action state case", "Performing replay", "Finished replay",
				"Current player: Faction2", "> show", "turn 1, Faction2 to play", "input: UserInput", "label networkStatusLabel: Your turn");
			b.Send("click tile 7", "wait 2", "click tile 39", "wait 5", "show", "wait 0.5");
			StartTests.AssertInOrder(b.Until("> wait 0.5").Substring(polled.Length), "> click tile 7", "Sending user action to server", "> click tile 39",
				"Sending user action to server", "> show", "turn 2, Faction1 to play", "lurk zone tile 7: 1 blips", "lurk zone tile 39: 1 blips", "Waiting for the opponent");
			string mine = a.Until("> wait 0.4");
			polled = mine;
			for (int i = 1; i <= 20 && !polled.Substring(mine.Length).Contains("input: UserInput"); i++)
			{
				a.Send("wait 2", "show", "wait 0.0" + i.ToString("00"));
				polled = a.Until("> wait 0.0" + i.ToString("00"));
			}
			StartTests.AssertInOrder(polled.Substring(mine.Length), "Performing replay", "Current player: Faction2", "Performing replay", "Current player: Faction1",
				"> show", "turn 2, Faction1 to play", "input: UserInput", "lurk zone tile 7: 1 blips", "lurk zone tile 39: 1 blips", "label networkStatusLabel: Your turn");
			// the second round: the marines' player deploys, the sergeant (turned to the door if it does not face it) shoots at the door,
			// it and the heavy marine move a tile each, a marine turns in place (to a side it does not face); the other player replays it
			// all and has the turn (facings come from unseeded rolls)
			a.Send("click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5",
				"click tile 30", "wait 2", "click Squad1/Unit 1", "wait 1", "show", "wait 0.30");
			bool east = PlayMissionTests.Session.Units(a.Until("> wait 0.30"))[1001].Facing == "East";
			// (after its turn the sergeant is selected again through another marine: its own button waits while it turns); the target
			// takes a click, or two while the camera still pans to it
			a.Send((east ? new string[0] : new[] { "click tile 22", "click tile 22", "click tile 23", "wait 3", "click Squad1/Unit 2", "wait 1", "click Squad1/Unit 1", "wait 1" })
				.Concat(new[] { "click Attack", "wait 1", "click 0", "wait 1", "click tile 26", "wait 4", "show", "wait 0.301" }).ToArray());
			if (!a.Until("> wait 0.301").Substring(polled.Length).Contains("last action ActivateItemAction: AttackEvent"))
				a.Send("click tile 26", "wait 4");
			a.Send("click tile 23", "wait 1", "click tile 23", "click tile 23", "wait 3", "click Squad1/Unit 2", "wait 1", "click tile 22", "wait 1", "click tile 22",
				"click tile 22", "wait 3", "click Squad1/Unit 3", "wait 1", "show", "wait 0.31");
			string played = a.Until("> wait 0.31").Substring(polled.Length);
			StartTests.AssertInOrder(played, "last action ActivateItemAction: AttackEvent", "attack by 1001 with Storm bolter on tile 26", "> click tile 23", "> show",
				"unit 1001 ", " tile 23 facing East", "unit 1002 ", " tile 22 ");
			string facing = PlayMissionTests.Session.Units(played)[1003].Facing;
			a.Send("click tile 20", "click tile 20", "click tile " + (facing == "East" ? 10 : 21), "wait 3", "show", "key T", "click YesButton", "wait 5", "show", "wait 0.32");
			StartTests.AssertInOrder(a.Until("> wait 0.32").Substring(polled.Length), "> show", "last action TurnUnitAction: TurnUnitEvent", "unit 1003 ",
				" tile 20 facing " + (facing == "East" ? "North" : "East"), "> key T", "> show", "turn 3, Faction2 to play", "label networkStatusLabel: Waiting for the opponent");
			string replayed = b.Poll("input: UserInput", "0.33");
			StartTests.AssertInOrder(replayed, "Performing replay", "AttackEvent (AttackEventView", "TurnUnitEvent (TurnUnitEventView", "> show", "turn 3, Faction2 to play",
				"input: UserInput", "unit 1001 ", " tile 23 facing East", "unit 1002 ", " tile 22 ");
			// the genestealers' player places the turn's blips, brings a genestealer out of a lurk zone (its exit button, the entry
			// confirmed), moves it a tile and ends the turn; the marines' player replays that
			int shown = b.Until("> wait 0.33").Length;
			b.Send("click lurk_7", "wait 2", "click lurk_39", "wait 2", "click buttonContainer/exitLurk", "wait 1", "click buttonContainer/exitLurk", "wait 3", "show",
				"click ConfirmButton", "wait 3", "click tile 38", "wait 1", "click tile 38", "click tile 38", "wait 3", "show", "key T", "click YesButton", "wait 5", "show", "wait 0.34");
			StartTests.AssertInOrder(b.Until("> wait 0.34").Substring(shown), "> show", "last action PlaceUnitAction: PlaceUnitOkEvent PoseUnitEvent",
				", Faction2) tile 39 ", "button ConfirmButton: Confirm deployment", "> show", "last action SHMoveAction: MoveOKEvent", ", Faction2) tile 38 ",
				"MoveOKEvent (MoveOKEventView, by Genestealer", "> key T", "> show", "turn 4, Faction1 to play");
			StartTests.AssertInOrder(a.Poll("input: UserInput", "0.35"), "Performing replay", "PoseUnitEvent (PoseUnitEventView", "MoveOKEvent (MoveOKEventView, by Genestealer",
				"> show", "turn 4, Faction1 to play", "input: UserInput", ", Faction2) tile 38 ", "label networkStatusLabel: Your turn");
			polled = a.Until("> wait 0.35");
			a.Send("click ChatInput", "type hello from a", "key Return", "wait 1", "show", "wait 0.7");
			StartTests.AssertInOrder(a.Until("> wait 0.7").Substring(polled.Length), "> show", "label label: [6CffB7]Me:[-] hello from a");
			b.Send("wait 2", "show", "wait 0.6");
			StartTests.AssertInOrder(b.Until("> wait 0.6"), "> wait 0.5", "> show", "label label: [870000]:[-] hello from a");
			b.Send("click AddAsFriend1", "wait 1", "show", "wait 0.65");
			StartTests.AssertInOrder(b.Until("> wait 0.65"), "> click AddAsFriend1", "> show", "Server:[-] The other player added to your friends list");
			b.Send("quit");
			Thread.Sleep(3000);
			a.Send("wait 3", "click StrategicViewButton", "wait 1", "key Escape", "click QuitButton", "show", "click YesButton", "wait 5", "show", "wait 0.8");
			StartTests.AssertInOrder(a.Until("> wait 0.8").Substring(polled.Length), "> show", "label Opponent1: Opponent (offline)", "label areYouSureLabel: Leave the mission? Your opponent is offline",
				"> click YesButton", "Send finish state online in sync mode", "Forcing the win", "Game is finished", "> show", "Finished, turn 4", "mission over: Faction1 won",
				"label titleLabel: Mission completed", "button ContinueButton: Continue", "slider xpBar", "label headingUILabel: Victory");
			Assert.DoesNotContain("Exception", a.Until("> wait 0.8") + b.Until("> wait 0.65"));
			Assert.Contains("Server:[-] The other player added to your friends list", a.Until("> wait 0.8").Substring(polled.Length));
			using (Player again = new Player(bDir))
			{
				again.Send("click MultiplayerButton", "wait 1", "click CurrentGame", "wait 1", "click CurrentGamesList/CurrentGameButton(Clone)", "wait 1", "show", "click PlaySelectedSlotButton",
					"wait 1", "click ContinueButton", "wait 3", "click PlayButton", "wait 5", "show", "wait 0.9");
				StartTests.AssertInOrder(again.Until("> wait 0.9"), "button CurrentGameButton(Clone): Mission 1: Boarding", "button PlaySelectedSlotButton: Play", "> click PlaySelectedSlotButton",
					"Joined the game room", "> show", "scene game", "Finished", "mission over: Faction1 won", "button ContinueButton: Continue", "label headingUILabel: Defeated");
				Assert.DoesNotContain("Exception", again.Until("> wait 0.9"));
			}
		}
	}

	/// <summary>Both players from the lobby into a versus match on a random mission (a the marines, b the genestealers); the marines'
	/// player confirms the deployment and the other replays it and has the turn: the first player's output then.</summary>
	static string MatchToTheGenestealersTurn(Player a, Player b, params string[] before)
	{
		a.Send(new[] { "click LanguageButtonUS" }.Concat(before).Concat(new[] { "click MultiplayerButton", "wait 1", "click CreateGame", "click CreateNewGame", "wait 1", "click 998_AnyButton", "wait 1", "wait 0.1" }).ToArray());
		a.Until("> wait 0.1");
		b.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click PendingGameButton(Clone)", "wait 1", "click Player2Button", "click GenestealerButton", "wait 1", "click StartGame", "wait 1", "wait 0.1");
		b.Until("> wait 0.1");
		a.Send("wait 1", "click StartGame", "wait 1", "wait 0.15");
		a.Until("> wait 0.15");
		b.Send("wait 1", "wait 0.15");
		b.Until("> wait 0.15");
		a.Send("click ContinueButton", "wait 3", "click PlayButton", "wait 2", "click ConfirmButton", "wait 5", "show", "wait 0.2");
		b.Send("click ContinueButton", "wait 3", "click PlayButton", "wait 2");
		b.Poll("input: UserInput", "0.2");
		return a.Until("> wait 0.2");
	}

	/// <summary>A match won through play: the marines' player, back from a campaign's hub, wins by a marine in the exit zone (tile 32)
	/// and the other replays it; Continue on the mission end screen ends the game on the server and leads each to the main menu (not
	/// into the campaign); the lobby's current games list it at both, and it opens on its end. No exception on the way.</summary>
	[Fact]
	public void MatchWonThroughPlayIsOverAtBothPlayers()
	{
		using (Player a = new Player(PlayerDir()), b = new Player(PlayerDir()))
		{
			StartTests.AssertInOrder(MatchToTheGenestealersTurn(a, b, "click NewGameButton", "click NoButton", "click UltraMarinesButton", "click Normal", "wait 3",
				"click SinOfDamnation", "click ConfirmButton", "wait 1", "show", "key Escape", "click MainMenuButton", "wait 2"), "> show", "GameScreen", "> click MultiplayerButton");
			b.Send("click tile 7", "wait 2", "click tile 39", "wait 5");
			a.Poll("input: UserInput", "0.3");
			a.Send("click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5",
				"click tile 30", "wait 2", "click Squad1/Unit 4", "click tile 32", "click tile 32", "click tile 32", "wait 5", "show", "click ContinueButton", "wait 5", "show", "wait 0.4");
			string won = a.Until("> wait 0.4");
			StartTests.AssertInOrder(won, "> click Squad1/Unit 4", "> show", "mission over: Faction1 won", "label headingUILabel: Victory",
				"> click ContinueButton", "Send finish request was successfull", "> show", "scene MainMenu", "MainMenuScreen", "> wait 0.4");
			Assert.DoesNotContain("GameScreen", won.Substring(won.LastIndexOf("> show")));
			StartTests.AssertInOrder(b.Poll("label headingUILabel", "0.5"), "mission over: Faction1 won", "label headingUILabel: Defeated");
			b.Send("click ContinueButton", "wait 5", "show", "wait 0.6");
			StartTests.AssertInOrder(b.Until("> wait 0.6"), "> click ContinueButton", "Send finish request was successfull", "> show", "scene MainMenu", "MainMenuScreen");
			foreach (Player p in new[] { a, b })
			{
				p.Send("click MultiplayerButton", "wait 1", "click CurrentGame", "wait 1", "show", "click CurrentGamesList/CurrentGameButton(Clone)", "wait 1", "click PlaySelectedSlotButton",
					"wait 1", "click ContinueButton", "wait 3", "click PlayButton", "wait 5", "show", "wait 0.7");
				string opened = p.Until("> wait 0.7");
				StartTests.AssertInOrder(opened.Substring(opened.LastIndexOf("> click MultiplayerButton")), "> show", "button CurrentGameButton(Clone): Mission 1: Boarding", "> click PlaySelectedSlotButton",
					"Joined the game room", "> show", "scene game", "Finished", "mission over: Faction1 won", "label headingUILabel: " + (p == a ? "Victory" : "Defeated"));
				Assert.DoesNotContain("Exception", opened);
			}
		}
	}

	/// <summary>A running match after both players started the program again: the genestealers' player, whose turn it is, opens it from the
	/// lobby's current games and has the turn as it stood; the marines' player gets it waiting for the opponent, then replays the turn
	/// that player ends and has the next.</summary>
	[Fact]
	public void RunningMatchResumedAfterARestart()
	{
		string aDir = PlayerDir(), bDir = PlayerDir();
		using (Player a = new Player(aDir), b = new Player(bDir))
			MatchToTheGenestealersTurn(a, b);
		string[] open = { "click MultiplayerButton", "wait 1", "click CurrentGame", "wait 1", "click CurrentGamesList/CurrentGameButton(Clone)", "wait 1", "click PlaySelectedSlotButton",
			"wait 1", "click ContinueButton", "wait 3", "click PlayButton", "wait 5", "show", "wait 0.1" };
		using (Player a = new Player(aDir), b = new Player(bDir))
		{
			b.Send(open);
			StartTests.AssertInOrder(b.Until("> wait 0.1"), "Joined the game room", "> show", "turn 1, Faction2 to play", "input: UserInput", "lurk zone tile 7: 0 blips",
				"label networkStatusLabel: Your turn");
			a.Send(open);
			StartTests.AssertInOrder(a.Until("> wait 0.1"), "Joined the game room", "> show", "turn 1, Faction2 to play", "input: Processing", "label networkStatusLabel: Waiting for the opponent");
			b.Send("click tile 7", "wait 2", "click tile 39", "wait 5");
			StartTests.AssertInOrder(a.Poll("input: UserInput", "0.2"), "Performing replay", "> show", "turn 2, Faction1 to play", "input: UserInput", "lurk zone tile 7: 1 blips",
				"lurk zone tile 39: 1 blips", "label networkStatusLabel: Your turn");
			Assert.DoesNotContain("Exception", a.Until("> wait 0.1") + b.Until("> wait 0.1"));
		}
	}

	/// <summary>Friends and an invitation in the lobby: B asks A as a friend, A accepts the request (told by a web notification);
	/// A opens a versus match room with a mission and the marines and invites B; B rejects it, is invited again, accepts and
	/// sits in the room; A kicks B and goes back to the lobby too; B removes A from the friends list, and A finds B gone from its
	/// own friends list.</summary>
	[Fact]
	public void LobbyFriendsAndAMatchInvitation()
	{
		using (Player a = new Player(PlayerDir()), b = new Player(PlayerDir()))
		{
			a.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "show");
			a.Until("PlayerButton(Clone)");
			b.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click PlayersList/PlayerButton(Clone)", "wait 1", "show", "click AddInvite", "wait 1", "show", "wait 0.1");
			StartTests.AssertInOrder(b.Until("> wait 0.1"), "> click PlayersList", "> show", "label friendName: Anonymous#", "button AddInvite: Ask as friend", "> click AddInvite");
			a.Send("wait 16", "click FriendRequestsButton", "wait 1", "click FriendsList/PlayerButton(Clone)", "wait 1", "show", "click AcceptFriendRequestButton", "wait 1",
				"click FriendsButton", "wait 1", "click CreateGame", "click CreateNewGame", "wait 1", "click 999_SinOfDamnation", "click 999_SinOfDamnation_SE/Mission 1", "wait 1",
				"click Player1Button", "click Terminator1Button", "wait 1", "click Player2InviteButton", "wait 1", "click FriendsList/PlayerButton(Clone)", "wait 1", "show", "wait 0.1");
			string owner = a.Until("> wait 0.1");
			StartTests.AssertInOrder(owner, "Received notification", "InviteReceived", "> show", "label headerLabel: Friend request", "label friendEmail: anon",
				"button AcceptFriendRequestButton: Accept", "> click CreateNewGame", "> show", "CreateGameScreen", "label missionLabel: Mission 1: Boarding", "button Player1Button: Terminators 1",
				"label Name: Empty", "button Player2InviteButton: Invite [Inactive]");
			b.Send("wait 16", "click Invites", "wait 1", "click InvitesList/InviteButton(Clone)", "wait 1", "show", "click RejectInvite", "wait 1", "show", "wait 0.2");
			string shown = b.Until("> wait 0.2");
			StartTests.AssertInOrder(shown.Substring(shown.IndexOf("> wait 0.1")), "InviteReceived", "> show", "button InviteButton(Clone)", "label missionLabel: SinOfDamnation_SE/Mission 1",
				"button AcceptInvite: Accept", "> click RejectInvite", "> show", "LobbyScreen", "> wait 0.2");
			Assert.DoesNotContain("InviteButton(Clone)", shown.Substring(shown.IndexOf("> click RejectInvite")));
			a.Send("wait 1", "show", "click Player2InviteButton", "wait 1", "click FriendsList/PlayerButton(Clone)", "wait 1", "wait 0.2");
			StartTests.AssertInOrder(a.Until("> wait 0.2").Substring(owner.Length), "> show", "button Player2InviteButton: Invite\n");
			b.Send("wait 16", "click InvitesList/InviteButton(Clone)", "wait 1", "click AcceptInvite", "wait 2", "show", "wait 0.3");
			shown = b.Until("> wait 0.3");
			StartTests.AssertInOrder(shown.Substring(shown.IndexOf("> wait 0.2")), "> click AcceptInvite", "Joined room: game_", "> show", "CreateGameScreen", "label missionLabel: Mission 1: Boarding",
				"label Name: *Anonymous#", "label Name: Anonymous#");
			a.Send("wait 1", "click Player2BanButton", "wait 1", "show", "wait 0.3");
			string kicked = a.Until("> wait 0.3");
			StartTests.AssertInOrder(kicked.Substring(kicked.IndexOf("> click Player2BanButton")), "> show", "CreateGameScreen", ":[-] was removed from the game", "label Name: Empty", "button Player2InviteButton: Invite");
			a.Send("click CreateGameScreen/BackButton", "wait 1", "click FriendsButton", "wait 1", "show", "wait 0.45");
			StartTests.AssertInOrder(a.Until("> wait 0.45").Substring(kicked.Length), "> show", "LobbyScreen", "button PlayerButton(Clone): \n");
			b.Send("wait 1", "show", "click FriendsButton", "wait 1", "click FriendsList/PlayerButton(Clone)", "wait 1", "show", "click DeleteFriendButton", "wait 1", "click FriendsButton", "wait 1", "show", "wait 0.4");
			shown = b.Until("> wait 0.4");
			StartTests.AssertInOrder(shown.Substring(shown.IndexOf("> wait 0.3")), "> show", "LobbyScreen", ":[-] was removed from the game", "> show", "label headerLabel: Friend",
				"button DeleteFriendButton: Remove", "> click DeleteFriendButton", "> show", "LobbyScreen");
			Assert.DoesNotContain("PlayerButton(Clone): \n", shown.Substring(shown.LastIndexOf("> show")).Replace("\r", ""));
			// A, in the lobby, finds B gone from its friends list too
			a.Send("click FriendsButton", "wait 1", "show", "wait 0.5");
			shown = a.Until("> wait 0.5");
			StartTests.AssertInOrder(shown.Substring(shown.LastIndexOf("> wait 0.45")), "> click FriendsButton", "> show", "LobbyScreen", "> wait 0.5");
			Assert.DoesNotContain("PlayerButton(Clone): \n", shown.Substring(shown.LastIndexOf("> show")).Replace("\r", ""));
		}
	}

	/// <summary>A notification put on the web stand-in for a player in the lobby is read (the lobby fetches its slots again) and
	/// confirmed, so the web stand-in lists it no more; back in the main menu the news ticker shows the stand-in's news. After a
	/// restart, still logged in, the player reads the next one in the main menu without going online.</summary>
	[Fact]
	public void NotificationReadAndConfirmedNewsInTheMenu()
	{
		string dir = PlayerDir(), site = "http://127.0.0.1:" + webPort + "/";
		using (HttpClient web = new HttpClient())
		{
			using (Player a = new Player(dir))
			{
				a.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click AccountButton", "click CreateAccountButton", "click NewUserNameInput", "type bob@example.com",
					"click NickNameInput", "type Bob", "click Password1Input", "type secret2", "click Password2Input", "type secret2", "click CreateButton", "wait 1", "show", "wait 0.1");
				a.Until("> wait 0.1");
				web.GetStringAsync(site + "putNotification.jsp?userName=bob@example.com&type=TurnStarted&args=7").Wait();
				Assert.Contains(":TurnStarted:7", web.GetStringAsync(site + "notifications.jsp?userName=bob@example.com").Result);
				a.Send("wait 16", "click BackButton", "click BackButton", "wait 16", "show", "wait 0.2");
				StartTests.AssertInOrder(a.Until("> wait 0.2"), "> wait 0.1", "Received notification: ", ":TurnStarted", "arg: 7", "> show", "MainMenuScreen", "label NewsText: Welcome to the online games");
				Assert.DoesNotContain("#not:", web.GetStringAsync(site + "notifications.jsp?userName=bob@example.com").Result);
			}
			using (Player again = new Player(dir))
			{
				again.Send("wait 1", "show", "wait 0.3");
				Assert.DoesNotContain("Received notification", again.Until("> wait 0.3"));
				web.GetStringAsync(site + "putNotification.jsp?userName=bob@example.com&type=TurnStarted&args=8").Wait();
				again.Send("wait 16", "show", "wait 0.4");
				StartTests.AssertInOrder(again.Until("> wait 0.4"), "> wait 0.3", "Received notification: ", ":TurnStarted", "arg: 8", "> show", "MainMenuScreen");
			}
		}
	}

	/// <summary>The account panel's refusals pop up with their text: a login with a wrong password, a new account whose name is
	/// not an e-mail address, and one whose name is taken (the player's own, after logging out).</summary>
	[Fact]
	public void LoginAndAccountRefusalsShowTheirText()
	{
		using (Player a = new Player(PlayerDir()))
		{
			a.Send("click LanguageButtonUS", "click MultiplayerButton", "wait 1", "click AccountButton", "click UserNameInput", "type nobody@example.com", "click PasswordInput",
				"type wrong", "click LoginButton", "wait 1", "show", "key Return", "wait 1", "click CreateAccountButton", "click NewUserNameInput", "type carol", "click NickNameInput",
				"type Carol", "click Password1Input", "type pw", "click Password2Input", "type pw", "click CreateButton", "wait 1", "show", "key Return", "wait 1", "click NewUserNameInput",
				"type carol@example.com", "click CreateButton", "wait 1", "click LogoutButton", "wait 2", "click CreateAccountButton", "click CreateButton", "wait 1", "show", "wait 0.1");
			StartTests.AssertInOrder(a.Until("> wait 0.1"), "> click LoginButton", "> show", "NetworkNotification", "label descriptionLabel: Unknown user or wrong password",
				"label pressAnyKeyLabel: Press any key to continue", "> click CreateButton", "> show", "NetworkNotification", "label descriptionLabel: The user name must be an e-mail address.",
				"> click LogoutButton", "> click CreateButton", "> show", "button NewUserNameInput: carol@example.com", "NetworkNotification", "label descriptionLabel: The user name is taken");
		}
	}

	/// <summary>A run of the program fed commands one by one, its output read as it comes.</summary>
	sealed class Player : IDisposable
	{
		readonly Process process;
		readonly StringBuilder output = new StringBuilder();

		public Player(string dir)
		{
			ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\"")
			{ WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
			start.Environment["ENGINE_PERSISTENT_DATA_PATH"] = dir;
			start.Environment["XDG_CONFIG_HOME"] = dir;
			process = Process.Start(start);
			process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
		}

		public void Send(params string[] commands)
		{
			foreach (string c in commands) process.StandardInput.WriteLine(c);
			process.StandardInput.Flush();
		}

		/// <summary>The output from now on once a board shown holds text: two seconds run and the board shown at a time (25 times at
		/// most), each time marked by a wait of mark and the count.</summary>
		public string Poll(string text, string mark)
		{
			int from;
			lock (output) from = output.Length;
			string polled = "";
			for (int i = 1; i <= 25 && !polled.Contains(text); i++)
			{
				Send("wait 2", "show", "wait " + mark + i.ToString("00"));
				polled = Until("> wait " + mark + i.ToString("00")).Substring(from);
			}
			return polled;
		}

		/// <summary>The output once it holds text (60 s at most).</summary>
		public string Until(string text)
		{
			for (DateTime end = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < end; Thread.Sleep(50))
				lock (output) if (output.ToString().Contains(text)) return output.ToString();
			lock (output) throw new TimeoutException("'" + text + "' missing in:\n" + output);
		}

		public void Dispose()
		{
			try { process.StandardInput.WriteLine("quit"); process.StandardInput.Close(); } catch (IOException) { }
			if (!process.WaitForExit(20000)) process.Kill();
			process.Dispose();
		}
	}
}
