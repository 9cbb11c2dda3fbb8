using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using Session = PlayMissionTests.Session;

/// <summary>Mission 1 from the start through the game's own input: marines on overwatch (radial button, key O) firing at the genestealers
/// moving in their sight in the alien turn; a close combat attack by clicks; the assault cannon's unjam (key C) and reload (key R).
/// Rolls and the AI are unseeded: each test asserts what is certain, playing a bounded number of turns and sessions.</summary>
public class MissionActionsTests
{
	static string EndTurn(Session s) { string b = s.Send("key T", "click YesButton", "wait 60", "show"); return b.Substring(b.LastIndexOf("> show")); }

	static void TurnBack(string board) { Assert.True(board.Contains("Faction1 to play") && board.Contains("input: UserInput") || board.Contains(": Finished, turn"), board); }

	[Fact]
	public void MarinesOnOverwatchFireAtTheGenestealersMovingInSight()
	{
		string fired = null;
		for (int attempt = 0; attempt < 3 && fired == null; attempt++)
		{
			using Session s = new Session();
			try
			{
				string set = s.Send(PlayMissionTests.ToDeploy.Concat(PlayMissionTests.DeployFacingEast).Concat(new[] { "click Overwatch", "click Squad1/Unit 4", "key O", "wait 2", "show" }).ToArray());
				Assert.Contains(" overwatch", set.Split('\n').First(l => l.Contains("unit 1001 ")));
				Assert.Contains(" overwatch", set.Split('\n').First(l => l.Contains("unit 1004 ")));
				for (int round = 0; round < 2 && fired == null; round++)
				{
					string board = EndTurn(s);
					TurnBack(board);
					if (board.Contains(" with overwatch: ")) fired = board;
					if (board.Contains(": Finished, turn")) break;
				}
				Assert.DoesNotContain("ArgumentNullException", s.All.ToString());
			}
			catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
		}
		Assert.NotNull(fired);
		// the mover's event is played by its view, the shots by the shooters' overwatch handlers, with their results
		Assert.Matches(@"MoveOKEvent \(MoveOKEventView [^)]*\) with overwatch: attack by 100[14] with Storm bolter on tile \d+: (hit|miss), unit 20\d\d (killed|not hit)", fired);
		Assert.Contains("overwatch fire (OverwatchHandler, by ", fired);
	}

	[Fact]
	public void AMarineFightsAGenestealerInCloseCombat()
	{
		string melee = null;
		for (int attempt = 0; attempt < 4 && melee == null; attempt++)
		{
			using Session s = new Session();
			try
			{
				s.Send(PlayMissionTests.ToDeploy.Concat(PlayMissionTests.DeployFacingEast).ToArray());
				for (int round = 0; round < 3 && melee == null; round++)
				{
					if (EndTurn(s).Contains(": Finished, turn")) break;
					// a genestealer in front of a marine, else one beside a marine that turns to face it (tiles: rows of 10)
					melee = PlayMissionTests.Attack(s, true, false);
					var units = Session.Units(s.Send("show")).Where(u => !u.Value.Dead && u.Value.Tile >= 0).ToList();
					var beside = units.Where(m => m.Value.Faction == "Faction1").SelectMany(m => units.Where(g => g.Value.Faction == "Faction2"
						&& (Math.Abs(g.Value.Tile - m.Value.Tile) == 10 || Math.Abs(g.Value.Tile - m.Value.Tile) == 1 && g.Value.Tile / 10 == m.Value.Tile / 10))
						.Select(g => new[] { m.Key - 1000, m.Value.Tile, g.Value.Tile })).FirstOrDefault();
					if (melee != null || beside == null) continue;
					s.Send("click Squad1/Unit " + beside[0], "click tile " + beside[1], "click tile " + beside[1], "click tile " + beside[2], "wait 2");
					melee = PlayMissionTests.Attack(s, true, false);
				}
			}
			catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
		}
		Assert.NotNull(melee);
		// the close combat view plays the fight and gives the input back; the result (rolls, who fell) shows on the board
		string after = melee.Substring(melee.LastIndexOf("> show"));
		Assert.Matches(@"melee by 100\d with (Power sword|Power fist) on tile \d+: (hit, unit 20\d\d killed|miss, unit 20\d\d (defended|not hit)) \(Rolled ", after);
		Assert.True(melee.Contains("AttackEvent (AttackEventView "), melee);
		Assert.True(after.Contains("input: UserInput") || after.Contains(": Finished, turn"), after);
	}

