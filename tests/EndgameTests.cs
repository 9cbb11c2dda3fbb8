using System.IO;
using System.Linq;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;
using static Mission;

/// <summary>The mission's end and the campaign after it, saving and loading a game, the profile across restarts: Mission 1
/// played from the start (its exit zone on tile 32 wins it; the squad facing the walls falls to the genestealers), the quick save
/// keys and the in-mission save loaded from the main menu, the campaign after a restart; Fall of Jotunheim's first mission won from the hub.</summary>
public class EndgameTests
{
	/// <summary>The squad deployed, no marine selected yet.</summary>
	static readonly string[] ToDeploy = PlayMissionTests.ToDeploy.Concat(PlayMissionTests.Deploy.Take(PlayMissionTests.Deploy.Length - 1)).ToArray();

	/// <summary>A marine walks into the exit zone: the mission end screen with the XP, continue, the campaign screen.</summary>
	internal static readonly string[] Win = ToDeploy.Concat(new[] { "click Squad1/Unit 4", "click tile 32", "click tile 32", "click tile 32", "wait 3", "show",
		"wait 25", "show", "click ContinueButton", "wait 5", "show" }).ToArray();

	/// <summary>From the hub to the main menu through the Esc menu.</summary>
	static readonly string[] ToMainMenu = { "key Escape", "click MainMenuButton", "wait 2", "show", "wait 7", "show", "quit" };

	static string NewDir()
	{
		string dir = Directory.CreateTempSubdirectory("endgame").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return dir;
	}

	[Fact]
	public void AMarineInTheExitZoneWinsAndTheCampaignUnlocksTheNextMission()
	{
		// on the map: a locked mission hovered fades the other paths, a completed one then a marine fade them back
		string output = StartTests.Run(NewDir(), Win.Concat(new[] { "click Mission3/StoryMission(Clone)", "click Mission1/StoryMission(Clone)", "click Unit1",
			"wait 1", "show" }).Concat(ToMainMenu).ToArray());
		StartTests.AssertInOrder(output, "> show", "Finished, turn 2", "tile -1", "label titleLabel: Mission completed",
			"label missionNameLabel: Mission 1: Boarding", "button ContinueButton: Continue", "slider xpBar:", "label headingUILabel: Victory",
			"button replayButton: Replay", "button nextMissionButton: Next mission", "label Survivors: 5/5",
			"> show", "label label3: 0 XP", "> click ContinueButton", "> show", "scene MainMenu", "GameScreen", "SquadButtons",
			"Mission1/StoryMission(Clone): Mission 1: Boarding (completed)", "Mission2/StoryMission(Clone): Mission 2 (available)",
			"> click Unit1", "> show", "UnitScreen", "label nameLabel: Sergeant ",
			// the campaign banner's unlock, queued by the debriefing, is shown once the main menu is in (after a personal banner part's, if one came)
			"> click MainMenuButton", "> show", "MainMenuScreen", "GlobalNotification", "label headingLabel: Banner",
			"label subHeadingLabel: Campaign banner progress", "label descriptionLabel: Mission 1: Boarding");
		// the XP bars filled with the mission's XP
		string end = output.Substring(output.IndexOf("> wait 25"));
		Assert.All(end.Substring(0, end.IndexOf("> click ContinueButton")).Split('\n').Where(l => l.Contains("slider xpBar:")),
			l => Assert.True(float.Parse(l.Substring(l.LastIndexOf('=') + 1), System.Globalization.CultureInfo.InvariantCulture) > 0.3f, l));
	}

