using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Job 2 from the campaign hub: a squad sergeant's name panel, attributes, skills and kit; the left hand kit
/// changed, the name typed in the appearance tab, then swapped with the reserve sergeant; reopened from the campaign
/// screen, the reserve holds the renamed sergeant with his power fist and the squad slot the former reserve.</summary>
public class SquadUnitsTests
{
	[Fact]
	public void KitNameAndSwapStandAfterReopening()
	{
		string dir = Directory.CreateTempSubdirectory("units").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, "click LanguageButtonUS", "click NewGameButton", "click NoButton", "click UltraMarinesButton",
			"click Normal", "wait 3", "click Reserve1", "click Unit1", "wait 1", "click StatsButton", "show", "click SkillsButton", "click Slot1",
			"click Item1", "show", "click LoadoutButton", "click Slot2", "show", "click Item2", "click AppearanceButton", "click EditNameButton",
			"click NameInput", "type Titus", "click DoneButton", "show", "click Reserve1SwapButton", "wait 1", "click 3 CampaignButton",
			"click Reserve1", "wait 1", "click LoadoutButton", "click Slot2", "show", "quit");
		string reserve = Regex.Match(output, "button Reserve1: (.+)").Groups[1].Value.Trim();
		StartTests.AssertInOrder(output, "UnitScreen", "label nameLabel: Sergeant ", "label rankLabel: Initiate", "label levelLabel: I",
			"label WeaponSkill: Weapon skill", "label WeaponSkillValue: ", "label Title: Quick turn", "label Text: Unlocked at level 2",
			"label Title: Power sword", "> show", "label nameLabel: Sergeant Titus", "> show", "button Reserve1: Titus [Selected]", "button Unit1: " + reserve,
			"label nameLabel: Sergeant Titus", "label Title: Power fist");
	}
}
