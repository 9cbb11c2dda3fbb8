/*
 * Checks the shared turn controller through a fresh Combat2 fixture in each test. Start hands the
 * turn to one side, and EndTurn is called from inside an action run by
 * Combat.ActionResolver.PerformAction. The asserts then read the current player and unit, the AP
 * and the result events.
 */
using GarroTix.NetworkedCombatSystem;
using Xunit;

public class TurnTests
{
    [Fact]
    public void StartGivesTheFirstPlayerTheTurnAndItsFirstUnitFullAP()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);

        Assert.Same(c.A, Combat.TurnController.GetCurrentPlayer());
        Assert.True(Combat.TurnController.PlayerCanGo(c.A));
        Assert.False(Combat.TurnController.PlayerCanGo(c.B));
        Assert.Equal(3, c.A1.AP);
        Assert.True(c.A1.CanGo());
        Assert.False(c.A2.CanGo());
        Assert.False(c.B1.CanGo());
    }

    [Fact]
    public void SpentAPNeverGoNegativeAndResetRefillsThem()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);
        // RemoveAP stops at zero: 3 - 2 leaves 1, and taking 5 more leaves 0, not -4.
        c.A1.RemoveAP(2);
        Assert.Equal(1, c.A1.AP);
        c.A1.RemoveAP(5);
        Assert.Equal(0, c.A1.AP);
        Assert.False(c.A1.CanGo());
        c.A1.ResetAP(true);
        Assert.Equal(3, c.A1.AP);
    }

    [Fact]
    public void EndTurnGoesThroughThePlayersUnitsThenToTheOtherPlayerAndBack()
    {
        var c = new Combat2();
        var tc = Combat.TurnController;
        tc.Start(c.A);

        // The first EndTurn moves only to c.A2 on the same side. The second one passes the turn to
        // c.B, refills c.B1 to 3 AP, counts one turn and leaves exactly one NextTurnEvent.
        Combat.ActionResolver.PerformAction(new TestAction(c.A, () => tc.EndTurn()));
        Assert.Same(c.A2, tc.GetCurrentUnit());
        Assert.Same(c.A, tc.GetCurrentPlayer());

        Combat.ActionResolver.PerformAction(new TestAction(c.A, () => tc.EndTurn()));
        Assert.Same(c.B, tc.GetCurrentPlayer());
        Assert.Same(c.B1, tc.GetCurrentUnit());
        Assert.Equal(3, c.B1.AP);
        Assert.Equal(1, tc.TurnsCount);
        var next = Assert.IsType<NextTurnEvent>(Assert.Single(Combat.ActionResolver.ResultEvents));
        Assert.Same(c.A, next.OldPlayer);
        Assert.Same(c.B, next.NewPlayer);

        Combat.ActionResolver.PerformAction(new TestAction(c.B, () => tc.EndTurn()));
        Assert.Same(c.A, tc.GetCurrentPlayer());
        Assert.Same(c.A1, tc.GetCurrentUnit());
        Assert.Equal(3, c.A1.AP);
    }

    [Fact]
    public void ExtraTurnKeepsThePlayerAndDeadUnitsAreSkipped()
    {
        var c = new Combat2();
        var tc = Combat.TurnController;
        tc.Start(c.A);
        // With one extra turn and c.A2 dead, ending c.A1's turn skips the dead unit, spends the
        // extra turn and starts c.A again from c.A1.
        c.A.ExtraTurns = 1;
        c.A2.KillUnit();

        Combat.ActionResolver.PerformAction(new TestAction(c.A, () => tc.EndTurn()));
        Assert.Same(c.A, tc.GetCurrentPlayer());
        Assert.Same(c.A1, tc.GetCurrentUnit());
        Assert.Equal(0, c.A.ExtraTurns);
    }

    [Fact]
    public void ANewTurnStartsWithThePlayersFirstLivingUnit()
    {
        var c = new Combat2();
        var tc = Combat.TurnController;
        tc.Start(c.B);
        // c.A1 dies during c.B's turn, so c.A's new turn starts on c.A2 instead.
        c.A1.KillUnit();

        Combat.ActionResolver.PerformAction(new TestAction(c.B, () => tc.EndTurn()));
        Assert.Same(c.A, tc.GetCurrentPlayer());
        Assert.Same(c.A2, tc.GetCurrentUnit());
        Assert.True(tc.UnitCanGo(c.A2));
    }

    [Fact]
    public void KilledUnitLeavesTheBoardAndItsSideLosesAfterTheAction()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);
        // The Game state is set before the action; after it, the asserts expect Combat.State to be
        // Finished with c.A the winner.
        c.Model.State = CombatState.Game;

        Combat.ActionResolver.PerformAction(new TestAction(c.A, () => { c.B1.Hit(5, c.A1); c.B1.ProcessDeath(false); }));

        Assert.True(c.B1.IsFree());
        Assert.True(c.Model.GetTile(15).IsEmpty());
        // A second ProcessDeath on the unit already removed returns false.
        Assert.False(c.B1.ProcessDeath(false));
        Assert.Equal(CombatState.Finished, Combat.State);
        Assert.Same(c.A, Combat.PlayerManager.GetWinner());
        Assert.Same(c.B, Combat.PlayerManager.GetLoser());
    }
}
