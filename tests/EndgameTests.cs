using System.IO;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;
using static Mission;

/// <summary>The mission's end and the campaign after it, saving and loading a game, the profile across restarts: Mission 1
/// played from the start (its exit zone on tile 32 wins it), the defeat on the Mission fixture (the aliens killing every
/// marine takes too long to script), the in-mission save loaded from the main menu, the campaign after a restart.</summary>
public class EndgameTests
{
	/// <summary>The squad deployed, no marine selected yet.</summary>
	static readonly string[] ToDeploy = PlayMissionTests.ToDeploy.Concat(PlayMissionTests.Deploy.Take(PlayMissionTests.Deploy.Length - 1)).ToArray();

	/// <summary>A marine walks into the exit zone: the mission end screen with the XP, continue, the campaign screen.</summary>
	internal static readonly string[] Win = ToDeploy.Concat(new[] { "click Squad1/Unit 4", "click tile 32", "click tile 32", "click tile 32", "wait 3", "show",
		"wait 25", "show", "click ContinueButton", "wait 5", "show" }).ToArray();

	static string NewDir()
	{
		string dir = Directory.CreateTempSubdirectory("endgame").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return dir;
	}

	[Fact]
	public void Job1_AMarineInTheExitZoneWinsAndTheCampaignUnlocksTheNextMission()
	{
		string output = StartTests.Run(NewDir(), Win.Concat(new[] { "quit" }).ToArray());
		StartTests.AssertInOrder(output, "> show", "Finished, turn 2", "tile -1", "label titleLabel: Mission completed",
			"label missionNameLabel: Mission 1: Boarding", "button ContinueButton: Continue", "slider xpBar:", "label headingUILabel: Victory",
			"button replayButton: Replay", "button nextMissionButton: Next mission", "label Survivors: 5/5",
			"> show", "label label3: 0 XP", "> click ContinueButton", "> show", "scene MainMenu", "GameScreen", "SquadButtons",
			"Mission1/StoryMission(Clone): Mission 1: Boarding (completed)", "Mission2/StoryMission(Clone): Mission 2 (available)");
		// the XP bars filled with the mission's XP
		string end = output.Substring(output.IndexOf("> wait 25"));
		Assert.All(end.Substring(0, end.IndexOf("> click ContinueButton")).Split('\n').Where(l => l.Contains("slider xpBar:")),
			l => Assert.True(float.Parse(l.Substring(l.LastIndexOf('=') + 1), System.Globalization.CultureInfo.InvariantCulture) > 0.3f, l));
	}

	[Fact]
	public void Job2_EveryMarineDeadShowsTheDefeatWithReplayAndKeepsTheMissionOpen()
	{
		SHModel model = MarineTurn();
		// the mission as the campaign screen starts it (CampaignModel.StartMission)
		WorldModel.Instance.CurrentCampaignKey = "SinOfDamnation";
		WorldModel.Instance.CurrentCampaign.SetInGameMission(WorldModel.Instance.CurrentCampaign.GetMission(model.LevelName).HashIndex);
		Deploy(1001, 22);
		foreach (SHUnit marine in model.GetAliveGameUnits(UnitFaction.Faction1))
			marine.KillUnit();
		Do(new NextTurnAction());
		EngineLoop.Run(15f); // the game scene plays the end: the mission end screen and the debriefing
		Assert.True(IngameGUIManager.Instance.IsMissionEnded);
		string[] labels = Object.FindObjectsOfType<UILabel>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.gameObject.name + ": " + l.text).ToArray();
		Assert.Contains("titleLabel: Mission failed", labels);
		Assert.Contains("headingUILabel: Defeated", labels);
		Assert.Contains("Label: Replay", labels);
		Assert.False(WorldModel.Instance.CurrentCampaign.InGameMission.Completed);
	}

	[Fact]
	public void Job3_ASaveInTheMissionIsListedLoadedAsItWasAndDeleted()
	{
		string output = StartTests.Run(NewDir(), ToDeploy.Concat(new[] { "click Squad1/Unit 1", "click tile 23", "click tile 23", "click tile 23", "wait 3",
			"key Escape", "click SaveButton", "click CreateNewButton", "show", "key Escape", "click QuitButton", "click YesButton", "wait 3", "show",
			"click LoadGameButton", "show", "click SaveGameSlot(Clone)", "click SaveLoadButton", "wait 5", "show",
			"key Escape", "click QuitButton", "click YesButton", "wait 3", "click LoadGameButton", "click SaveGameSlot(Clone)", "click DeleteButton",
			"click YesButton", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "> click CreateNewButton", "> show", "turn 2, Faction1 to play", "unit 1001 ", " tile 23 ",
			"> click YesButton", "> show", "scene MainMenu", "button ContinueLatestGameButton: Continue", "button LoadGameButton: Load game",
			"> click LoadGameButton", "> show", "LoadGameScreen", "button SaveGameSlot(Clone): Save", "> click SaveLoadButton", "> show", "scene game",
			"turn 2, Faction1 to play", "input: UserInput", "unit 1001 ", " tile 23 ", "button Unit 1:");
		// the loaded mission is the saved one: the sergeant's facing and AP as saved
		string saved = Board(output, output.IndexOf("> click CreateNewButton")), loaded = Board(output, output.IndexOf("> click SaveLoadButton"));
		Assert.Equal(saved.Split('\n').Where(l => l.Contains("unit ")), loaded.Split('\n').Where(l => l.Contains("unit ")));
		string list = output.Substring(output.IndexOf("> click LoadGameButton"));
		int before = Count(list.Substring(0, list.IndexOf("> click SaveGameSlot")), "button SaveGameSlot(Clone)");
		int after = Count(output.Substring(output.LastIndexOf("> show")), "button SaveGameSlot(Clone)");
		Assert.Equal(before - 1, after);
	}

	[Fact]
	public void Job4_AfterARestartContinueBringsBackTheCampaignWithItsSquad()
	{
		string dir = NewDir();
		string first = StartTests.Run(dir, Win.Concat(new[] { "quit" }).ToArray());
		string hub = first.Substring(first.LastIndexOf("> show"));
		string[] squad = hub.Split('\n').Where(l => l.Contains("button Unit")).ToArray();
		Assert.Equal(10, squad.Length);
		string second = StartTests.Run(dir, "show", "click ContinueLatestGameButton", "wait 5", "show", "quit");
		StartTests.AssertInOrder(second, "scene MainMenu", "button ContinueLatestGameButton: Continue", "> show", "GameScreen", "SquadButtons",
			"Mission1/StoryMission(Clone): Mission 1: Boarding (completed)", "Mission2/StoryMission(Clone): Mission 2 (available)");
		Assert.DoesNotContain("StartTutorialPopup", second);
		Assert.All(squad, unit => Assert.Contains(unit, second));
	}

	static string Board(string output, int from)
	{
		int show = output.IndexOf("> show", from);
		return output.Substring(show, output.IndexOf("GUI 2D", show) - show);
	}

	static int Count(string text, string part) { return text.Split('\n').Count(l => l.Contains(part)); }
}
