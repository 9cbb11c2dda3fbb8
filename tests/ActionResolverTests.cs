/*
 * Tests of the action resolver that share static combat state, so each test builds a new Combat2
 * and calls Combat.TurnController.Start before performing anything. Each action goes through
 * Combat.ActionResolver.PerformAction. The tests then check four things: the hook calls recorded
 * on the model, the ResultEvents the action left, the AP the unit has left, and how CurrentAction
 * comes back after a byte-array round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using Xunit;

public class ActionResolverTests
{
    /// <summary>An item whose activation succeeds and reports an ActionOKEvent.</summary>
    [Serializable]
    class Medkit : UnitItem
    {
        public Medkit() { Id = "medkit"; }
        /// <summary>
        /// The first special argument is cast to the resolver's event list. The single
        /// ActionOKEvent the item-use test expects comes from this Add.
        /// </summary>
        public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
        {
            ((List<IResultEvent>)specialArguments[0]).Add(new ActionOKEvent());
            result = null;
            return true;
        }
    }

    [Fact]
    public void ActionRunsBetweenTheModelHooksAndItsEventsAreCollected()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);
        var action = new TestAction(c.A, () => { c.Model.Calls.Add("execute"); Combat.ActionResolver.ResultEvents.Add(new ActionOKEvent()); });

        Combat.ActionResolver.PerformAction(action);

        // The action's own "execute" entry lands between the model's "before" and "after" hooks,
        // and "late" runs only after both.
        Assert.Equal(new[] { "before", "execute", "after", "late" }, c.Model.Calls);
        Assert.Same(action, Combat.ActionResolver.CurrentAction);
        Assert.IsType<ActionOKEvent>(Assert.Single(Combat.ActionResolver.ResultEvents));
    }

    [Fact]
    public void ActionOfAPlayerWhoCannotGoIsRefused()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);
        bool executed = false;

        Combat.ActionResolver.PerformAction(new TestAction(c.B, () => executed = true));

        Assert.False(executed);
        Assert.Empty(c.Model.Calls);
        // A refused action leaves ResultEvents null, not an empty list, and none of the model
        // hooks run.
        Assert.Null(Combat.ActionResolver.ResultEvents);
    }

    [Fact]
    public void UnitItemActionSpendsAPOnlyWhenTheItemIsUsed()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);
        c.A1.LoadContainer(new ObjectContainer());
        var medkit = new Medkit();
        c.A1.Container.Add(medkit);

        Combat.ActionResolver.PerformAction(new UnitItemAction(c.A1, medkit));
        Assert.IsType<ActionOKEvent>(Assert.Single(Combat.ActionResolver.ResultEvents));
        Assert.Equal(1, c.A1.AP);

        // 1 AP left, the item needs 2
        Combat.ActionResolver.PerformAction(new UnitItemAction(c.A1, medkit));
        // The refusal comes back as an ActionIllegalEvent, and the AP assertion that follows shows
        // nothing was spent.
        Assert.IsType<ActionIllegalEvent>(Assert.Single(Combat.ActionResolver.ResultEvents));
        Assert.Equal(1, c.A1.AP);
    }

    [Fact]
    public void CurrentActionSurvivesTheByteArrayRoundTrip()
    {
        var c = new Combat2();
        Combat.TurnController.Start(c.A);
        c.A1.LoadContainer(new ObjectContainer());
        var medkit = new Medkit();
        c.A1.Container.Add(medkit);
        Combat.ActionResolver.PerformAction(new UnitItemAction(c.A1, medkit));

        // The copy refers to the very same unit and player objects (Assert.Same), not to fresh
        // instances.
        IAction copy = ActionResolver.FromByteArray(Combat.ActionResolver.ToByteArray());

        var action = Assert.IsType<UnitItemAction>(copy);
        Assert.Same(c.A1, action.Unit);
        Assert.Same(c.A, action.Sender);
    }
}
