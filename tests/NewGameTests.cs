using System.IO;
using System.Linq;
using Xunit;

/// <summary>The new game path from the start: New game, no tutorial, chapter, difficulty, then the campaign hub with the
/// generated squads; the campaign select and the campaign's mission map, where a locked mission is refused (its tooltip's Confirm stays hidden).</summary>
public class NewGameTests
{
	internal static readonly string[] ToHub = { "click LanguageButtonUS", "click NewGameButton", "click NoButton", "show", "click UltraMarinesButton",
		"show", "click Normal", "wait 3", "show", "click SinOfDamnation", "click ConfirmButton", "wait 1" };

	[Fact]
	public void NewGameReachesTheHubWithItsSquadAndMissions()
	{
		string dir = Directory.CreateTempSubdirectory("newgame").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, ToHub.Concat(new[] { "show", "click Mission2/StoryMission(Clone)", "show", "click ConfirmButton", "wait 3", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "label titlePanelLabel: Choose your chapter", "button UltraMarinesButton: Ultramarines",
			"label titlePanelLabel: Choose the difficulty", "button Normal: Normal", "CampaignSelectScreen", "button SinOfDamnation: Sin of Damnation",
			"> show", "SquadButtons", "button Unit1: ", "button Unit10: ", "MissionSelectScreenSOD", "Mission1/StoryMission(Clone): Mission 1: Boarding (available)",
			"Mission2/StoryMission(Clone): Mission 2 (locked)", "> click Mission2", "> show", "label titleLabel: Mission 2", "label statusLabel: Not completed",
			"nothing named ConfirmButton to click", "> show", "scene MainMenu", "MissionSelectScreenSOD");
		Assert.DoesNotContain("button ConfirmButton", output.Substring(output.IndexOf("> click Mission2")));
	}

	[Fact]
	public void MissionBriefThenPlayReachesTheDeployPhase()
	{
		string dir = Directory.CreateTempSubdirectory("mission").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, ToHub.Concat(new[] { "click Mission1/StoryMission(Clone)", "show", "click ConfirmButton", "wait 3", "show",
			"click PlayButton", "wait 2", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "MissionSelectScreenSOD", "label titleLabel: Mission 1: Boarding", "Objectives: / Hold the corridor",
			"scene loadingProgress", "label MissionNameLabel: Mission 1: Boarding", "label objectivesLabel: Hold the corridor", "button PlayButton: Play",
			"scene game", "GUI 2D", "button Unit 5", "button ConfirmButton: Confirm deployment");
	}
}