	[Fact]
	public void FallOfJotunheimsFirstMissionIsPlayedFromTheHubToItsWin()
	{
		// its own level and scene: the squad deployed on 10-12/21-22, the marine on 22 walks into the lift (tile 32)
		string output = StartTests.Run(NewDir(), NewGameTests.ToHub.Select(c => c == "click SinOfDamnation" ? "click FallOfJotunheim" : c).Concat(new[] {
			"click Mission1/StoryMission(Clone)", "click ConfirmButton", "wait 3", "show", "click PlayButton", "wait 2", "click ConfirmButton", "wait 10", "show",
			"click tile 12", "click Squad1/Unit 2", "click tile 11", "click Squad1/Unit 3", "click tile 10", "click Squad1/Unit 4", "click tile 22",
			"click Squad1/Unit 5", "click tile 21", "wait 2", "click Squad1/Unit 4", "click tile 32", "click tile 32", "click tile 32", "wait 3", "show",
			"wait 25", "click ContinueButton", "wait 5", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "scene loadingProgress", "label objectivesLabel: Get a marine into the lift.",
			"button PlayButton: Play", "> show", "board FallOfJotunheim_SE/Mission 1: Game, turn 2, Faction1 to play", "action PlaceUnitActionView: tiles 10 11 12 21 22",
			"label label: 1. Reach the lift: 0 of 1 marines in the lift", "> show", "Finished, turn 2", "unit 1004 ", " tile -1 ", " exited",
			"mission over: Faction1 won", "label label: 1. Reach the lift: 1 of 1 marines in the lift", "label titleLabel: Mission completed",
			"label headingUILabel: Victory", "label Survivors: 5/5", "> click ContinueButton", "> show", "scene MainMenu", "MissionSelectScreenFOJ",
			"Mission1/StoryMission(Clone): ", " (completed)", "Mission2/StoryMission(Clone): ", " (available)");
	}

	/// <summary>The squad deployed, each marine turned to face a wall (a unit selected, its tile clicked twice, the wall's side): a genestealer
	/// can never stand in front of one, so no marine strikes back and no genestealer dies (no win by kills).</summary>
	static readonly string[] FacingWalls = ToDeploy.Concat(new[] { 22, 21, 20, 31, 30 }.SelectMany((tile, i) => new[] { "click Squad1/Unit " + (i + 1),
		"click tile " + tile, "wait 1", "click tile " + tile, "click tile " + (tile < 30 ? tile - 10 : tile + 10), "wait 1" })).ToArray();

	[Fact]
	public void EveryMarineDeadShowsTheDefeatAndContinueLeavesTheMissionOpen()
	{
		// the marines end their turns until the genestealers have killed them all (two or three of their turns; ten are allowed)
		string output = StartTests.Run(NewDir(), FacingWalls.Concat(new[] { "show" }).Concat(Enumerable.Repeat(new[] { "key T", "click YesButton", "wait 25" }, 10)
			.SelectMany(c => c)).Concat(new[] { "show", "click ContinueButton", "wait 5", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "> show", " tile 22 facing North", " tile 21 facing North", " tile 20 facing North", " tile 31 facing South",
			" tile 30 facing South", "> show", ": Finished, turn", "label titleLabel: Mission failed", "label headingUILabel: Defeated",
			"button replayButton: Replay", "button nextMissionButton: Next mission [Inactive]", "button MainMenuButton: Main menu", "label Kills: 0",
			"label Survivors: 0/5", "> click ContinueButton", "> show", "scene MainMenu", "Mission1/StoryMission(Clone): Mission 1: Boarding (available)",
			"Mission2/StoryMission(Clone): Mission 2 (locked)");
		string end = output.Substring(output.LastIndexOf("> show", output.IndexOf("> click ContinueButton")));
		Assert.Equal(5, end.Split('\n').Count(l => l.Contains("Faction1) tile -1 ") && l.Contains(" dead")));
	}

	[Fact]
	public void Rules_TheObjectivesTheWinningActionCompletesPayTheirXp()
	{
		SHModel model = MarineTurn();
		WorldModel.Instance.CurrentCampaignKey = "SinOfDamnation";
		WorldModel.Instance.CurrentCampaign.SetInGameMission(WorldModel.Instance.CurrentCampaign.GetMission(model.LevelName).HashIndex);
		// the reinforcements came (objective 1, as the level's trigger brings them) and both died: the kills' trigger completes
		// objective 2 and wins in the action that follows
		int[] before = model.GetAliveGameUnits(UnitFaction.Faction2).Cast<SHUnit>().Select(u => u.Id).ToArray();
		foreach (string effect in new[] { "Level.Zone_Corridor.Spawn.Genestealers=1", "Level.Zone_Corridor2.Spawn.Genestealers=1", "Var2=1" })
			Expression.Parse(effect).Execute();
		foreach (SHUnit alien in model.GetAliveGameUnits(UnitFaction.Faction2).Cast<SHUnit>().Where(u => !before.Contains(u.Id)))
			alien.KillUnit();
		Do(new TurnUnitAction((SHUnit)model.GetAliveGameUnits(UnitFaction.Faction1)[0], TurnType.Left));
		EngineLoop.Run(15f);
		Assert.True(IngameGUIManager.Instance.IsMissionEnded);
		Assert.Equal(new[] { 1, 2 }, model.ObjectiveXP.Keys.OrderBy(k => k));
		Assert.All(model.GetAliveGameUnits(UnitFaction.Faction1).Cast<SHUnit>(), u => Assert.Equal(200, model.GetEndMissionUnitData(u).ObjectiveXp.Values.Sum()));
	}

	[Fact]
	public void ASaveInTheMissionIsListedLoadedAsItWasAndDeleted()
	{
		// the quick load key with no quick save does nothing; the quick save key, a move, the quick load key: the mission as quick saved
		string[] move = { "click Squad1/Unit 1", "click tile 23", "click tile 23", "click tile 23", "wait 3" };
		string output = StartTests.Run(NewDir(), ToDeploy.Concat(new[] { "key F9", "wait 3", "show", "key F5" }).Concat(move).Concat(new[] { "show", "key F9",
			"wait 8", "show" }).Concat(move).Concat(new[] { "key Escape", "click SaveButton", "click CreateNewButton", "show", "key Escape", "click LoadButton",
			"click SaveSlotButton(Clone)", "show", "click loadGameButton", "wait 5", "show", "key Escape", "click QuitButton", "click YesButton", "wait 3", "show",
			"click LoadGameButton", "click SaveLoadButton", "show", "click SaveGameSlot(Clone)", "click SaveLoadButton", "wait 5", "show",
			"key Escape", "click QuitButton", "click YesButton", "wait 3", "click LoadGameButton", "click SaveGameSlot(Clone)", "click DeleteButton",
			"click YesButton", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "> key F9", "> show", "scene game", "turn 2, Faction1 to play", " tile 22 ", "> key F5", "> show",
			"unit 1001 ", " tile 23 ", "> key F9", "> show", "scene game", "input: UserInput", "unit 1001 ", " tile 22 ");
		string quick = output.Substring(output.IndexOf("> key F5"));
		Assert.Equal(Board(output, output.IndexOf("> key F9")).Split('\n').Where(l => l.Contains("unit ")), Board(quick, quick.IndexOf("> key F9")).Split('\n').Where(l => l.Contains("unit ")));
		StartTests.AssertInOrder(output, "> click CreateNewButton", "> show", "turn 2, Faction1 to play", "unit 1001 ", " tile 23 ",
			// in the mission, Load: a slot clicked is selected and the load button activated, which loads it
			"> click SaveSlotButton(Clone)", "> show", "button SaveSlotButton(Clone): Mission 1: Boarding [Selected]", "button loadGameButton: Load\n",
			"> click loadGameButton", "> show", "scene game", "input: UserInput", "unit 1001 ", " tile 23 ",
			"> click YesButton", "> show", "scene MainMenu", "button ContinueLatestGameButton: Continue", "button LoadGameButton: Load game",
			"> click LoadGameButton", "> click SaveLoadButton", "> show", "LoadGameScreen", "button SaveLoadButton: Load [Inactive]",
			"button SaveGameSlot(Clone): Save", "button SaveGameSlot(Clone): Quicksave", "button SaveGameSlot(Clone): Autosave", "> click SaveGameSlot", "> click SaveLoadButton", "> show", "scene game",
			"turn 2, Faction1 to play", "input: UserInput", "unit 1001 ", " tile 23 ", "button Unit 1:");
		// the loaded mission is the saved one: the sergeant's facing and AP as saved
		string saved = Board(output, output.IndexOf("> click CreateNewButton")), loaded = Board(output, output.IndexOf("> click SaveLoadButton", output.IndexOf("> click SaveGameSlot")));
		Assert.Equal(saved.Split('\n').Where(l => l.Contains("unit ")), loaded.Split('\n').Where(l => l.Contains("unit ")));
		string list = output.Substring(output.IndexOf("> click LoadGameButton"));
		int before = Count(list.Substring(0, list.IndexOf("> click SaveGameSlot")), "button SaveGameSlot(Clone)");
		int after = Count(output.Substring(output.LastIndexOf("> show")), "button SaveGameSlot(Clone)");
		Assert.Equal(before - 1, after);
	}

	[Fact]
	public void TheEndScreensCompletionTimeIsTheMissionsPlayTimeKeptInASave()
	{
		// a minute played, quick saved and quick loaded, then won: the time counts on from the save's
		string output = StartTests.Run(NewDir(), ToDeploy.Concat(new[] { "wait 60", "key F5", "key F9", "wait 8" }).Concat(Win.Skip(ToDeploy.Length))
			.Concat(new[] { "quit" }).ToArray());
		StartTests.AssertInOrder(output, "> key F9", "label titleLabel: Mission completed", "label CompletionTime: 0:0");
		string time = output.Substring(output.IndexOf("label CompletionTime: ") + "label CompletionTime: ".Length).Split('\n')[0];
		System.TimeSpan played = System.TimeSpan.Parse(time);
		Assert.InRange(played.TotalSeconds, 70, 180);
	}

	[Fact]
	public void AfterARestartContinueBringsBackTheCampaignItsSquadAndTheBannerProgress()
	{
		string dir = NewDir();
		// a quick save before the winning move (a won mission is not offered again on the map)
		string first = StartTests.Run(dir, ToDeploy.Concat(new[] { "key F5" }).Concat(Win.Skip(ToDeploy.Length))
			.Concat(new[] { "click Unit1", "wait 2", "show", "quit" }).ToArray());
		string hub = first.Substring(first.LastIndexOf("> click ContinueButton"), first.IndexOf("> click Unit1") - first.LastIndexOf("> click ContinueButton"));
		string[] squad = hub.Split('\n').Where(l => l.Contains("button Unit")).ToArray();
		Assert.Equal(10, squad.Length);
		// after the restart: the campaign, the squad, the sergeant's rank, level and XP; Mission 1 won again from the quick save (the
		// autosave after the win deleted) brings no banner progress
		string second = StartTests.Run(dir, new[] { "show", "click ContinueLatestGameButton", "wait 5", "show", "click Unit1", "wait 2", "show" }
			.Concat(ToMainMenu.SkipLast(1)).Concat(new[] { "click LoadGameButton", "click SaveGameSlot(Clone)", "click DeleteButton", "click YesButton",
			"click SaveLoadButton", "wait 8" }).Concat(Win.Skip(ToDeploy.Length)).Concat(ToMainMenu.SkipLast(1))
			.Concat(new[] { "click NewGameButton", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(second, "scene MainMenu", "button ContinueLatestGameButton: Continue", "> show", "GameScreen", "SquadButtons",
			"Mission1/StoryMission(Clone): Mission 1: Boarding (completed)", "Mission2/StoryMission(Clone): Mission 2 (available)",
			"> click Unit1", "> show", "UnitScreen", "> click SaveLoadButton", "label titleLabel: Mission completed", "> click MainMenuButton", "> show",
			"MainMenuScreen",
			// the tutorial seen: a new game offers it no more
			"> click NewGameButton", "> show", "label titlePanelLabel: Choose your chapter");
		Assert.All(squad, unit => Assert.Contains(unit, second));
		Assert.Equal(3, Sergeant(first).Length);
		Assert.Equal(Sergeant(first), Sergeant(second));
		Assert.DoesNotContain("Campaign banner progress", second.Substring(second.LastIndexOf("> click MainMenuButton")));
	}

	/// <summary>The unit screen's rank, level and XP lines after the first click on Unit1.</summary>
	static string[] Sergeant(string output)
	{
		string screen = output.Substring(output.IndexOf("UnitScreen", output.IndexOf("> click Unit1")));
		return screen.Split('\n').TakeWhile(l => !l.StartsWith(">")).Where(l => l.Contains("rankLabel") || l.Contains("levelLabel") || l.Contains("xpSlider")).ToArray();
	}

	static string Board(string output, int from)
	{
		int show = output.IndexOf("> show", from);
		return output.Substring(show, output.IndexOf("GUI 2D", show) - show);
	}

	static int Count(string text, string part) { return text.Split('\n').Count(l => l.Contains(part)); }
}
