using System.IO;
using System.Linq;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.GUI;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;
using static Mission;

/// <summary>The game HUD's in-mission menu, and SinOfDamnation_SE/Mission 1's own triggers as the objectives list shows them.</summary>
public class MissionHudTests
{
	[Fact]
	public void EscapeOpensTheInMissionMenuOverTheHudAndEscapeClosesIt()
	{
		string dir = Directory.CreateTempSubdirectory("escmenu").FullName;
		File.WriteAllText(Path.Combine(dir, "no_movie"), "");
		string output = StartTests.Run(dir, NewGameTests.ToHub.Concat(new[] { "click Mission1/StoryMission(Clone)", "click ConfirmButton", "wait 3",
			"click PlayButton", "wait 2", "show", "key Escape", "show", "key Escape", "show", "quit" }).ToArray());
		StartTests.AssertInOrder(output, "scene game", "button ConfirmButton: Confirm deployment", "label objectivesHeader: Objectives",
			"1. Hold the corridor until the reinforcements come: 0 of 1 waves entered", "button logButton: Battle log",
			"> key Escape", "> show", "button ResumeButton: Resume", "button SaveButton: Save", "button LoadButton: Load",
			"button OptionsButton: Options [Selected]", "button RestartButton: Restart", "button QuitButton: Quit",
			"> key Escape", "> show", "button ConfirmButton: Confirm deployment", "label objectivesHeader: Objectives");
		string menuShown = output.Substring(output.IndexOf("> key Escape"));
		Assert.DoesNotContain("button ConfirmButton", menuShown.Substring(0, menuShown.IndexOf("> key Escape", 5)));
		Assert.DoesNotContain("ResumeButton", output.Substring(output.LastIndexOf("> show")));
	}

	static string[] Objectives() { return ObjectivesList.Instance.ObjectiveHudItems.Select(item => item.GetComponentInChildren<UILabel>(true).text).ToArray(); }

	[Fact]
	public void TheSecondGenestealerTurnBringsReinforcementsIntoTheCorridorAndKillingBothOfThemWinsTheMission()
	{
		SHModel model = MarineTurn();
		Assert.Equal(new[] { "1. Hold the corridor until the reinforcements come: 0 of 1 waves entered", "2. Kill the genestealers that came: 0 of 2 killed" }, Objectives());
		Deploy(1001, 20);
		Deploy(1002, 30);
		Deploy(1003, 21);
		Assert.True(SquadPanel.Instance.NumberOfUnitsInSelectedSquad() > 1); // the unit panel shows its arrows for a squad of several
		Do(new NextTurnAction());
		RunAI();
		Assert.Equal(0f, Expression.Parse("Var2").Value); // nobody came in the first genestealer turn
		// two genestealers die in the side room before the reinforcements come: they are not the ones the objective counts
		int[] room = new[] { 6, 16, 7, 17 }.Where(t => Tile(t).CanPlaceUnit()).Take(2).ToArray();
		Assert.Equal(2, room.Length);
		foreach (int tile in room)
			model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(tile)).KillUnit();

		int[] before = model.GetAliveGameUnits(UnitFaction.Faction2).Cast<SHUnit>().Select(u => u.Id).ToArray();
		Do(new NextTurnAction());
		var spawned = model.GetAliveGameUnits(UnitFaction.Faction2).Cast<SHUnit>().Where(u => !before.Contains(u.Id)).ToList();
		Assert.Equal(2, spawned.Count); // entered as the second genestealer turn starts
		Assert.All(spawned, gs => Assert.Contains(gs.SafeTileId, new[] { 28, 29, 38 }));
		Do(new NextTurnAction()); // the genestealers pass
		EngineLoop.Run(10f); // the game scene plays the turn change; the HUD's update rebuilds the objectives list
		Assert.Equal(MissionControlManager.GameWinStates.None, Manager.MissionControlManager.GameWinState);
		Assert.Equal("1. Hold the corridor until the reinforcements come: 1 of 1 waves entered", Objectives()[0]);
		Assert.True(ObjectivesList.Instance.GetObjectiveData(1).Completed);
		Assert.Equal("2. Kill the genestealers that came: 0 of 2 killed", Objectives()[1]);
		Assert.False(ObjectivesList.Instance.GetObjectiveData(2).Completed);

		// one of them dead: the other still lives, so the mission goes on
		spawned[0].KillUnit();
		Do(new SelectUnitAction(model.GetUnit(1001), false));
		Assert.Equal(MissionControlManager.GameWinStates.None, Manager.MissionControlManager.GameWinState);
		spawned[1].KillUnit();
		Do(new SelectUnitAction(model.GetUnit(1001), false));
		Assert.Equal(MissionControlManager.GameWinStates.SpaceMarines, Manager.MissionControlManager.GameWinState);
		Assert.Equal(UnitFaction.Faction1, Combat.PlayerManager.GetWinner().Faction);
		ObjectivesList.Instance.Reinit();
		Assert.Equal("2. Kill the genestealers that came: 2 of 2 killed", Objectives()[1]);
		Assert.True(ObjectivesList.Instance.GetObjectiveData(2).Completed);
	}
}
