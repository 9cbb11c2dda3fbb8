using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>The tutorial and the endless mode from the start, through the program's own scene list.</summary>
public class ModesTests
{
	static string Run(params string[] commands)
	{
		string dir = Directory.CreateTempSubdirectory("modes").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return StartTests.Run(dir, commands);
	}

	/// <summary>A tutorial mission from its deploy to the won end (a marine one step past the deploy zone), Continue into the hub.</summary>
	static readonly string[] TutorialMission = { "click PlayButton", "wait 3", "click CloseTutorialButton", "click ConfirmButton", "wait 10",
		"click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31",
		"click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1", "click tile 23", "click tile 23", "click tile 23", "wait 6",
		"click tile 23", "click tile 23", "click tile 23", "wait 8", "show", "click ContinueButton", "wait 6", "show" };

	/// <summary>Yes on the first game's popup leads into the tutorial's first mission; its hints show and are closed; the move step
	/// waits while a marine walks elsewhere and advances once one stands on the marked tiles; the mission is won at the corridor's end.
	/// Each won tutorial mission leads to the hub's next phase and its steps (wargear, attributes, the missions; the psyker swapped in)
	/// (the level-up forced in phase 3 shows its unlock notices one after the other) up to the closing message after Intro 4, which
	/// returns to the main menu; the settings applied, after a restart New game brings no first-game popup.</summary>
	[Fact]
	public void TheTutorialPlayedToItsEndAndNoFirstGamePopupAfterARestart()
	{
		string dir = Directory.CreateTempSubdirectory("modes").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string[] commands = new[] { "click LanguageButtonUS", "click NewGameButton", "show", "click StartTutorialPopup/YesButton", "wait 3", "show",
			"click PlayButton", "wait 3", "show", "click CloseTutorialButton", "click ConfirmButton", "wait 10", "show", "click CloseTutorialButton",
			"click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31",
			"click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1", "click tile 23", "click tile 23", "click tile 23", "wait 6", "show",
			"click tile 24", "click tile 24", "click tile 24", "wait 6", "show", "click CloseTutorialButton", "key T", "click YesButton", "wait 20",
			"click tile 26", "click tile 26", "click tile 26", "wait 8", "show", "click ContinueButton", "wait 6", "show",
			"click CloseTutorialButton", "click Mission2/StoryMission(Clone)", "click ConfirmButton", "wait 3" }
			.Concat(TutorialMission).Concat(new[] { "click CloseTutorialButton", "click Slot1", "show", "click CloseTutorialButton", "click StatsButton", "show",
			"click CloseTutorialButton", "click 6 MissionsButton", "show", "click CloseTutorialButton", "click Mission3/StoryMission(Clone)",
			"click ConfirmButton", "wait 3" }).Concat(TutorialMission).Concat(new[] { "click CloseTutorialButton", "click Reserve1", "click Unit1/Unit1SwapButton",
			"show", "click CloseTutorialButton", "click 6 MissionsButton", "click Mission4/StoryMission(Clone)", "click ConfirmButton", "wait 3" })
			.Concat(TutorialMission).Concat(new[] { "click CloseTutorialButton", "wait 4", "show", "quit" }).ToArray();
		string output = StartTests.Run(dir, commands);
		StartTests.AssertInOrder(output, "label Label: This is your first game. Do you want to play the tutorial first?", "button YesButton: Yes", "> show",
			"scene loadingProgress", "label MissionNameLabel: Tutorial 1: First steps", "> show", "scene game", "board Tutorial/Intro 1",
			"label label: 1. Reach the end of the corridor", "label Text: Deploy your marines", "button CloseTutorialButton: Continue",
			"> show", "label Text: Move a marine", "> show", "unit 1001 ", " tile 23 ", "> click tile 24", "> show", " tile 24 ",
			"label Text: Well done. Now walk a marine to the end of the corridor.", "button CloseTutorialButton: Continue",
			"> show", "board Tutorial/Intro 1: Finished", " tile 26 ", "mission over: Faction1 won", "label headingUILabel: Victory",
			"> show", "GameScreen", "label Text: This is the hub", "Mission2/StoryMission(Clone): Tutorial 2: Both squads (available)",
			"board Tutorial/Intro 2", "label label: 1. Step out of the deploy zone", "> show", "label titleLabel: New skill unlocked", "label descriptionLabel: Quick turn",
			"label Text: Open the wargear of a marine.", "> show", "label Text: Open the attributes of a marine.",
			"> show", "label titleLabel: New equipment unlocked", "label descriptionLabel: Motion detector", "label Text: Spend a point on an attribute.",
			"button 6 MissionsButton: Missions", "> show", "label Text: Pick the next mission on the map.",
			"Mission3/StoryMission(Clone): Tutorial 3: Cleansing (available)", "board Tutorial/Intro 3", "> show", "label Text: Swap a psyker into your squad.",
			"> show", "label Text: A psyker can use psychic powers in a mission.", "button 6 MissionsButton: Missions", "board Tutorial/Intro 4",
			"> show", "label Text: You have finished the tutorial.", "> show", "MainMenuScreen", "button NewGameButton: New game");
		string waiting = output.Substring(output.IndexOf("> click tile 23"), output.IndexOf("> click tile 24") - output.IndexOf("> click tile 23"));
		Assert.DoesNotContain("label Text:", waiting);

		string restarted = StartTests.Run(dir, "click NewGameButton", "show", "quit");
		StartTests.AssertInOrder(restarted, "> show", "NewGameScreen", "button UltraMarinesButton: Ultramarines");
		Assert.DoesNotContain("button YesButton", restarted);
	}

