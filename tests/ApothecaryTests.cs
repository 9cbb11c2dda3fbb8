using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Game.Model;
using Game.Model.DLC;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;

/// <summary>The apothecary's drugs behind the Dark Angels pack. The program runs in the test's own process (its scene list and command
/// loop, as Program.Main joins them), so that the test's own call owns the pack: before it the chapter opens only the store page; after it
/// a Dark Angels campaign, the apothecary (the reserve's) swapped into squad 1 with his drugs in his apothecary tab, Mission 1 deployed.
/// `click PSI` lists his drugs with their cost; one drug a turn: the poison when a genestealer is in its reach (its attack played, hit or
/// miss as rolled), the stimulant on the marines on another turn, each spending its points. At most three games.</summary>
public class ApothecaryTests
{
	static readonly string[] ToChapter = { "click NewGameButton", "click NoButton", "click DarkAngelsButton", "show" };

	/// <summary>A Dark Angels campaign: the apothecary, second in the reserve after its sergeant, swapped with squad 1's sergeant; his
	/// tab's first slot; then Mission 1 with the squad deployed facing the corridor, the apothecary selected.</summary>
	static readonly string[] ToMission = ToChapter.Concat(new[] { "click Normal", "wait 3", "click Reserve2", "click Unit1", "wait 1",
		"click Reserve2SwapButton", "wait 1", "click PSIButton", "click Slot1", "show", "click 3 CampaignButton", "wait 1", "click SinOfDamnation",
		"click ConfirmButton", "wait 1" }).Concat(PlayMissionTests.ToDeploy.SkipWhile(c => c != "click Mission1/StoryMission(Clone)"))
		.Concat(PlayMissionTests.DeployFacingEast).ToArray();

	[Fact]
	public void TheDarkAngelsApothecaryPoisonsAGenestealerOnlyWithThePackOwned()
	{
		string dir = Directory.CreateTempSubdirectory("apothecary").FullName, config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		WorldModel world = WorldModel.Instance;
		UnitChapter chapter = world.Chapter, settingsChapter = SystemSettings.Instance.Chapter;
		var output = new StringWriter();
		var err = Console.Error;
		Console.SetError(output);
		try
		{
			Application.persistentDataPath = dir;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			Program.Run(new string[0], new Lines(Script(output)), output, true);
		}
		finally
		{
			Console.SetError(err);
			ManagedSteam.Apps.SetOwnedForTest(BOSPack.ID, false);
			DLCSystem.Instance.Clear();
			MissionController.Instance.CampaignUnlocks.Remove("BringerOfSorrow");
			WorldModel.SetInstanceAfterLoad(world);
			world.Chapter = chapter;
			world.GameDifficulty = GameDifficulty.Normal;
			SystemSettings.Instance.Chapter = settingsChapter;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
		}
	}

	static string Last(StringWriter output) { string all = output.ToString(); return all.Substring(all.LastIndexOf("> show")); }

	static int Psi(string shown) { return int.Parse(Regex.Match(shown, @"unit 1001 .*\(Apothecary, .* psi (\d+)/").Groups[1].Value); }

