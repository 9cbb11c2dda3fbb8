using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>From the campaign hub: a squad sergeant's name panel and kit, the left hand kit changed on the tab the screen
/// opens on, then his attributes and skills; the name typed in the appearance tab, then swapped with the reserve sergeant; reopened
/// from the campaign screen, the reserve holds the renamed sergeant with his power fist and the squad slot the former reserve.</summary>
public class SquadUnitsTests
{
	[Fact]
	public void KitNameAndSwapStandAfterReopening()
	{
		string dir = Directory.CreateTempSubdirectory("units").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click UltraMarinesButton",
			"click Normal", "wait 3", "click Reserve1", "click Unit1", "wait 1", "click Slot2", "show", "click Item2", "show", "click StatsButton", "show",
			"click SkillsButton", "click Slot1", "click Item1", "show", "click AppearanceButton", "click EditNameButton",
			"click NameInput", "type Titus", "click DoneButton", "show", "click Reserve1SwapButton", "wait 1", "click 3 CampaignButton",
			"click Reserve1", "wait 1", "click LoadoutButton", "click Slot2", "show", "quit");
		string reserve = Regex.Match(output, "button Reserve1: (.+)").Groups[1].Value.Trim();
		StartTests.AssertInOrder(output, "UnitScreen", "label nameLabel: Sergeant ", "label rankLabel: Initiate", "label levelLabel: I",
			"label Title: Power sword", "> click Item2", "> show", "button Slot2", "> show", "label WeaponSkill: Weapon skill", "label WeaponSkillValue: ",
			"label Title: Quick turn", "label Text: Unlocked at level 2", "> show", "label nameLabel: Sergeant Titus", "> show",
			"button Reserve1: Titus [Selected]", "button Unit1: " + reserve,
			"label nameLabel: Sergeant Titus", "label Title: Power fist");
		// the kit chosen closes the item list
		int chosen = output.IndexOf("> click Item2");
		Assert.DoesNotContain("button Item1", output.Substring(chosen, output.IndexOf("> click StatsButton") - chosen));
	}

	/// <summary>A Space Wolves squad: each marine opened (a wolf's head is one of eight), then the sergeant's appearance
	/// stepped through every head of his chapter.</summary>
	[Fact]
	public void SpaceWolvesMarinesShowEveryHead()
	{
		string dir = Directory.CreateTempSubdirectory("wolves").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, new[] { "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click SpaceWolvesButton",
			"click Normal", "wait 3" }.Concat(Enumerable.Range(1, 5).Select(i => "click Reserve" + i)).Concat(Enumerable.Range(1, 10).Select(i => "click Unit" + i))
			.Concat(new[] { "click Unit1", "click AppearanceButton" }).Concat(Enumerable.Range(0, 8).SelectMany(i => new[] { "click HeadNext", "show" })).ToArray());
		Assert.Equal(Enumerable.Range(1, 8).Select(i => i.ToString()), Regex.Matches(output, @"switch headPanel: \d+ = (\d+)").Select(m => m.Groups[1].Value).Order());
	}
}
