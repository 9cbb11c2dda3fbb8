using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Game.Model.Actions;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;
using static Mission;

/// <summary>The in-game view jobs: a tile click through ActionManager and the move view, the result events
/// played by EventManager through their EventViews on the stand-in clock.</summary>
public class ViewJobsTests : System.IDisposable
{
    /// <summary>The unit views go with the test; the game scene stays for the fixture.</summary>
    public void Dispose()
    {
        foreach (UnitManager um in UnitManager.All) Object.DestroyImmediate(um.gameObject);
        UnitManager.ClearInstances();
        StateManager.Reset();
    }

    /// <summary>A marine deployed on tile 22 facing east, the game scene's views built as its GameManager builds them
    /// when the scene loads, the HUD wired, input open with the move view selected.</summary>
    SHUnit MarineReadyToMove()
    {
        MarineTurn();
        SHUnit unit = Deploy(1001, 22);
        unit.Direction = UnitDirections.East;
        EngineLoop.Step(0.01f); // the Start calls due (GameManager's stops at the level prefab, missing here)
        // GameManager.Start's steps that need no level prefab: the grid, the unit views, input to the player
        GameManager.Instance.Grid.Init(SHModel.Instance.Grid);
        UnitManager.ClearInstances();
        GameManager.Instance.CreateMissingUnitViews();
        StateManager.Reset();
        StateManager.Apply(GameTransitions.Init);
        StateManager.Apply(GameTransitions.UserControls);
        ActionManager.Instance.TurnStarted();
        return unit;
    }

    static void Click(int tileId)
    {
        var hash = new Hashtable { ["main_tile"] = GameManager.Instance.Grid.GetTile(tileId), ["type"] = TileClickType.Click, ["mb"] = 0 };
        MessageBroker.Instance.SendMessage(CombatViewQueues.Default, null, CombatViewMessages.TileClicked, hash);
    }

    [Fact]
    public void TileClickIsConfirmedByTheMoveViewAndMovesTheMarine()
    {
        SHUnit unit = MarineReadyToMove();
        ActionManager actions = (ActionManager)ActionManager.Instance;
        var view = Assert.IsType<MoveActionView>(actions.CurrentActionView);

        Click(24); // the first click confirms the tile
        Assert.Same(Tile(24), actions.TileToConfirm);
        // (a second click would open TurnUnitActionView, whose TurnUnitObject needs the scene's arrow prefab;
        // in move mode that view performs the move through the move view, as here)
        view.PerformMovement(unit, Tile(24), TurnType.None);
        Assert.Same(unit, Tile(24).Unit);
        Assert.Contains(Combat.ActionResolver.ResultEvents, e => e is MoveOKEvent);
    }

    [Fact]
    public void MoveEventsArePlayedByTheirViewsAndTheQueueEnds()
    {
        SHUnit unit = MarineReadyToMove();
        Assert.IsType<MoveOKEventView>(EventView.CreateInstance("MoveOK"));
        var finished = new List<IResultEvent>();
        var spy = new Spy(finished);
        MessageBroker.Instance.AddSubscriber(CombatViewQueues.Default, spy, new List<int> { (int)CombatViewMessages.EventProcessingFinished });
        try
        {
            List<IResultEvent> events = Do(new SHMoveAction(unit, Tile(24), TurnType.None));
            MoveOKEvent move = events.OfType<MoveOKEvent>().Single();
            var errors = new List<System.Exception>();
            System.Action<System.Exception> onError = errors.Add;
            EngineLoop.ExceptionThrown += onError;
            EngineLoop.Run(10f);
            EngineLoop.ExceptionThrown -= onError;
            // the half-wired HUD widgets and the weapon effects without prefabs may throw; the event chain must not
            Assert.Empty(errors.Where(e => !e.ToString().Contains("SpaceHulk.GUI") && !e.ToString().Contains("WeaponFX")).Select(e => e.ToString()));
            Assert.Null(EventManager.Instance.GetCurrentEvent());
            Assert.Contains(move, finished);
            Vector3 seen = UnitManager.GetInstance(unit).transform.position, tile = GameManager.Instance.Grid.GetTile(24).GetObjectPosition();
            Assert.True(Vector3.Distance(seen, tile) < 0.1f, seen + " " + tile);
        }
        finally { MessageBroker.Instance.RemoveSubscriber(spy); }
    }

    class Spy : IMessageSubscriber
    {
        readonly List<IResultEvent> seen;
        public Spy(List<IResultEvent> seen) { this.seen = seen; }
        public void OnMessage(string queueName, Message message) { seen.Add(message.MessageObject as IResultEvent); }
    }
}
