using System.IO;
using System.Linq;
using Xunit;

/// <summary>Mission 1 played from the start through the game's own input: the deploy confirmed, the genestealers'
/// placement, the marines deployed on their spawn tiles by tile clicks, a marine moved, the turn ended with the HUD's
/// button, the genestealers' AI turn played by the views, the marines' turn back with fresh AP. Facings come from
/// the game's unseeded rolls, so the tests assert what is certain.</summary>
public class PlayMissionTests
{
	static readonly string[] ToDeploy = NewGameTests.ToHub.Concat(new[] { "click Mission1/StoryMission(Clone)", "click ConfirmButton", "wait 3",
		"click PlayButton", "wait 2", "click ConfirmButton", "wait 10" }).ToArray();

	/// <summary>The squad deployed: the sergeant on 22, the others by their squad panel buttons.</summary>
	static readonly string[] Deploy = { "click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20",
		"click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1" };

	static string Play(params string[] commands)
	{
		string dir = Directory.CreateTempSubdirectory("play").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return StartTests.Run(dir, ToDeploy.Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	[Fact]
	public void Job1_DeployThenMoveAMarineThenEndTheTurn()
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
	public void Job2_TheAlienTurnPlaysAndTheMarinesGetTheirTurnBack()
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
	public void Job4_TheMovesEventsArePlayedAndInputComesBack()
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
}
