/*
 * Drives the running program through scripted main-menu sessions and checks the text it prints.
 * Each test creates its own temp data folder holding an empty no_movie file and passes it to
 * StartTests.Run with commands such as click, key, wait, show and quit. Run returns the session
 * output, in which each command is echoed with a leading "> ". AssertInOrder then requires the
 * given fragments to appear in that order. The options test runs twice on one folder to show that
 * settings stored by the first run are read by the second.
 */
using System.IO;
using Xunit;

/// <summary>The rest of the main menu, from the start: the store and its DLC gates, the librarium and its manual, other
/// games, and the options' video, advanced video, gameplay and controls panels kept after a restart; a change left unapplied is dropped.</summary>
public class MainMenuTests
{
	/// <summary>
	/// Each test uses its own folder, so settings written by one test never reach another. The
	/// no_movie file is written before the run starts.
	/// </summary>
	static string Dir(string name)
	{
		string dir = Directory.CreateTempSubdirectory(name).FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return dir;
	}

	[Fact]
	public void ShopAndLockedChapterAndCampaignOpenTheStoreAndStayLocked()
	{
		// After the BorrowedShield click its tooltip has no ConfirmButton, so the output reports
		// nothing to click and no mission loads.
		string output = StartTests.Run(Dir("store"), "click LanguageButtonUS", "click ShopButton", "show", "click NewGameButton", "click NoButton",
			"click ImperialFistsButton", "show", "click UltraMarinesButton", "click Normal", "wait 3", "click BorrowedShield", "show", "click ConfirmButton", "wait 3", "show", "quit");
		StartTests.AssertInOrder(output, "> click ShopButton", "store overlay: store page of app 0", "> click ImperialFistsButton",
			"store overlay: store page of app 0", "label titlePanelLabel: Choose your chapter", "label ifBuyLabel: Imperial Fists: with the Borrowed Shield DLC",
			"> click BorrowedShield", "store overlay: store page of app 0", "CampaignSelectScreen", "label ifBuyLabel: Borrowed Shield: DLC, in the store",
			// the campaign's tooltip opens without its Confirm: nothing loads
			"nothing named ConfirmButton to click", "> show", "scene MainMenu", "CampaignSelectScreen", "label titleLabel: Borrowed Shield");
		// Only the output after the campaign click is searched, so a mission select screen shown
		// earlier would not count, but none may follow it.
		Assert.DoesNotContain("MissionSelectScreen", output.Substring(output.IndexOf("> click BorrowedShield")));
	}

	[Fact]
	public void LibrariumListsItsChaptersEntriesAndTextsAndTheManualTurnsPages()
	{
		// Each "show" in this list pairs with a "> show" marker among the expected fragments, and
		// the screen dump that follows it is what those fragments match.
		string output = StartTests.Run(Dir("librarium"), "click LanguageButtonUS", "click ManualButton", "show", "click weapons", "click 5", "show",
			"click BackButton", "show", "click tactics", "show", "click BackButton", "click BackButton", "click ManualButton", "click RulesButton", "click 8Overwatch", "show", "click BackButton", "show", "quit");
		StartTests.AssertInOrder(output, "LibrariumScreen", "label mainHeading: Manual", "button rules: Rules", "button tactics: Tactics", "button story: Story",
			"> show", "label mainHeading: The wargear of the Terminators", "button 5: Heavy flamer [Selected]", "label subHeading: Heavy flamer",
			"label Text: The heavy flamer burns every model", "> show", "label mainHeading: Manual", "button weapons: Weapons", "> show", "label mainHeading: Lessons of the Tactica",
			"button 6: Overlapping fields of fire [Selected]", "label Text: Set two Terminators on overwatch", "> click ManualButton", "rulesScreen", "button 8Overwatch: Overwatch [Selected]",
			"label Text: A Terminator on overwatch fires", "> show", "MainMenuScreen", "button ManualButton: Librarium");
	}

