using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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

	/// <summary>Custom difficulty: its rows show on the Custom screen only, a row holds one choice, and with +2 AP clicked each marine
	/// of the first mission has 2 AP above its agility (read on the hub's stats tab).</summary>
	[Fact]
	public void CustomDifficultyPlaysWithTheApClicked()
	{
		string dir = Directory.CreateTempSubdirectory("custom").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, new[] { "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click UltraMarinesButton", "show",
			"click Custom", "click APOptions2", "click APOptions3", "click SpawnRateOptions0", "click CTHOptions2", "click ReinforcementOptions1",
			"click DisableSaveCheckbox", "show", "click ContinueButton", "wait 3", "click Reserve1", "click Unit1", "wait 1", "click StatsButton", "show" }
			.Concat(Enumerable.Range(2, 4).SelectMany(i => new[] { "click Unit" + i, "wait 1", "show" })).Concat(new[] { "click 3 CampaignButton", "wait 1" })
			.Concat(PlayMissionTests.ToDeploy.Skip(ToHub.Length - 3)).Concat(PlayMissionTests.Deploy).Concat(new[] { "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "label titlePanelLabel: Choose the difficulty", "> click Custom", "label titlePanelLabel: Custom difficulty",
			"button APOptions2: 1 [ ]", "button APOptions3: 2 [x]", "button DisableSaveCheckbox:  [x]");
		Assert.DoesNotContain("APOptions", output.Substring(0, output.IndexOf("> click Custom")));
		int[] agility = Regex.Matches(output, @"label AgilityValue: (\d+)").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
		var units = PlayMissionTests.Session.Units(output);
		Assert.Equal(agility.Select(a => a + 2), Enumerable.Range(1001, 5).Select(id => units[id].AP));
	}

	/// <summary>The hub's Escape menu: a campaign saved under a typed name is listed under it (saving over it asks first), Back leads
	/// to the hub; the main menu's Load game lists it and loads it into its campaign's hub (another campaign picked since); Librarium
	/// and Load game open from the hub and Back returns; on Custom with saving disabled, Save game is inactive.</summary>
	[Fact]
	public void HubSavesUnderATypedNameAndLoadsIt()
	{
		string dir = Directory.CreateTempSubdirectory("hubsave").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, ToHub.Concat(new[] { "key Escape", "show", "click SaveGameButton", "click SaveLoadButton", "type Wolf Hunt",
			"key Return", "wait 1", "show", "click SaveGameSlot(Clone)", "click SaveLoadButton", "show", "click YesButton", "click BackButton", "wait 1", "show",
			"click ResumeButton", "click 3 CampaignButton", "wait 1", "click FallOfJotunheim", "click ConfirmButton", "wait 1", "key Escape", "click MainMenuButton",
			"wait 3", "click LoadGameButton", "key DownArrow", "show", "click SaveLoadButton", "wait 5", "show", "key Escape", "click LibrariumButton", "show",
			"click BackButton", "show", "click LoadGameButton", "show", "click BackButton", "show", "click MainMenuButton", "wait 3", "click NewGameButton",
			"click UltraMarinesButton", "click Custom", "click DisableSaveCheckbox", "click ContinueButton", "wait 3", "click SinOfDamnation",
			"click ConfirmButton", "wait 1", "key Escape", "click SaveGameButton", "show", "click LoadGameButton", "key DownArrow", "click SaveLoadButton", "wait 5",
			"show", "key Alpha2", "wait 1", "key Escape", "show", "click ResumeButton", "show", "quit" }).ToArray());
		string sergeant = Regex.Match(output, @"button Unit1: (.+?)( \[Selected\])?\n").Groups[1].Value;
		StartTests.AssertInOrder(output, "> key Escape", "EscapeMenu", "button ResumeButton", "button SaveGameButton: Save game", "button LoadGameButton: Load game",
			"button LibrariumButton: Librarium", "> key Return", "SaveGameScreen", "label titleLabel: Save game", "button SaveGameSlot(Clone): Wolf Hunt",
			"> click SaveLoadButton", "label popupPanelLabel: Overwrite the selected save? /  / \"Wolf Hunt\"", "> click BackButton", "> show", "MissionSelectScreenSOD",
			"button ResumeButton", "> click LoadGameButton", "LoadGameScreen", "button SaveGameSlot(Clone): Autosave", "button SaveGameSlot(Clone): Wolf Hunt [Selected]",
			"> click SaveLoadButton", "> show", "GameScreen", "MissionSelectScreenSOD", "> click LibrariumButton", "LibrariumScreen", "> click BackButton", "> show",
			"button ResumeButton", "> click LoadGameButton", "LoadGameScreen", "> click BackButton", "> show", "button ResumeButton",
			"> click SaveGameButton", "nothing named SaveGameButton to click", "> show", "button SaveGameButton: Save game [Inactive]", "> click SaveLoadButton", "> show",
			"MainButtons", "SquadButtons", "button Unit1: " + sergeant + "\n", "MissionSelectScreenSOD", "> key Escape", "> show", "EscapeMenu",
			"button SaveGameButton: Save game\n", "UnitScreen", "> click ResumeButton", "> show", "MainButtons");
		Assert.DoesNotContain("EscapeMenu", output.Substring(output.LastIndexOf("> click ResumeButton")));
		Assert.DoesNotContain("SaveGameScreen", output.Substring(output.LastIndexOf("> click SaveGameButton"), output.LastIndexOf("> key Escape") - output.LastIndexOf("> click SaveGameButton")));
	}

	/// <summary>The save screen's arrow keys leave the selection alone while a popup is open: Delete asks for the
	/// selected save and Return deletes that one.</summary>
	[Fact]
	public void DeletePopupDeletesTheSaveItNamesDespiteArrowKeys()
	{
		string dir = Directory.CreateTempSubdirectory("hubdelete").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, ToHub.Concat(new[] { "key Escape", "click SaveGameButton", "click SaveLoadButton", "type Wolf Hunt",
			"key Return", "wait 1", "key DownArrow", "key UpArrow", "key Delete", "show", "key DownArrow", "key Return", "wait 1", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "label popupPanelLabel: Delete the selected save? /  / \"Wolf Hunt\"", "> key Return", "> show",
			"button SaveGameSlot(Clone): Autosave");
		Assert.DoesNotContain("Wolf Hunt", output.Substring(output.LastIndexOf("> show")));
	}
}
