/*
 * Plays SinOfDamnation_SE/Mission 1 through the Mission helpers, asserting on result events and
 * model state. Each test starts from Start (deploy phase) or MarineTurn (first marine turn) and
 * places marines with Deploy. It then drives one action at a time with Do and the genestealer turn
 * with RunAI. Do returns only the events of the action just resolved, while RunAI gathers the
 * events of the whole alien turn. Genestealers are placed with SpawnUnit and removed with KillUnit
 * to set up each case directly. Dice-dependent tests reseed UnityEngine.Random just before the
 * action, so each InlineData seed fixes one outcome.
 */
using System.Linq;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using Xunit;
using static Mission;

/// <summary>The game-rules jobs of the mission, played on SinOfDamnation_SE/Mission 1 through the program's own entry points.</summary>
public class MissionRulesTests
{
    /// <summary>
    /// Start alone stops in the deploy phase, with no marine placed yet.
    /// </summary>
    [Fact]
    public void StartLoadsBoardPlayersAndSquadAndOpensTheDeployPhase()
    {
        SHModel model = Start();

        Assert.Equal(CombatState.Game, Combat.State);
        Assert.IsType<PlaceUnitsPhase>(model.Phase);
        // 60 tiles are the 6 rows of 10 that the tile ids below assume: one step east adds 1, and
        // one row adds 10.
        Assert.Equal(60, model.Grid.Tiles.Count);
        Player marines = Combat.TurnController.GetCurrentPlayer();
        Assert.Equal(UnitFaction.Faction1, marines.Faction);
        Assert.Equal(UnitControllerType.AI, Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2).Controller);
        var squad = model.GetGameUnitsByPlayer(marines).Cast<SHUnit>().ToList();
        Assert.Equal(5, squad.Count);
        // Before deployment every marine still reports IsFree, carries a selected weapon and has
        // full AP.
        Assert.All(squad, u => { Assert.True(u.IsFree()); Assert.NotNull(u.SelectedWeapon); Assert.Equal(u.MaxAP, u.PersonalAP); });
        // The door on tile 26 starts closed; the door and sight tests below build on that.
        Assert.False(Tile(26).GetLevelObject<SHDoor>().Opened);
    }

    [Fact]
    public void ConfirmedDeployGivesTheAIItsBlipsThenMarinesEnterOnSpawnTiles()
    {
        SHModel model = MarineTurn();

        // MarineTurn has confirmed the deploy and run the AI's deploy, so play is in the game
        // phase on turn 1.
        Assert.IsType<GamePhase>(model.Phase);
        Assert.Equal(UnitFaction.Faction1, Combat.TurnController.GetCurrentPlayer().Faction);
        Assert.Equal(1, SHTurnController.Instance.CurrentTurn);
        var lurking = model.GetAliveGameUnits(UnitFaction.Faction2).Cast<SHUnit>().ToList();
        Assert.NotEmpty(lurking);
        // The AI's units begin hidden, each at a lurk place.
        Assert.All(lurking, gs => { Assert.NotNull(gs.LurkPlace); Assert.Equal(UnitVisibility.Hidden, gs.Visibility); });

        SHUnit sergeant = Deploy(1001, 22);
        Assert.Same(sergeant, Tile(22).Unit);
        // The spawn event comes from the last resolved action, the PlaceUnitAction inside Deploy.
        Assert.Contains(Combat.ActionResolver.ResultEvents, e => e is TerminatorsSpawnEvent);
    }

    [Fact]
    public void SelectingAUnitMakesItTheCurrentOne()
    {
        MarineTurn();
        SHUnit a = Deploy(1001, 22), b = Deploy(1002, 21);
        // The unit deployed last becomes the current one, so selecting a must switch it back.
        Assert.Same(b, Combat.TurnController.GetCurrentUnit());

        var events = Do(new SelectUnitAction(a, false));
        Assert.Same(a, Combat.TurnController.GetCurrentUnit());
        Assert.Contains(events, e => e is UnitSelectedEvent);
    }

    [Fact]
    public void MoveWalksForwardOneAPATileAndTurningCostsOneAP()
    {
        MarineTurn();
        SHUnit unit = Deploy(1001, 22);
        // Facing east makes the walk from 22 to 24 a straight two-tile move with no turn, hence
        // exactly 2 AP.
        unit.Direction = UnitDirections.East;
        int ap = unit.AP;

        Assert.Contains(Do(new SHMoveAction(unit, Tile(24), TurnType.None)), e => e is MoveOKEvent);
        Assert.Same(unit, Tile(24).Unit);
        Assert.True(Tile(22).IsEmpty());
        Assert.Equal(ap - 2, unit.AP);

        Assert.Contains(Do(new TurnUnitAction(unit, TurnType.Left)), e => e is TurnUnitEvent);
        // Turning left from East gives North, for one more AP (ap - 3 in all).
        Assert.Equal(UnitDirections.North, unit.Direction);
        Assert.Equal(ap - 3, unit.AP);
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(4, false)]
    public void ShotAtAGenestealerInSightKillsOrMissesByTheRoll(int seed, bool killed)
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1003, 22);
        marine.Direction = UnitDirections.East;
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(26));
        int ap = marine.AP;
        // Seeding after the setup makes the shot's roll the first draw: seed 1 kills, seed 4
        // misses.
        UnityEngine.Random.InitState(seed);

        Assert.Single(Do(new ActivateItemAction(marine, Tile(26), marine.SelectedWeapon)).OfType<AttackEvent>());
        Assert.Equal(killed, gs.IsDead());
        Assert.Equal(killed, Tile(26).IsEmpty());
        // The shot costs 1 AP whether it hits or not, and a kill leaves tile 26 empty.
        Assert.Equal(ap - 1, marine.AP);
    }

    [Theory]
    [InlineData(1, true, false)]
    [InlineData(2, false, true)]
    [InlineData(4, false, false)]
    public void MeleeWithAnAdjacentGenestealerKillsTheLoserOfTheRolls(int seed, bool gsKilled, bool marineKilled)
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1001, 22);
        marine.Direction = UnitDirections.East;
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(23));
        // Facing west, the genestealer on 23 faces the marine on 22, so both take part in the
        // fight.
        gs.Direction = UnitDirections.West;
        SHWeapon sword = marine.GetWeapon(1);
        int ap = marine.AP;
        // Seed 1 kills the genestealer, seed 2 kills the marine, and seed 4 leaves both alive.
        UnityEngine.Random.InitState(seed);

        Assert.Single(Do(new ActivateItemAction(marine, Tile(23), sword)).OfType<AttackEvent>());
        Assert.Equal(gsKilled, gs.IsDead());
        Assert.Equal(marineKilled, marine.IsDead());
        Assert.Equal(ap - 1, marine.AP);
    }

    [Fact]
    public void OverwatchCostsTwoAPAndFiresAtAGenestealerMovingInSightInItsTurn()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1003, 22);
        marine.Direction = UnitDirections.East;
        int ap = marine.AP;
        Assert.Contains(Do(new OverwatchAction(marine, false)), e => e is OverwatchModeSwitchedEvent);
        Assert.True(marine.OverwatchMode);
        Assert.Equal(ap - 2, marine.AP);
        // The genestealer on 27 stands five tiles ahead in the marine's line of sight along the
        // corridor row.
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(27));

        Do(new NextTurnAction());
        var played = RunAI();
        // Overwatch shots ride on the mover's MoveOKEvent, so the check is on the move itself and
        // not on separate events.
        Assert.Contains(played.OfType<MoveOKEvent>(), move => move.Unit == gs && move.HasOverwatchEvent());
    }

    [Fact]
    public void AGenestealerTurningInSightOfAMarineOnOverwatchIsShotAt()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1003, 22);
        marine.Direction = UnitDirections.East;
        Do(new OverwatchAction(marine, false));
        // The genestealer two tiles ahead only turns; a turn in sight is enough to draw the
        // marine's fire.
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(24));

        Do(new NextTurnAction());
        var events = Do(new TurnUnitAction(gs, TurnType.Left));
        Assert.Contains(events.OfType<AttackEvent>(), attack => attack.Attacker.Id == marine.Id);
    }

    [Fact]
    public void AOneTurnAPEffectThatReplacesTheSameEffectGivesItsAPOnce()
    {
        MarineTurn();
        SHUnit marine = Deploy(1001, 22);
        int ap = marine.AP, maxAP = marine.MaxAP;
        var stimulant = new UnitStatsBase();
        stimulant.SetValue(UnitStatsBase.Agility, 1);

        marine.SetOneTurnStatsEffect(stimulant);
        marine.SetOneTurnStatsEffect(stimulant);
        Assert.Equal(maxAP + 1, marine.MaxAP);
        // Applying the same one-turn Agility effect twice raises MaxAP and AP by 1, not 2.
        Assert.Equal(ap + 1, marine.AP);
    }

    [Fact]
    public void AssaultCannonFiringSpendsAmmoAndHeatUnjamCoolsReloadRefills()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1002, 22);
        marine.Direction = UnitDirections.East;
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(26));
        SHWeapon cannon = marine.SelectedWeapon;
        // With seed 4 the burst leaves the cannon partly spent but not empty, and hot.
        UnityEngine.Random.InitState(4);
        Do(new ActivateItemAction(marine, Tile(26), cannon));
        Assert.InRange(cannon.LoadedAmmo, 1, cannon.Ammo - 1);
        Assert.True(cannon.Heat > 0);
        int ap = marine.AP;

        Assert.Contains(Do(new UnjamAction(marine, cannon)), e => e is UnjamEvent);
        Assert.Equal(0, cannon.Heat);
        // Unjamming resets heat to 0 for 1 AP and leaves the ammo as it was.
        Assert.Equal(ap - 1, marine.AP);

        if (!gs.IsDead()) gs.KillUnit(); // so that the alien turn leaves the marine alive
        Do(new NextTurnAction()); // reloading takes 4 AP: next turn
        // RunAI plays the whole alien turn, so the marine's turn comes back with fresh AP before
        // the reload.
        RunAI();
        int before = marine.PersonalAP + marine.CP; // the turn's AP, then the command points (MarineRemoveAP)
        Assert.Contains(Do(new ReloadAction(marine, cannon)), e => e is WeaponReloadedEvent);
        Assert.Equal(cannon.Ammo, cannon.LoadedAmmo);
        // A full magazine and no clips left after one reload means the cannon began with a single
        // clip.
        Assert.Equal(0, cannon.RemainClips);
        Assert.Equal(before - cannon.ReloadCost, marine.PersonalAP + marine.CP);
    }

    [Fact]
    public void OpeningTheDoorCostsOneAPAndShowsTheGenestealerBehindIt()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1001, 22);
        marine.Direction = UnitDirections.East;
        // From 25 the marine stands right beside the door on 26; the genestealer on 27 is behind
        // it.
        Do(new SHMoveAction(marine, Tile(25), TurnType.None));
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(27));
        gs.Visibility = UnitVisibility.Hidden; // as a genestealer out of a blip enters
        SHDoor door = Tile(26).GetLevelObject<SHDoor>();
        int ap = marine.AP;

        var used = Assert.Single(Do(new LevelObjectAction(marine, door)).OfType<ObjectUsedEvent>());
        Assert.True(door.Opened);
        Assert.Equal(ap - 1, marine.AP);
        // Opening the door exposes the hidden genestealer, which the event flags as an involuntary
        // reveal.
        Assert.True(used.InvoluntaryRevealingHappened);
        Assert.Equal(UnitVisibility.Visible, gs.Visibility);
    }

    [Fact]
    public void HiddenGenestealerIsRevealedWhenAMarineTurnsToSeeIt()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1001, 22);
        marine.Direction = UnitDirections.West;
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(25));
        gs.Visibility = UnitVisibility.Hidden; // as a genestealer out of a blip enters

        // Turn180 from West faces East, bringing the hidden genestealer on 25 into sight.
        Do(new TurnUnitAction(marine, TurnType.Turn180));
        Assert.Equal(UnitDirections.East, marine.Direction);
        Assert.Equal(UnitVisibility.Visible, gs.Visibility);
    }

    [Fact]
    public void EndTurnHandsOverToTheGenestealerAIWhichPlaysAndGivesTheTurnBackWithFreshAP()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1001, 22);
        Do(new SHMoveAction(marine, Tile(23), TurnType.None));
        Assert.True(marine.PersonalAP < marine.MaxAP);
        Do(new EndUnitTurnAction(marine.Id));
        Assert.False(marine.CanGo());
        UnitDirections facing = marine.Direction;
        // After EndUnitTurnAction the unit is spent: a turn is refused with ActionIllegalEvent and
        // its facing stays.
        Assert.Contains(Do(new TurnUnitAction(marine, TurnType.Turn180)), e => e is ActionIllegalEvent);
        Assert.Equal(facing, marine.Direction);

        Assert.Contains(Do(new NextTurnAction()), e => e is NextTurnEvent);
        Assert.Equal(UnitFaction.Faction2, Combat.TurnController.GetCurrentPlayer().Faction);

        // RunAI loops while Faction2 is the current player, so it returns once the turn has passed
        // back.
        RunAI();
        Assert.Equal(UnitFaction.Faction1, Combat.TurnController.GetCurrentPlayer().Faction);
        Assert.Equal(2, SHTurnController.Instance.CurrentTurn);
        Assert.Equal(marine.MaxAP, marine.PersonalAP);
        // Every undeployed marine reported IsFree at the start; here at least one genestealer no
        // longer does after the AI turn.
        Assert.Contains(model.GetAliveGameUnits(UnitFaction.Faction2).Cast<SHUnit>(), gs => !gs.IsFree());
    }

    [Fact]
    public void InALaterTurnTheGenestealerAIAttacksAMarineNextToIt()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1001, 20);
        Do(new NextTurnAction());
        // One whole alien turn is played first, so the attack is checked in a later turn.
        RunAI();
        marine.Direction = UnitDirections.East;
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(21));
        // The genestealer on 21 faces west toward the marine on 20, which faces east toward it.
        gs.Direction = UnitDirections.West;

        Do(new NextTurnAction());
        var played = RunAI();
        // A close attack by a Faction2 unit is what proves the AI chose melee.
        Assert.Contains(played.OfType<AttackEvent>(), attack => attack.Attacker.Faction == UnitFaction.Faction2 && attack.CloseAttack);
    }

    [Fact]
    public void GameEndsWithTheGenestealersWinningWhenEveryMarineIsDead()
    {
        SHModel model = MarineTurn();
        Deploy(1001, 22);
        foreach (SHUnit marine in model.GetAliveGameUnits(UnitFaction.Faction1))
            marine.KillUnit();

        // The end of the game is detected once the next turn is asked for, with no alien turn
        // played.
        Do(new NextTurnAction());
        Assert.Equal(CombatState.Finished, Combat.State);
        Assert.Equal(UnitFaction.Faction2, Combat.PlayerManager.GetWinner().Faction);
        Assert.Equal(UnitFaction.Faction1, Combat.PlayerManager.GetLoser().Faction);
    }

    // ---- what the rules refuse

    [Theory]
    [InlineData(12)] // a wall
    [InlineData(23)] // another marine
    [InlineData(29)] // more AP than the unit has
    public void RefusedMoveLeavesTheUnitAndItsAP(int target)
    {
        // Marine 1002 on 23 blocks the tile just ahead, so one inline case targets an occupied
        // tile.
        MarineTurn();
        Deploy(1002, 23);
        SHUnit marine = Deploy(1001, 22);
        marine.Direction = UnitDirections.East;
        int ap = marine.AP;

        Assert.Contains(Do(new SHMoveAction(marine, Tile(target), TurnType.None)), e => e is ActionIllegalEvent);
        // A refused move must leave the unit on 22 and charge no AP.
        Assert.Same(marine, Tile(22).Unit);
        Assert.Equal(ap, marine.AP);
    }

    [Fact]
    public void OnlyGenestealersInFrontAndInSightAreOfferedAsTargets()
    {
        SHModel model = MarineTurn();
        SHUnit marine = Deploy(1003, 22);
        marine.Direction = UnitDirections.East;
        foreach (int tile in new[] { 16, 21, 26 })
            model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(tile));

        // The marine on 22 faces east: 26 lies ahead in the corridor, 16 is across the wall and 21
        // is just behind it.
        var targets = marine.SelectedWeapon.GetAvailableTiles();
        Assert.Contains(Tile(26), targets.Cast<SHTileModel>());
        Assert.DoesNotContain(Tile(16), targets.Cast<SHTileModel>()); // behind the wall
        Assert.DoesNotContain(Tile(21), targets.Cast<SHTileModel>()); // behind the marine's back
    }

    [Fact]
    public void TheOtherSideCannotActOutOfTurn()
    {
        SHModel model = MarineTurn();
        SHUnit gs = model.SpawnUnit(UnitSHID.Genestealer_Small, Tile(27));
        UnitDirections facing = gs.Direction;
        // Keeps the resolver's event list, so a refused out-of-turn action can be spotted by an
        // unchanged list reference.
        var before = Combat.ActionResolver.ResultEvents;

        Do(new TurnUnitAction(gs, TurnType.Turn180));
        Assert.Same(before, Combat.ActionResolver.ResultEvents);
        Assert.Equal(facing, gs.Direction);
        // A genestealer's AP stays at 6 because the action did nothing.
        Assert.Equal(6, gs.AP);
    }
}