	/// <summary>The Game mode button opens the endless mode screen, which takes a seed and offers a new squad.</summary>
	[Fact]
	public void GameModeOpensTheEndlessModeScreenWhichTakesASeed()
	{
		string output = Run("click LanguageButtonUS", "click GameMode", "show", "click SeedInput", "type 12345", "show", "click BackButton", "show", "quit");
		StartTests.AssertInOrder(output, "> show", "EndlessModeScreen", "label Title: Endless mode", "button SeedInput: ",
			"button RandomSquadButton: Play with a new squad", "> show", "button SeedInput: 12345", "> show", "MainMenuScreen", "button GameMode: Game mode");
	}

	/// <summary>The endless level a seed generates, as `show` prints it in the game scene after Play with a new squad (of a random chapter).</summary>
	static string EndlessLevel(string seed)
	{
		string output = Run("click LanguageButtonUS", "click GameMode", "click SeedInput", "type " + seed, "click RandomSquadButton", "wait 3",
			"show", "click PlayButton", "wait 3", "show", "quit");
		StartTests.AssertInOrder(output, "> show", "scene loadingProgress", "label MissionNameLabel: Endless mode", "button PlayButton: Play",
			"> show", "scene game", "endless Profile_1 seed " + seed + ", ", "ExitRoom", "; exit tiles ", "button ConfirmButton: Confirm deployment");
		int at = output.IndexOf("  endless ");
		return output.Substring(at, output.IndexOf('\n', at) - at);
	}

	/// <summary>A typed seed generates the endless level from the shipped profile and pieces and plays it in the game scene: the same
	/// seed gives the same level, another seed another one.</summary>
	[Fact]
	public void TheSeedGeneratesTheEndlessLevelPlayedInTheGameScene()
	{
		string first = EndlessLevel("12345");
		Assert.Contains("EntranceRoom", first);
		Assert.Equal(first, EndlessLevel("12345"));
		Assert.NotEqual(first, EndlessLevel("999").Replace("seed 999", "seed 12345"));
	}

	/// <summary>An endless level's deploy (the genestealers' blips placed by the AI, the marines on the entrance room's tiles) and the
	/// sergeant walked two tiles on into the exit zone.</summary>
	static string[] EndlessMission(string tiles, string exit) => new[] { "click ConfirmButton", "wait 10" }.Concat(tiles.Split(' ').Select((t, i) =>
		(i == 0 ? "" : "click Squad1/Unit " + (i + 1) + "\n") + "click tile " + t)).SelectMany(c => c.Split('\n')).Concat(new[] { "wait 2",
		"click Squad1/Unit 1" }).Concat(Enumerable.Repeat("click tile " + exit, 3)).Concat(new[] { "wait 6" })
		.Concat(Enumerable.Repeat("click tile " + exit, 3)).Concat(new[] { "wait 10", "show" }).ToArray();

