using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Xunit;

// The combat model, the save folder and Configuration are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A unit with fixed stats.</summary>
class TestUnit : GameUnit
{
    readonly int maxAP;

    public TestUnit(int id, Player owner, int maxAP) : base("Test")
    {
        Id = id;
        OwnerId = owner.Id;
        Faction = owner.Faction;
        Life = 1;
        Controller = owner.Controller;
        this.maxAP = maxAP;
    }

    public override int MaxAP => maxAP;
    public override int MaxHealth => 1;
    public override int Initiative => 0;
    public override bool ObjectUnit => false;
}

/// <summary>Records the calls ActionResolver makes to the model.</summary>
class TestModel : GameModel
{
    public readonly List<string> Calls = new List<string>();
    public override void BeforeAction() { Calls.Add("before"); }
    public override void AfterAction() { Calls.Add("after"); }
    public override void LateAfterAction() { Calls.Add("late"); base.LateAfterAction(); }
}

/// <summary>An action that runs a callback as its body.</summary>
class TestAction : BaseAction
{
    readonly System.Action body;
    public TestAction(Player sender, System.Action body) : base(sender.Id) { this.body = body; }
    public override void Execute() { body(); }
}

/// <summary>Two players (A: units 1 and 2, B: unit 3, each 3 AP) on a 4x4 square grid, as Combat.Model.</summary>
class Combat2
{
    public readonly TestModel Model = new TestModel();
    public readonly Player A = new Player(0, "A", UnitFaction.Faction1, UnitControllerType.Player, "a", "");
    public readonly Player B = new Player(1, "B", UnitFaction.Faction2, UnitControllerType.AI, "b", "");
    public readonly TestUnit A1, A2, B1;

    public Combat2()
    {
        Combat.Model = Model;
        Model.Grid = new GridModel();
        Model.Grid.InitSquare(4, 4);
        Model.PlayerManagerInstance.SetPlayers(new List<Player> { A, B });
        A1 = Add(new TestUnit(1, A, 3), 0);
        A2 = Add(new TestUnit(2, A, 3), 1);
        B1 = Add(new TestUnit(3, B, 3), 15);
    }

    TestUnit Add(TestUnit unit, int tileId)
    {
        Model.AddUnit(unit);
        Model.GetTile(tileId).PoseUnit(unit);
        return unit;
    }
}