	[Fact]
	public void OptionsPanelsDiscardAChangeLeftUnapplied()
	{
		// Quality is raised and gamma nudged with the right arrow key, but Apply is never clicked.
		// Reopening each panel shows the old values again: Good and 0.50.
		string output = StartTests.Run(Dir("unapplied"), "click LanguageButtonUS", "click OptionsButton", "click VideoButton", "click qualityBar/nextButton",
			"show", "click VideoAdvancedButton", "click gammaSlider", "key RightArrow", "show", "click VideoButton", "show", "click VideoAdvancedButton", "show", "quit");
		StartTests.AssertInOrder(output, "switch qualityBar: Quality = Beautiful", "> show", "slider gammaSlider: Gamma = 0.60", "> show",
			"switch qualityBar: Quality = Good", "> show", "slider gammaSlider: Gamma = 0.50");
	}

	[Fact]
	public void OtherGamesShowsItsEntriesAndOpensOneInTheBrowser()
	{
		// The browser call is checked only by its "http" prefix, so the address itself is not
		// pinned.
		string output = StartTests.Run(Dir("othergames"), "click LanguageButtonUS", "click OtherGamesButton", "click talismanButton", "show",
			"click TGameButton", "show", "click BackButton", "show", "quit");
		StartTests.AssertInOrder(output, "OtherGamesScreen", "button spaceHulkButton: Game 1", "button talismanButton: Game 3 [Selected]",
			"label Title: Game 3", "label Text: Another game of the studio (3 of 8).", "button TGameButton: See more", "> click TGameButton",
			"opened in the browser: http", "> show", "MainMenuScreen");
	}

	[Fact]
	public void OptionsPanelsApplyAndKeepTheirSettingsDiscardUnappliedOnesAndRestoreDefaults()
	{
		string dir = Dir("options");
		// The first run changes and applies settings on the video, gameplay and advanced video
		// panels and rebinds two keys. Its output is not checked; only what the second run reads
		// back is.
		StartTests.Run(dir, "click LanguageButtonUS", "click OptionsButton", "click VideoButton", "click resolutionBar/nextButton", "click fullScreenCheckBox",
			"click qualityBar/nextButton", "click ApplyButton", "click vsyncBar/nextButton", "click GameplayButton", "click animationSpeed/nextButton",
			"click plasmaColorBar/nextButton", "click timerCheckBox", "click ApplyButton", "click VideoAdvancedButton", "click gammaSlider", "key RightArrow",
			"click ApplyButton", "click InputButton", "click PrimaryBind", "key K", "click Overwatch/PrimaryBind", "key L", "quit");

		// The second run reads the stored values first. DefaultButton on the video and input
		// panels then resets them: quality shows Good again and the bindings show Mouse1 and O.
		string second = StartTests.Run(dir, "click OptionsButton", "click VideoButton", "show", "click DefaultButton", "show", "click GameplayButton", "show",
			"click VideoAdvancedButton", "show", "click InputButton", "show", "click DefaultButton", "show", "quit");
		StartTests.AssertInOrder(second, "switch resolutionBar: Resolution = 1920x1080", "button fullScreenCheckBox: Fullscreen [x]",
			"switch qualityBar: Quality = Beautiful", "switch vsyncBar: VSync = 1", "> show", "switch qualityBar: Quality = Good", "> show",
			"switch animationSpeed: Animation speed = Fast", "switch plasmaColorBar: Plasma colour = Green", "button timerCheckBox: Turn timer [x]",
			"> show", "slider gammaSlider: Gamma = 0.60", "> show", "label NameLabel: Camera Pan Button", "button PrimaryBind: K",
			"label NameLabel: Overwatch", "button PrimaryBind: L", "> show", "label NameLabel: Camera Pan Button", "button PrimaryBind: Mouse1",
			"label NameLabel: Overwatch", "button PrimaryBind: O");
	}
}
