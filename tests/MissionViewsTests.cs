using System.IO;
using System.Linq;
using Xunit;

/// <summary>Mission 1 played from the start through the game's own input: the cameras' hotkeys and buttons, the sounds and the result
/// events the views play; the level's reinforcements trigger firing in play. Rolls are unseeded: the tests assert
/// what is certain.</summary>
public class MissionViewsTests
{
	static readonly string[] EndTurn = { "key T", "click YesButton", "wait 60", "show" };

	static string Play(params string[] commands)
	{
		string dir = Directory.CreateTempSubdirectory("views").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		return StartTests.Run(dir, PlayMissionTests.ToDeploy.Concat(PlayMissionTests.Deploy).Concat(commands).Concat(new[] { "quit" }).ToArray());
	}

	/// <summary>The output of each show once the squad is deployed, in order.</summary>
	static string[] Shows(string output)
	{
		return output.Substring(output.LastIndexOf("> click Squad1/Unit 1")).Split("> show").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
	}

	static string Line(string show, string start) { return show.Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(start)) ?? ""; }

	[Fact]
	public void TheCamerasFollowTheirKeysAndTheViewsPlayTheEventsWithTheirSounds()
	{
		string[] shows = Shows(Play("show", "key D", "key W", "show", "key Tab", "show", "key Q", "wait 1", "show", "click StrategicViewButton", "show",
			"click toggleCamButton", "show", "click tile 23", "click tile 23", "click tile 23", "wait 3", "show", "key T", "click YesButton", "wait 60", "show"));
		Assert.Equal(8, shows.Length);
		StartTests.AssertInOrder(shows[0], "camera OVERVIEW", "view OVERVIEW from", "point of view of", "lurk zone tile 7: ", "events played: ",
			"TerminatorsSpawnEvent (TerminatorsSpawnEventView", "sounds: ");
		// the pan keys move the overview camera over the board
		Assert.StartsWith("view OVERVIEW", Line(shows[1], "view"));
		Assert.NotEqual(Line(shows[0], "view"), Line(shows[1], "view"));
		// Tab switches to the strategic view, Q turns it, its HUD button switches back with the same turn
		StartTests.AssertInOrder(shows[2], "camera STRATEGIC", "view STRATEGIC from", " turned 0");
		StartTests.AssertInOrder(shows[3], "camera STRATEGIC", "view STRATEGIC from", " turned 90");
		StartTests.AssertInOrder(shows[4], "camera OVERVIEW", "view OVERVIEW from", " turned 90", "sounds: ", "ClickSound");
		// the point of view camera's toggle button switches it off
		Assert.DoesNotContain("point of view", Line(shows[5], "view"));
		// the move is confirmed with its sound and played; the queue ends and input comes back (a move whose walk the unit has no
		// animation for ends within its frame, so the list of events played over time may miss it)
		StartTests.AssertInOrder(shows[6], "input: UserInput", "last action SHMoveAction: MoveOKEvent", " tile 23 ", "sounds: ", "MovementSelect");
		// the genestealers' turn: each event played by its view on the clock, from the turn change to the turn change back
		StartTests.AssertInOrder(shows[7], "turn 4, Faction1 to play", "input: UserInput", "events played: NextTurnEvent (NextTurnEventView ",
			"PoseUnitEvent (PoseUnitEventView ", "NextTurnEvent (NextTurnEventView ");
	}

	[Fact]
	public void TheSecondGenestealerTurnBringsTheReinforcementsIntoPlay()
	{
		string[] shows = Shows(Play(EndTurn.Concat(EndTurn).ToArray()));
		Assert.Equal(2, shows.Length);
		StartTests.AssertInOrder(shows[0], "turn 4, Faction1 to play", "input: UserInput", "events played: NextTurnEvent (NextTurnEventView",
			"1. Hold the corridor until the reinforcements come: 0 of 1 waves entered");
		// the level's trigger fires as the second genestealer turn starts: objective 1 is met, two genestealers more on the board
		Assert.Contains("1. Hold the corridor until the reinforcements come: 1 of 1 waves entered", shows[1]);
		int Aliens(string show) { return show.Split('\n').Count(l => l.Contains(", Faction2) tile ")); }
		Assert.True(Aliens(shows[1]) >= Aliens(shows[0]) + 2, shows[1]);
		if (shows[1].Contains("mission over"))
			// the genestealers' turn killed every marine: the built-in loss ends the game and its input
			StartTests.AssertInOrder(shows[1], "Finished", "input: Interrupted", "mission over: ", "combat Finished");
		else
			StartTests.AssertInOrder(shows[1], "turn 6, Faction1 to play", "input: UserInput");
	}
}
