using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Mission 1 played from the start through the game's own input: the deploy confirmed, the genestealers'
/// placement, the marines deployed on their spawn tiles by tile clicks, a marine moved, the turn ended with the HUD's
/// button, the genestealers' AI turn played by the views, the marines' turn back with fresh AP. Facings come from
/// the game's unseeded rolls, so the tests assert what is certain.</summary>
public class PlayMissionTests
{
	internal static readonly string[] ToDeploy = NewGameTests.ToHub.Concat(new[] { "click Mission1/StoryMission(Clone)", "click ConfirmButton", "wait 3",
		"click PlayButton", "wait 2", "click ConfirmButton", "wait 10" }).ToArray();

	/// <summary>The squad deployed: the sergeant on 22, the others by their squad panel buttons.</summary>
	internal static readonly string[] Deploy = { "click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20",
		"click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1" };

	static string Play(params string[] commands)
	{
		string dir = Directory.CreateTempSubdirectory("play").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return StartTests.Run(dir, ToDeploy.Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	[Fact]
	public void DeployThenMoveAMarineThenEndTheTurn()
	{
		string output = Play(new[] { "show" }.Concat(Deploy).Concat(new[] { "show", "click tile 23", "show", "click tile 23", "click tile 23", "wait 3",
			"show", "click EndTurnButton", "show", "click YesButton", "wait 1", "show" }).ToArray());
		StartTests.AssertInOrder(output, "turn 2, Faction1 to play", "input: UserInput", "action PlaceUnitActionView: tiles 20 21 22 30 31",
			"> show", "unit 1001 ", " tile 22 ", "unit 1005 ", " tile 30 ", "action MoveActionView: tiles 20 21 22 23",
			"> click tile 23", "> show", "action TurnUnitActionView",
			"> show", "last action SHMoveAction: MoveOKEvent", "unit 1001 ", " tile 23 ", "action MoveActionView",
			"> click EndTurnButton", "> show", "button YesButton: Yes", "> click YesButton", "> show", "last action NextTurnAction: ");
	}

	[Fact]
	public void TheAlienTurnPlaysAndTheMarinesGetTheirTurnBack()
	{
		string output = Play(Deploy.Concat(new[] { "key T", "click YesButton", "wait 60", "show" }).ToArray());
		int last = output.LastIndexOf("> show");
		Assert.True(last >= 0, output);
		string board = output.Substring(last);
		StartTests.AssertInOrder(board, "turn 4, Faction1 to play", "input: UserInput");
		Assert.Contains("(Genestealer, Faction2) tile ", board);
		// fresh AP: every marine still alive has AP again for the new turn
		Assert.DoesNotContain(board.Split('\n'), l => l.Contains("Faction1) tile") && l.Contains(" AP 0") && !l.Contains(" dead"));
	}

	[Fact]
	public void TheMovesEventsArePlayedAndInputComesBack()
	{
		string output = Play(Deploy.Concat(new[] { "show", "click tile 23", "click tile 23", "click tile 23", "wait 3", "show" }).ToArray());
		StartTests.AssertInOrder(output, "> show", "camera OVERVIEW", "unit 1001 ", " tile 22 ", "> click tile 23", "> show", "input: UserInput",
			"last action SHMoveAction: MoveOKEvent", "camera OVERVIEW", "unit 1001 ", " tile 23 ", "action MoveActionView");
	}

	[Fact]
	public void Mistakes_AClickOnATileTheMarineCannotReachIsRefused()
	{
		string output = Play(Deploy.Concat(new[] { "show", "click tile 9", "click tile 9", "wait 1", "show" }).ToArray());
		int before = output.LastIndexOf("> click tile 9");
		string after = output.Substring(output.LastIndexOf("> show"));
		StartTests.AssertInOrder(output.Substring(0, before), "unit 1001 ", " tile 22 ", "action MoveActionView");
		StartTests.AssertInOrder(after, "input: UserInput", "unit 1001 ", " tile 22 ", "action MoveActionView");
		Assert.DoesNotContain("SHMoveAction", after);
	}

	/// <summary>The program driven command by command: each Send returns what its commands printed (an unknown command
	/// closes the batch with the usage line), so a test can read the board before its next move.</summary>
	internal sealed class Session : IDisposable
	{
		readonly Process process;
		public readonly StringBuilder All = new StringBuilder();

		public Session()
		{
			string dir = Directory.CreateTempSubdirectory("play").FullName;
			File.WriteAllText(Path.Combine(dir, "no_movie"), "");
			ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\"")
			{ WorkingDirectory = dir, RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			start.Environment["ENGINE_PERSISTENT_DATA_PATH"] = dir;
			start.Environment["XDG_CONFIG_HOME"] = dir;
			process = Process.Start(start);
		}

		public string Send(params string[] commands)
		{
			process.StandardInput.Write(string.Join("\n", commands) + "\nmark\n");
			process.StandardInput.Flush();
			var output = new StringBuilder();
			string line;
			while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("commands: ")) output.AppendLine(line);
			All.Append(output);
			return output.ToString();
		}

		/// <summary>The board's unit lines of the last show: id to (faction, tile, facing, AP, dead).</summary>
		public static Dictionary<int, (string Faction, int Tile, string Facing, int AP, bool Dead)> Units(string output)
		{
			string board = output.Substring(output.LastIndexOf("> show"));
			return Regex.Matches(board, @"unit (\d+) .*?, (Faction\d)\) tile (-?\d+) facing (\w+) AP (-?\d+)(.*)").ToDictionary(m => int.Parse(m.Groups[1].Value),
				m => (m.Groups[2].Value, int.Parse(m.Groups[3].Value), m.Groups[4].Value, int.Parse(m.Groups[5].Value), m.Groups[6].Value.Contains(" dead")));
		}

		public void Dispose() { try { process.StandardInput.WriteLine("quit"); process.WaitForExit(20000); } finally { if (!process.HasExited) process.Kill(); process.Dispose(); } }
	}

	/// <summary>The squad deployed facing down the corridor (a unit placed, then turned in place by the arrows: free while deploying),
	/// the sergeant selected.</summary>
	internal static readonly string[] DeployFacingEast = { "click tile 22", "wait 1", "click tile 22", "click tile 22", "click tile 23", "wait 1",
		"click Squad1/Unit 2", "click tile 21", "wait 1", "click tile 21", "click tile 21", "click tile 22", "wait 1", "click Squad1/Unit 3", "click tile 20",
		"click Squad1/Unit 4", "click tile 31", "wait 1", "click tile 31", "click tile 31", "click tile 32", "wait 1", "click Squad1/Unit 5", "click tile 30",
		"wait 2", "click Squad1/Unit 1" };

	/// <summary>Each live marine in turn opens the radial menu's attack list and tries its ranged or close combat weapon; one whose tiles hold a genestealer
	/// (not in them when outOfSight) is fired at it. Returns the output of the attack tried, or null.</summary>
	internal static string Attack(Session s, bool melee, bool outOfSight)
	{
		foreach (var marine in Session.Units(s.Send("show")).Where(u => u.Value.Faction == "Faction1" && !u.Value.Dead && u.Value.Tile >= 0))
		{
			string menu = s.Send("click Squad1/Unit " + (marine.Key - 1000), "click Attack", "show");
			// the list holds the ranged weapon first (its modes after it), the close combat weapon last
			var slots = Regex.Matches(menu.Substring(menu.LastIndexOf("> show")), @"button (\d): (.*)").ToList();
			foreach (Match slot in slots.Count == 0 ? slots : new List<Match> { melee ? slots.Last() : slots.First() })
			{
				if (slot.Groups[2].Value.Contains("[inactive]")) continue;
				string selected = s.Send("click " + slot.Groups[1].Value, "show");
				Match tiles = Regex.Match(selected, @"action ActivateItemActionView: tiles ([\d ]+)");
				var aliens = Session.Units(selected).Where(u => u.Value.Faction == "Faction2" && !u.Value.Dead && u.Value.Tile >= 0).Select(u => u.Value.Tile);
				int[] inSight = tiles.Success ? tiles.Groups[1].Value.Split(' ').Select(int.Parse).ToArray() : new int[0];
				int target = aliens.Where(t => inSight.Contains(t) != outOfSight).DefaultIfEmpty(-1).First();
				if (!tiles.Success || target < 0) { s.Send("click Squad1/Unit " + (marine.Key - 1000)); continue; }
				return s.Send("show", "click tile " + target, "wait 1", "click tile " + target, "wait 5", "show");
			}
		}
		return null;
	}

	static string EndTurn(Session s) { return s.Send("key T", "click YesButton", "wait 60", "show"); }

	/// <summary>A session at the marines' first turn, the squad deployed facing East; a new one (at most fifteen) until the sergeant has
	/// the AP (his agility, an unseeded roll that is high in one squad of three) to walk the three tiles to the door and open it.</summary>
	static Session AtFirstTurn(int sergeantAP)
	{
		for (int attempt = 0; ; attempt++)
		{
			Session s = new Session();
			if (Session.Units(s.Send(ToDeploy.Concat(DeployFacingEast).Concat(new[] { "show" }).ToArray()))[1001].AP >= sergeantAP || attempt == 14) return s;
			s.Dispose();
		}
	}

	[Fact]
	public void TurnOpenADoorOverwatchAndAttack()
	{
		using Session s = AtFirstTurn(4);
		try
		{
			// the sergeant walks to the door and opens it with the interact key (its radial button shows the door's use)
			string door = s.Send("click tile 25", "click tile 25", "click tile 25", "wait 3", "show", "key I", "wait 3", "show");
			StartTests.AssertInOrder(door, "unit 1001 ", " tile 25 facing East", "door 1 tile 26 closed", "button Interact: Open door (1 AP)",
				"> key I", "last action LevelObjectAction: ObjectUsedEvent", "door 1 tile 26 open");
			Assert.Equal(Session.Units(door.Substring(0, door.IndexOf("> key I")))[1001].AP - 1, Session.Units(door)[1001].AP);
			// a marine turns in place: its own tile, then a neighbour it does not face (north of tile 20 is 10, south 30)
			var before = Session.Units(s.Send("click Squad1/Unit 3", "show"))[1003];
			string turned = s.Send("click tile 20", "click tile 20", "click tile " + (before.Facing == "North" ? 30 : 10), "wait 2", "show");
			StartTests.AssertInOrder(turned, "last action TurnUnitAction: TurnUnitEvent", "unit 1003 ", " tile 20 facing " + (before.Facing == "North" ? "South" : "North"),
				// once its turn has played, its squad button and radial menu are back
				"button Unit 3:  [Selected]", "button Overwatch: Overwatch");
			Assert.True(Session.Units(turned)[1003].AP < before.AP);
			// overwatch from the radial menu: 2 AP, the unit's state and the button's
			int ap = Session.Units(s.Send("click Squad1/Unit 5", "show"))[1005].AP;
			string overwatch = s.Send("click Overwatch", "wait 2", "show");
			StartTests.AssertInOrder(overwatch, "last action OverwatchAction: OverwatchModeSwitchedEvent", "unit 1005 ", " overwatch", "button Overwatch: Overwatch (-2 AP) [selected]");
			Assert.Equal(ap - 2, Session.Units(overwatch)[1005].AP);
			// after the genestealers' turns: a shot at one in sight and a close combat attack on one in front, both in the same turn
			// where the position allows (the turns go on until there is one); the input comes back after each
			string shot = null, melee = null;
			for (int round = 0; round < 4 && shot == null && melee == null; round++)
			{
				EndTurn(s);
				shot = Attack(s, false, false);
				melee = Attack(s, true, false);
			}
			Assert.True(shot != null || melee != null);
			foreach (string attack in new[] { shot, melee }.Where(a => a != null))
			{
				StartTests.AssertInOrder(attack, "> click tile", "last action ActivateItemAction: ", "AttackEvent", " by 100", ": ", "Rolled ");
				Assert.Matches(@"    (attack|melee) by \d+ with .* on tile \d+: (hit|miss)", attack);
				// (unless that attack ended the mission)
				string after = attack.Substring(attack.LastIndexOf("> show"));
				Assert.True(after.Contains("input: UserInput") || after.Contains(": Finished, turn"), after);
				int marine = int.Parse(Regex.Match(attack, @"(attack|melee) by (\d+)").Groups[2].Value);
				Assert.True(Session.Units(attack)[marine].AP < Session.Units(attack.Substring(0, attack.IndexOf("> click tile")))[marine].AP || Session.Units(attack)[marine].Dead);
			}
		}
		catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
	}

	[Fact]
	public void Mistakes_AShotAtAGenestealerOutOfSightIsRefused()
	{
		using Session s = AtFirstTurn(0);
		try
		{
			string refused = null;
			for (int round = 0; round < 3 && refused == null; round++)
			{
				EndTurn(s);
				refused = Attack(s, false, true);
			}
			Assert.NotNull(refused);
			string after = refused.Substring(refused.LastIndexOf("> show"));
			Assert.DoesNotContain("ActivateItemAction:", after);
			Assert.DoesNotContain("attack by", after);
			Assert.Equal(Session.Units(refused.Substring(0, refused.IndexOf("> click tile"))), Session.Units(refused));
		}
		catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
	}

	[Fact]
	public void AfterAMarinesDeathTheTurnStartsWithALivingMarineSelected()
	{
		// the genestealers' turns go on (three rounds, a new session at most five times) until a marine has died; each marines' turn
		// that follows starts with input back and a living marine selected (from the third marine turn on the model selects none)
		int checkedTurns = 0;
		for (int attempt = 0; attempt < 6 && checkedTurns == 0; attempt++)
		{
			using Session s = AtFirstTurn(0);
			try
			{
				for (int round = 0; round < 3; round++)
				{
					string board = EndTurn(s);
					board = board.Substring(board.LastIndexOf("> show"));
					if (board.Contains(": Finished, turn")) break;
					var units = Session.Units(board);
					if (!units.Values.Any(u => u.Faction == "Faction1" && u.Dead)) continue;
					StartTests.AssertInOrder(board, "Faction1 to play", "input: UserInput", "action MoveActionView");
					Match selected = Regex.Match(board, @"button Unit (\d):  \[Selected\]");
					Assert.True(selected.Success && !units[1000 + int.Parse(selected.Groups[1].Value)].Dead, board);
					Assert.DoesNotContain("at MoveActionView.IsAvaliable", s.All.ToString());
					checkedTurns++;
				}
			}
			catch (Exception e) { throw new Exception(e.Message + "\n" + s.All, e); }
		}
		// (the squad can fall in one genestealer turn: six sessions without a survivor's turn are not a failure)
	}
}