	/// <summary>Mission 2's static assault marine (storm shield and thunder hammer, 1003, 4 AP) deployed on 23 walks to the door: the radial menu's
	/// Attack offers the hammer beside the shield, and the hammer strikes the door. A new game (at most four) while its deploy facing (West) leaves
	/// it no AP for the blow.</summary>
	[Fact]
	public void TheThunderHammerIsOfferedUnderAttackAndStrikes()
	{
		for (int game = 0; ; game++)
		{
			using Session s = new Session();
			try
			{
				string menu = s.Send(EndgameTests.Win.Concat(new[] { "click Mission2/StoryMission(Clone)", "click ConfirmButton", "wait 3", "click PlayButton",
					"wait 2", "click ConfirmButton", "wait 10", "click tile 31", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 23",
					"click Squad1/Unit 4", "click tile 30", "click Squad1/Unit 5", "click tile 20", "wait 2", "click Squad1/Unit 3", "click tile 25", "click tile 25",
					"click tile 25", "wait 3", "click Attack", "show" }).ToArray());
				if (Session.Units(menu)[1003].AP < 1 && game < 3) continue;
				StartTests.AssertInOrder(menu.Substring(menu.LastIndexOf("> show")), "unit 1003 Assault marine (MeleeMarine, Faction1) tile 25 facing East",
					"button 0: Storm shield", "button 1: Thunder hammer (1 AP)\n");
				string struck = s.Send("click 1", "click tile 26", "wait 1", "click tile 26", "wait 3", "show");
				StartTests.AssertInOrder(struck, "last action ActivateItemAction: AttackEvent", "melee by 1003 with Thunder hammer on tile 26: ");
				return;
			}
			catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
		}
	}

	[Fact]
	public void TheAssaultCannonIsUnjammedByKeyCAndReloadedByKeyR()
	{
		using Session s = new Session();
		try
		{
			// the heavy marine in front (the sergeant behind it) fires the assault cannon at the closed door: rounds spent, the barrel heated
			string shot = s.Send(PlayMissionTests.ToDeploy.Concat(new[] { "click tile 21", "wait 1", "click tile 21", "click tile 21", "click tile 22", "wait 1",
				"click Squad1/Unit 2", "click tile 22", "wait 1", "click tile 22", "click tile 22", "click tile 23", "wait 1", "click Squad1/Unit 3", "click tile 20",
				"click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 2", "click Attack", "click 0", "click tile 26", "wait 3", "show" }).ToArray());
			StartTests.AssertInOrder(shot.Substring(shot.LastIndexOf("> show")), "input: UserInput", "last action ActivateItemAction: AttackEvent", "attack by 1002 with Assault cannon on tile 26: ");
			Match cannon = Regex.Match(shot.Substring(shot.LastIndexOf("> show")), @"unit 1002 .* AP (\d+) heat (\d+)/100 ammo (\d+)/10 clips 1");
			Assert.True(cannon.Success && int.Parse(cannon.Groups[2].Value) > 0 && int.Parse(cannon.Groups[3].Value) < 10, shot);
			if (int.Parse(cannon.Groups[1].Value) >= 1)
				StartTests.AssertInOrder(s.Send("key C", "wait 1", "show"), "last action UnjamAction: UnjamEvent", "unit 1002 ",
					" AP " + (int.Parse(cannon.Groups[1].Value) - 1) + " heat 0/100 ammo " + cannon.Groups[3].Value + "/10 clips 1");
			// the next turn: the reload takes 4 AP and a clip
			var marine = Session.Units(EndTurn(s)).GetValueOrDefault(1002);
			if (marine.Dead || marine.AP < 4) return;
			string reload = s.Send("click Squad1/Unit 2", "key R", "wait 2", "show");
			StartTests.AssertInOrder(reload, "last action ReloadAction: WeaponReloadedEvent", "unit 1002 ", " AP " + (marine.AP - 4) + " ", "ammo 10/10 clips 0",
				"WeaponReloadedEvent (");
		}
		catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
	}
}