	/// <summary>The commands, read one at a time as the program asks for them: the test reads what the last ones printed before it gives the next.</summary>
	static IEnumerable<string> Script(StringWriter output)
	{
		// unowned (the store stand-in answers unpaid): the chapter button opens the store page and the chapter screen stays
		foreach (string c in new[] { "wait 53", "click LanguageButtonUS" }.Concat(ToChapter)) yield return c;
		string unowned = Last(output);
		StartTests.AssertInOrder(unowned, "store overlay: store page of app 0", "label titlePanelLabel: Choose your chapter", "button DarkAngelsButton: Dark Angels");
		ManagedSteam.Apps.SetOwnedForTest(BOSPack.ID, true);
		// back in the main menu, which applies the packs the store reports owned
		yield return "click BackButton";
		bool poisoned = false, stimulated = false;
		for (int game = 0; game < 3 && !(poisoned && stimulated); game++)
		{
			poisoned = stimulated = false;
			int from = output.ToString().Length;
			foreach (string c in ToMission) yield return c;
			// the reserve's seven (the roster's 17 less the squads' 10), squad 1 led by the apothecary, his tab's first slot holding the poison
			string hub = output.ToString().Substring(from);
			StartTests.AssertInOrder(hub, "label titlePanelLabel: Choose the difficulty", "> click PSIButton", "> show", "button Reserve7: ", "button Unit1: ",
				"button PSIButton: Apothecary [Selected]", "label nameLabel: Apothecary " + Regex.Match(hub, @"button Unit1: (.+?)( \[Selected\])?\n").Groups[1].Value,
				"label classLabel: Apothecary", "label chapterLabel: DarkAngels", "label Title: Poison", "Cost: 2 AP");
			for (int turn = 0; turn < 6 && !(poisoned && stimulated); turn++)
			{
				foreach (string c in new[] { "click Squad1/Unit 1", "click PSI", "wait 1", "show" }) yield return c;
				string menu = Last(output);
				if (menu.Contains("mission over") || !menu.Contains("button 1: Stimulant (1 Psi)")) break;
				StartTests.AssertInOrder(menu, "unit 1001 ", "(Apothecary, Faction1)", "button 0: Poison (1 Psi)", "button 1: Stimulant (1 Psi)");
				var units = PlayMissionTests.Session.Units(menu);
				if (!poisoned && !menu.Contains("button 0: Poison (1 Psi) [inactive]"))
				{
					foreach (string c in new[] { "click 0", "wait 5", "show" }) yield return c;
					string poison = Last(output);
					// a drug a turn: no more this turn (unless the kills won the mission)
					StartTests.AssertInOrder(poison, "last action ApothecaryPoisonAction: AttackEvent", "AttackEvent (AttackEventView ",
						poison.Contains("mission over") ? "mission over" : "button PSI: Apothecary skills [inactive]");
					Assert.Matches(@"AttackEvent \(AttackEventView [^)]*\): attack by 1001 with  on tile \d+: (hit|miss), unit 2\d+ (killed|not hit)", poison);
					Assert.True(Psi(menu) - 1 == Psi(poison) && units[1001].AP - 2 == PlayMissionTests.Session.Units(poison)[1001].AP, menu + poison);
					poisoned = true;
				}
				else if (!stimulated && !menu.Contains("button 1: Stimulant (1 Psi) [inactive]"))
				{
					foreach (string c in new[] { "click 1", "wait 5", "show" }) yield return c;
					string stimulant = Last(output);
					StartTests.AssertInOrder(stimulant, "last action ApothecaryBaseAction: ApothecaryBaseActionEvent", "ApothecaryBaseActionEvent (itself ",
						"button PSI: Apothecary skills [inactive]");
					Assert.True(Psi(menu) - 1 == Psi(stimulant), menu + stimulant);
					// 1 AP spent; a point of agility for a turn (1 AP) to each marine within its reach of 3, the apothecary too
					var after = PlayMissionTests.Session.Units(stimulant);
					foreach (var marine in units.Where(u => u.Value.Faction == "Faction1" && !u.Value.Dead && u.Value.Tile >= 0))
						Assert.True(marine.Value.AP + (marine.Key == 1001 ? 0 : 1) == after[marine.Key].AP, menu + stimulant);
					stimulated = true;
				}
				foreach (string c in new[] { "key T", "click YesButton", "wait 60" }) yield return c;
			}
			if (poisoned && stimulated) break;
			// the next game from the main menu: from the mission end screen through the hub's Esc menu, else the in-mission menu's Quit
			yield return "show";
			string[] leave = Last(output).Contains("mission over") ? new[] { "wait 25", "click MainMenuButton", "wait 10", "key Escape", "click MainMenuButton" }
				: new[] { "key Escape", "click QuitButton", "click YesButton" };
			foreach (string c in leave.Concat(new[] { "wait 10" })) yield return c;
		}
		Assert.True(poisoned && stimulated, "poisoned " + poisoned + ", stimulated " + stimulated + " in:\n" + output);
		yield return "quit";
	}

	/// <summary>The script's commands as the program reads its input, one a line.</summary>
	sealed class Lines : TextReader
	{
		readonly IEnumerator<string> lines;
		public Lines(IEnumerable<string> lines) { this.lines = lines.GetEnumerator(); }
		public override string ReadLine() { return lines.MoveNext() ? lines.Current : null; }
	}
}
