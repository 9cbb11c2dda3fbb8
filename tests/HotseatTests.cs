using System.IO;
using System.Linq;
using Xunit;

/// <summary>A hotseat game from the start: the Hotseat button, a new game in slot 1 (the campaign's first mission), the marines'
/// squad confirmed, the hand-over (a click on the turn notice), the genestealer player placing the blips by clicks on the lurk
/// zones' entries through the deploy panel, the marines deployed and their turn ended, the genestealer player's turn with its
/// panels, where a click on the marines' side changes nothing and a genestealer leaves its lurk zone by the exit button, is confirmed
/// on its entry tile by the deploy panel and moves; the hand-over back, a marine moves; the game saved in its slot is listed and resumed after a restart (a second run on the same data folder).
/// Rolls are not asserted.</summary>
public class HotseatTests
{
	static readonly string[] ToGame = { "click LanguageButtonUS", "click HotseatButton", "show", "click Slot1", "click CreateHotseatButton", "wait 1",
		"click 998_SinOfDamnation", "wait 1", "click 999_SinOfDamnation_SE/Mission 1", "wait 1", "click ContinueButton", "wait 4", "click PlayButton", "wait 2" };

	[Fact]
	public void TwoPlayersTakeTurnsOnOneMachineAndTheGameResumesFromItsSlot()
	{
		string dir = Directory.CreateTempSubdirectory("hotseat").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string first = StartTests.Run(dir, ToGame.Concat(new[] { "click ConfirmButton", "wait 10", "show", "click tile 22", "wait 1",
			"click lurk_7", "wait 2", "show", "click lurk_39", "wait 5", "click tile 22", "wait 3",
			"click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20", "click Squad1/Unit 4", "click tile 31",
			"click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1", "key T", "click YesButton", "wait 5", "show", "click tile 22", "wait 2",
			"show", "click tile 23", "wait 2", "show", "click lurk_7", "click lurk_7", "wait 2", "click lurk_39", "wait 1",
			"show", "click buttonContainer/exitLurk", "wait 3", "show", "click ConfirmButton", "wait 2", "show", "click tile 38", "click tile 38", "click tile 38", "wait 3",
			"show", "key T", "click YesButton", "wait 5", "show", "click tile 22", "wait 2", "show", "click tile 23",
			"click tile 23", "click tile 23", "wait 3", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(first, "HotseatScreen", "button Slot1: Empty slot",
			// the marines confirmed their squad: the genestealer player's turn waits for a click
			"> show", "turn 1, Faction2 to play", "label headingLabel: Genestealers' turn", "label pressAnyKeyLabel: Press any key to continue",
			// a blip placed by a click on a lurk zone's entry; the genestealer player's panel lists it
			"> click lurk_7", "> show", "last action PlaceUnitAction: PlaceUnitOkEvent", "label headingLabel: Entry A", "label nameLabel: GENESTEALER",
			// the first turn's hint of a game between two players
			"label Text: The players take turns",
			// the marines deployed and their turn ended: the hand-over, then the genestealer player's turn
			"> key T", "> show", "turn 3, Faction2 to play", "unit 1001 ", " tile 22 ", "label pressAnyKeyLabel: Press any key to continue",
			"> click tile 22", "> show", "input: UserInput", "label headingLabel: Entry A",
			// a click on the marines' side in the genestealers' turn changes nothing
			"> click tile 23", "> show", "turn 3, Faction2 to play", "unit 1001 ", " tile 22 ",
			// the turn's new blips placed, the genestealer player leaves a lurk zone by a click on its exit button: the unit stands on the entry tile
			"> click lurk_39", "> show", "label headingLabel: Entry B", "> click buttonContainer/exitLurk", "> show",
			", Faction2) tile 39 ", "action PlaceUnitActionView: tiles 39", "lurk zone tile 39: 0 blips", "button ConfirmButton: Confirm deployment",
			// the deploy panel's confirm ends its placement: it moves by clicks
			"> click ConfirmButton", "> show", "action MoveActionView: ", "> click tile 38", "> show", ", Faction2) tile 38 ",
			// the genestealer player ends the turn: the hand-over back to the marines, who move by clicks
			"> key T", "> show", "turn 4, Faction1 to play", "label headingLabel: Terminators' turn", "> click tile 22", "> show", "input: UserInput",
			"action MoveActionView: ", "button Unit 1: ", "> click tile 23", "> show", "last action SHMoveAction: MoveOKEvent", "unit 1001 ", " tile 23 ");
		Assert.DoesNotContain("Exception", first);
		int click = first.IndexOf("> click tile 23");
		Assert.DoesNotContain("SHMoveAction", first.Substring(click, first.IndexOf("> click lurk_7", click) - click));

		// after a restart: slot 1 holds the running game, which resumes where it was saved
		string second = StartTests.Run(dir, "click LanguageButtonUS", "click HotseatButton", "show", "click Slot1", "show", "click PlaySelectedSlotButton",
			"wait 4", "click PlayButton", "wait 3", "show", "quit");
		StartTests.AssertInOrder(second, "HotseatScreen", "button Slot1: Mission 1: Boarding", "> click Slot1", "> show", "label existingGameSlotLabel: Mission: Mission 1: Boarding", "Last activity: ",
			"button PlaySelectedSlotButton: Play", "> show", "board SinOfDamnation_SE/Mission 1: Game", "unit 1001 ", " tile 22 ");
	}

	[Fact]
	public void ATurnEndedBeforeAGenestealersEntryIsConfirmedLeavesTheMarinesTheirTurn()
	{
		string dir = Directory.CreateTempSubdirectory("hotseat").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		// the genestealer brought onto entry tile 39 and the turn ended without the deploy panel's confirm
		string output = StartTests.Run(dir, ToGame.Concat(new[] { "click ConfirmButton", "wait 10", "click tile 22", "wait 1", "click lurk_7", "wait 2",
			"click lurk_39", "wait 5", "click tile 22", "wait 3", "click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20",
			"click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5", "click tile 30", "wait 2", "click Squad1/Unit 1", "key T", "click YesButton", "wait 5",
			"click tile 22", "wait 2", "click lurk_7", "click lurk_7", "wait 2", "click lurk_39", "wait 1", "click buttonContainer/exitLurk", "wait 3", "show",
			"key T", "click YesButton", "wait 5", "click tile 22", "wait 2", "show", "click tile 23", "click tile 23", "click tile 23", "wait 3", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "> click buttonContainer/exitLurk", "> show", ", Faction2) tile 39 ", "action PlaceUnitActionView: tiles 39",
			// the turn's end confirms it: the marines' turn offers the move view, the sergeant moves by clicks
			"> key T", "> show", "turn 4, Faction1 to play", "input: UserInput", "action MoveActionView: ", "> click tile 23", "> show",
			"last action SHMoveAction: MoveOKEvent", "unit 1001 ", " tile 23 ");
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void AGenestealerTurnEndedWithABlipLeftToPlaceLeavesTheMarinesTheirDeploy()
	{
		string dir = Directory.CreateTempSubdirectory("hotseat").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		// the genestealer player places one of the two starting blips and ends the turn
		string output = StartTests.Run(dir, ToGame.Concat(new[] { "click ConfirmButton", "wait 10", "click tile 22", "wait 1", "click lurk_7", "wait 2", "key T",
			"click YesButton", "wait 5", "click tile 22", "wait 3", "show", "click tile 22", "click Squad1/Unit 2", "click tile 21", "click Squad1/Unit 3", "click tile 20",
			"click Squad1/Unit 4", "click tile 31", "click Squad1/Unit 5", "click tile 30", "wait 2", "show", "click Squad1/Unit 1", "key T", "click YesButton", "wait 5",
			"click tile 22", "wait 2", "click lurk_7", "wait 2", "click lurk_39", "wait 1", "click buttonContainer/exitLurk", "click buttonContainer/exitLurk", "wait 3",
			"click ConfirmButton", "wait 2", "click tile 38", "click tile 38", "click tile 38", "wait 3", "show", "quit" }).ToArray());
		// the turn's end ends the placement: the marines deploy on their tiles, and the genestealers' next turn is a mission turn that plays
		int deploy = output.IndexOf("> click Squad1/Unit 2");
		StartTests.AssertInOrder(output.Substring(0, deploy), "> key T", "> show", "turn 2, Faction1 to play", "action PlaceUnitActionView: tiles 20 21 22 30 31",
			"lurk zone tile 7: 1 blips", "lurk zone tile 39: 0 blips");
		StartTests.AssertInOrder(output.Substring(deploy), "> show", "unit 1001 ", " tile 22 ", "unit 1005 ", " tile 30 ", "> show", "turn 3, Faction2 to play",
			"last action SHMoveAction: MoveOKEvent", ", Faction2) tile 38 ", "label label: [00ff00]Terminators' turn[-] / [00ff00]Genestealers' turn[-]");
		Assert.DoesNotContain("Exception", output);
	}
}