	/// <summary>Seed 999 played to the end of its run: the first level won when a marine leaves through the exit; Continue generates
	/// the next level from the run's next seed; it is won too, which completes the run: the mission end screen shows each mission's
	/// score (EndlessModeScore) and the total, submitted to the store's leaderboard for the seed and read back (a new high score).
	/// Continue returns to the main menu; Game mode lists the run's save, whose squads are offered once it is picked (squad 2 is deployed
	/// under its own name); a second run with a new squad starts again from the first profile.</summary>
	[Fact]
	public void AnEndlessRunPlayedToItsEndAndItsScoreOnTheLeaderboard()
	{
		string output = Run(new[] { "click LanguageButtonUS", "click GameMode", "click SeedInput", "type 999", "click RandomSquadButton", "wait 3",
			"click PlayButton", "wait 3" }.Concat(EndlessMission("2 1 0 7 6", "4")).Concat(new[] { "click ContinueButton", "wait 8", "show",
			"click PlayButton", "wait 3" }).Concat(EndlessMission("7 8 9 3 4", "5")).Concat(new[] { "click ContinueButton", "wait 8", "show", "click GameMode", "show",
			"click SaveGameSlot(Clone)", "show", "click Squad2Button", "wait 3", "click PlayButton", "wait 3", "show", "key Escape", "click QuitButton",
			"click YesButton", "wait 5", "click GameMode", "click SeedInput", "type 999", "click RandomSquadButton", "wait 3", "click PlayButton", "wait 3", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "endless Profile_1 seed 999, 2x5: Ent_1 EntranceRoom 0:0 North, Exit_3 ExitRoom 0:3 North; exit tiles 4 9",
			"(Sergeant, Faction1) tile -1 ", "mission over: Faction1 won", "label titleLabel: Mission completed",
			"button ContinueButton: Continue", "> show", "scene loadingProgress", "label MissionNameLabel: Endless mode",
			"endless Profile_2 seed 999, 2x5: Ent_1 EntranceRoom 0:2 South, Exit_3 ExitRoom 0:0 South; exit tiles 5 0",
			"mission over: Faction1 won", "label titleLabel: Endless mode completed", "label endlessModeComplete: Scored in the missions: ",
			" * ", "TOTAL: ", ". New high score reached!", "> click ContinueButton", "> show", "MainMenuScreen", "> click GameMode", "> show",
			"EndlessModeScreen", "button SaveGameSlot(Clone): Autosave", "> show", "button SaveGameSlot(Clone): Autosave [Selected]", "button Squad1Button: Play ",
			"> click PlayButton", "> show", "endless Profile_1 seed 999, 2x5: Ent_1 EntranceRoom 0:0 North");
		Assert.Equal(2, Regex.Matches(output, "mission over: Faction1 won").Count);
		string squad2 = Regex.Match(output, "button Squad2Button: Play (.+)").Groups[1].Value;
		StartTests.AssertInOrder(output, "> click Squad2Button", "label squadNameLabel: " + squad2.ToUpperInvariant() + "\n");
		Assert.DoesNotContain("Exception", output);
	}

	/// <summary>The leaderboard, ready on its first use, takes a score only for a seed of Profiles/LeaderboardSeeds; the store keeps the best and it is read back.</summary>
	[Fact]
	public void TheLeaderboardRefusesASeedNotInItsListAndKeepsTheBestScoreOfAListedOne()
	{
		// the leaderboard inits itself on its first use
		EndlessModeLeaderboard board = EndlessModeLeaderboard.Instance;
		Assert.Equal(EndlessModeLeaderboard.States.Ready, board.State);
		ManagedSteam.Stats stats = Steamworks.SteamInterface.Stats;
		board.SubmitScore(4, 5000);
		Assert.Equal(EndlessModeLeaderboard.States.Ready, board.State);
		Assert.False(board.SubmittedNewScore);
		foreach (int score in new[] { 3000, 2000 })
		{
			board.SubmitScore(12345, score);
			Assert.Equal(EndlessModeLeaderboard.States.GettingLeaderboard, board.State);
			Steamworks.SteamInterface.Update();
			Steamworks.SteamInterface.Update();
			Assert.Equal(EndlessModeLeaderboard.States.Ready, board.State);
			Assert.Equal(score == 3000, board.SubmittedNewScore);
		}
		string found = null;
		stats.LeaderboardFindResult += (result, failure) => found = stats.GetLeaderboardName(result.Leaderboard) + " " + stats.GetLeaderboardEntryCount(result.Leaderboard);
		stats.FindLeaderboard("seed_12345");
		Steamworks.SteamInterface.Update();
		Assert.Equal("seed_12345 1", found);
		stats.FindLeaderboard("seed_4");
		Steamworks.SteamInterface.Update();
		Assert.Equal(" 0", found);
	}
}
