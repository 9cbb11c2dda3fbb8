using System.IO;
using Xunit;

/// <summary>The banner: in the campaign hub the configurator steps the guidon and is left by a hub button (hiding it
/// saves); the hub's banner shows the new guidon, and after a restart (Continue) so do the hub and the configurator.</summary>
public class BannerTests
{
	[Fact]
	public void GuidonChosenInTheHubIsShownAndKeptAfterRestart()
	{
		string dir = Directory.CreateTempSubdirectory("banner").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string first = StartTests.Run(dir, "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click UltraMarinesButton", "click Normal",
			"wait 3", "click SinOfDamnation", "click ConfirmButton", "wait 1", "click 1 CustomizeBannerButton", "show", "click GuidonsButton",
			"click NextShapeButton", "show", "click 6 MissionsButton", "show", "quit");
		StartTests.AssertInOrder(first, "banner Banner_Personal: Guidon1", "BannerConfiguratorScreen", "button GuidonsButton: Guidons",
			"banner Banner: Guidon1", "> show", "banner Banner: Guidon2", "> click 6 MissionsButton", "banner Banner_Personal: Guidon2", "MissionSelectScreenSOD");

		string second = StartTests.Run(dir, "click ContinueLatestGameButton", "wait 3", "show", "click 1 CustomizeBannerButton", "show", "quit");
		StartTests.AssertInOrder(second, "banner Banner_Personal: Guidon2", "> click 1 CustomizeBannerButton", "BannerConfiguratorScreen", "banner Banner: Guidon2");
	}
}
