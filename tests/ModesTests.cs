using System.IO;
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

	/// <summary>Yes on the first game's popup leads into the tutorial's first mission; its hints show and are closed; the
	/// move step waits while a marine walks elsewhere and advances once one stands on the marked tiles.</summary>
	[Fact]
	public void Job1_TutorialFromTheFirstGamePopupToItsFirstMissionAndAHintAdvancing()
	{
		string output = Run("click LanguageButtonUS", "click NewGameButton", "show", "click StartTutorialPopup/YesButton", "wait 3", "show",
			"click PlayButton", "wait 3", "show", "click CloseTutorialButton", "click ConfirmButton", "wait 10", "show", "click CloseTutorialButton",
			"click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31",
			"click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1", "click tile 23", "click tile 23", "click tile 23", "wait 6", "show",
			"click tile 24", "click tile 24", "click tile 24", "wait 6", "show", "quit");
		StartTests.AssertInOrder(output, "button YesButton: Yes", "> show", "scene loadingProgress", "label MissionNameLabel: Tutorial 1: First steps",
			"> show", "scene game", "board Tutorial/Intro 1", "label Text: Deploy your marines", "button CloseTutorialButton: Continue",
			"> show", "label Text: Move a marine", "> show", "unit 1001 ", " tile 23 ", "> click tile 24", "> show", " tile 24 ",
			"label Text: Well done. Now walk a marine to the end of the corridor.", "button CloseTutorialButton: Continue");
		string waiting = output.Substring(output.IndexOf("> click tile 23"), output.IndexOf("> click tile 24") - output.IndexOf("> click tile 23"));
		Assert.DoesNotContain("label Text:", waiting);
	}

	/// <summary>The Game mode button opens the endless mode screen, which takes a seed and offers a new squad.</summary>
	[Fact]
	public void Job2_GameModeOpensTheEndlessModeScreenWhichTakesASeed()
	{
		string output = Run("click LanguageButtonUS", "click GameMode", "show", "click SeedInput", "type 12345", "show", "click BackButton", "show", "quit");
		StartTests.AssertInOrder(output, "> show", "EndlessModeScreen", "label Title: Endless mode", "button SeedInput: ",
			"button RandomSquadButton: Play with a new squad", "> show", "button SeedInput: 12345", "> show", "MainMenuScreen", "button GameMode: Game mode");
	}
}
