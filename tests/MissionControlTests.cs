/*
 * Tests the mission scripting on Mission 1: triggers loaded from level XML built in memory, run
 * after actions, with expression or Lua conditions and effects, plus defeat detection, expression
 * parsing, saving and restoring mission state, and XML round trips for triggers, scene info and
 * editor levels. Each game test first starts the mission through Mission.Start or
 * Mission.MarineTurn, then loads its triggers, then drives actions with Do. Values are read back
 * by dotted path through the MissionControlManager.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.Serialization;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Xunit;
using static Mission;

/// <summary>The mission scripts (triggers, expressions, Lua) on SinOfDamnation_SE/Mission 1, with extra
/// triggers loaded the way SceneLoader reads the level's Model objects and their component data.</summary>
public class MissionControlTests
{
    /// <summary>
    /// Read through Manager on each use and never cached, so a test that calls Start again reaches
    /// the current manager.
    /// </summary>
    static MissionControlManager MCM { get { return Manager.MissionControlManager; } }

    /// <summary>
    /// The entity is cast to IEntityValue, so a path naming an entity without a value fails the
    /// test with an exception.
    /// </summary>
    static float Value(string path) { return ((IEntityValue)MCM.GetEntity(path)).Value; }

    /// <summary>
    /// Parses and runs one expression; an assignment returns the value it stores, so "Var1=2+3"
    /// gives 5.
    /// </summary>
    static float Eval(string text) { return Expression.Parse(text).Execute(); }

    /// <summary>Level XML with one Trigger object per (ID, attributes, inner XML) as the editor saves it.</summary>
    static void LoadTriggers(params string[] triggers)
    {
        // Arguments come in triples (ID, attributes, inner XML); a count that is not a multiple of
        // three runs past the array's end.
        string data = string.Empty, model = string.Empty;
        for (int i = 0; i < triggers.Length; i += 3)
        {
            // For ("Count", "enabled='True'", code) this appends <data ID='Count' config=''
            // enabled='True'>code</data>; a Model object with the same ID is added next, and the
            // loader matches the two by that ID.
            data += "<data ID='" + triggers[i] + "' config='' " + triggers[i + 1] + ">" + triggers[i + 2] + "</data>";
            model += "<object type='Trigger' ID='" + triggers[i] + "' />";
        }
        var doc = new XmlDocument();
        doc.LoadXml("<level><Scene><SceneAsset><ComponentData>" + data + "</ComponentData></SceneAsset></Scene><Model>"
            + model + "</Model><SpecialEntityValues /></level>");
        // Loads into whatever SHModel.Instance is current, so it must run after Start or
        // MarineTurn.
        SceneLoader.InitSceneModelData(SHModel.Instance, doc);
    }

    /// <summary>
    /// CDATA keeps the &lt; and &gt; of conditions such as "Var1&lt;2;" from breaking the XML.
    /// </summary>
    static string Code(string name, string text) { return "<" + name + "><![CDATA[" + text + "]]></" + name + ">"; }

    /// <summary>
    /// Selecting marine 1001 is any cheap action that makes the OnAfterAction triggers run.
    /// </summary>
    static void AnyAction() { Do(new SelectUnitAction(SHModel.Instance.GetUnit(1001), false)); }

    [Fact]
    public void LevelTriggersRunAfterEachActionInPriorityOrderWhileEnabledAndTheirConditionHolds()
    {
        MarineTurn();
        LoadTriggers(
            "Count", "whenToExecute='OnAfterAction' enabled='True' priority='1'", Code("condition", "Var1<2;") + Code("effect", "Var1=Var1+1;"),
            "AddOne", "whenToExecute='OnAfterAction' enabled='True' priority='3'", Code("effect", "Var6=Var6+1;"),
            "TimesTen", "whenToExecute='OnAfterAction' enabled='True' priority='2'", Code("effect", "Var6=Var6*10;"),
            "Off", "whenToExecute='OnAfterAction' enabled='False'", Code("effect", "Var2=7;"),
            "Start", "whenToExecute='OnMissionStart' enabled='True'", Code("effect", "Var4=1;"));

        // Count's condition Var1<2 holds on the first two actions (0 to 1, 1 to 2) and fails on
        // the third, so Var1 ends at 2.
        AnyAction();
        Assert.Equal(1, Value("Var1"));
        AnyAction();
        AnyAction();
        Assert.Equal(2, Value("Var1"));
        // Traced: 0*10+1=1, 1*10+1=11, 11*10+1=111.
        Assert.Equal(111, Value("Var6")); // *10 (priority 2) before +1 (priority 3) each time
        Assert.Equal(0, Value("Var2"));
        // OnMissionStart triggers loaded after the start never run here.
        Assert.Equal(0, Value("Var4"));

        // A trigger is reachable as Level.<ID>, and enabling it makes the next action run it.
        Eval("Level.Off.Enabled=True");
        AnyAction();
        Assert.Equal(7, Value("Var2"));
    }

    [Fact]
    public void LuaConditionAndEffectRunOnMoonSharpAgainstTheEntities()
    {
        MarineTurn();
        LoadTriggers(
            "Lua", "whenToExecute='OnAfterAction' enabled='True'", Code("luaCondition", "GetValue('Var1') >= 2")
                + Code("luaEffect", "SetValue('Var2', Expression('Var1*10') + 1)"),
            "Chunk", "whenToExecute='OnAfterAction' enabled='True'", Code("luaCondition", "local n = GetValue('Var1') return n")
                + Code("luaEffect", "SetValue('Var3', GetValue('Var3') + 1)"),
            "Broken", "whenToExecute='OnAfterAction' enabled='True'", Code("luaCondition", "GetValue('NoSuch.Value') > 0") + Code("effect", "Var4=1;"));

        AnyAction();
        // Var1 is still 0, so the Lua condition fails.
        Assert.Equal(0, Value("Var2"));
        Assert.Equal(0, Value("Var3")); // a number 0 is false
        Eval("Var1=2");
        AnyAction();
        // Var1=2, so Var2 = 2*10+1 = 21, and Chunk's local n is 2, which counts as true.
        Assert.Equal(21, Value("Var2"));
        Assert.Equal(1, Value("Var3"));
        // A condition reading a path that does not exist leaves its effect unrun, while the other
        // triggers still ran on the same action.
        Assert.Equal(0, Value("Var4"));
    }

    [Fact]
    public void DefeatTriggerWaitsForDeploymentThenGivesTheGenestealersTheWinAndStopsAllTriggers()
    {
        SHModel model = MarineTurn();
        LoadTriggers("Count", "whenToExecute='OnAfterAction' enabled='True'", Code("effect", "Var1=Var1+1;"));

        MCM.ExecuteTrigger(TriggerType.OnTurnsEnd); // nothing deployed yet: InPlayCount reads 1
        Assert.Equal(MissionControlManager.GameWinStates.None, MCM.GameWinState);

        // An unconscious marine is the only one deployed, so at the turn's end the mission scripts
        // see no marine in play.
        SHUnit marine = Deploy(1001, 22);
        marine.Conscious = false;
        Do(new NextTurnAction());
        RunAI();

        Assert.Equal(MissionControlManager.GameWinStates.Tyranids, MCM.GameWinState);
        Assert.Equal(CombatState.Finished, Combat.State);
        Assert.Equal(UnitFaction.Faction2, Combat.PlayerManager.GetWinner().Faction);
        // Once the mission is won, running the triggers by hand changes nothing.
        float count = Value("Var1");
        MCM.ExecuteTrigger(TriggerType.OnAfterAction);
        Assert.Equal(count, Value("Var1"));
    }

    [Theory]
    [InlineData("1+2*3", 7)]
    [InlineData("2*3+1", 7)]
    [InlineData("2-3*4", -10)]
    [InlineData("10-2-3", 5)]
    [InlineData("8/2/2", 2)]
    [InlineData("(1+2)*3", 9)]
    [InlineData("((1)+(2))*(4-1)", 9)]
    [InlineData("2*(3+(4-1))", 12)]
    [InlineData("-1+2", 1)]
    [InlineData("1--2", 3)]
    [InlineData("3==1+2", 1)]
    [InlineData("1+2!=3", 0)]
    [InlineData("2 < 3", 1)]
    [InlineData("2>3", 0)]
    [InlineData("0.5*4", 2)]
    public void ExpressionFollowsPrecedenceParenthesesAndComparisons(string text, float expected)
    {
        // "10-2-3"=5 and "8/2/2"=2 show left-to-right grouping; "1--2"=3 reads a unary minus;
        // comparisons give 1 or 0, and "1+2!=3" is 0 because + binds tighter than !=.
        Assert.Equal(expected, Eval(text));
    }

    [Fact]
    public void ExpressionResolvesAndAssignsEntitiesByDottedPath()
    {
        Start();

        Assert.Equal(5, Eval("Var1=2+3"));
        Assert.Equal(5, Value("Var1"));
        Assert.Equal(1, Eval("Var1*2==10"));
        Assert.Equal(1, Eval("True"));
        Eval("False=1"); // a constant keeps its value
        Assert.Equal(0, Value("False"));
        Eval("Level.DeployZone1.Enabled=0");
        Assert.Equal(0, Value("Level.DeployZone1.Enabled"));
        Assert.Equal(MissionControlManager.GameWinStates.None, MCM.GameWinState);
        // Setting a faction's HasWon entity sets the manager's GameWinState.
        Eval("SpaceMarines.HasWon=True");
        Assert.Equal(MissionControlManager.GameWinStates.SpaceMarines, MCM.GameWinState);

        // The empty statement between ";;" and the surrounding spaces are dropped, leaving two
        // expressions, run in order so Var3 = 1+1.
        Expression[] list = Trigger.Parse(" Var2=1;;Var3 = Var2+1; ");
        Assert.Equal(2, list.Length);
        foreach (Expression e in list) e.Execute();
        Assert.Equal(2, Value("Var3"));
    }

    [Fact]
    public void MissionControlStateIsRestoredFromASavedModel()
    {
        SHModel model = Start();
        LoadTriggers("Count", "whenToExecute='OnAfterAction' enabled='True'", Code("effect", "Var1=Var1+1;"));
        Eval("Var1=4");
        Eval("Level.Count.Enabled=False");
        MCM.GameWinState = MissionControlManager.GameWinStates.Draw;

        // PrepareSerialization fills MissionControlData; the byte round trip through SHSerializer
        // stands for a save file.
        model.PrepareSerialization(false);
        var saved = (Dictionary<string, List<object>>)SHSerializer.ObjectFromByteArray(SHSerializer.ObjectToByteArray(model.MissionControlData));
        Assert.False(saved.ContainsKey("TurnCount"));

        Start();
        // The same trigger is loaded in the fresh game before Deserialize, so Level.Count exists
        // when its saved Enabled is applied.
        LoadTriggers("Count", "whenToExecute='OnAfterAction' enabled='True'", Code("effect", "Var1=Var1+1;"));
        MCM.Deserialize(saved);

        Assert.Equal(4, Value("Var1"));
        Assert.Equal(0, Value("Level.Count.Enabled"));
        Assert.Equal(MissionControlManager.GameWinStates.Draw, MCM.GameWinState);
    }

    [Fact]
    public void EditorTriggerAndLevelInfoXmlReadBackUnchanged()
    {
        var doc = new XmlDocument();
        var source = new XmlDocument();
        // The malformed Lua text is test data: it comes back character for character.
        source.LoadXml("<data whenToExecute='OnTyranidTurnStart' enabled='False' priority='4'>" + Code("condition", "(Var1+2)*3>Var2;Var3!=1;")
            + Code("effect", "Var4=0.5;") + Code("luaEffect", "SetValue('Var5', t[1]])") + "</data>");
        var trigger = new Trigger();
        trigger.FromXml(source.DocumentElement);
        var copy = new Trigger();
        // toXml writes into a new data element of doc, which is read into a second Trigger, so
        // every field passes through XML once.
        copy.FromXml(trigger.toXml(doc.AppendChild(doc.CreateElement("data"))));

        Assert.Equal("(Var1+2)*3>Var2;Var3!=1;", Trigger.ExpressionArrayToString(copy.Condition));
        Assert.Equal("Var4=0.5;", Trigger.ExpressionArrayToString(copy.Effect));
        Assert.Equal("SetValue('Var5', t[1]])", copy.LuaEffect);
        Assert.Equal(TriggerType.OnTyranidTurnStart, copy.WhenToExecute);
        Assert.Equal(4, copy.Priority);
        Assert.False(copy.Enabled);

        var info = new SceneInfo();
        info.FromXml(XmlText("<Info objectivesList='OBJ'><Debriefing won='W' wonAudio='w.ogg' lost='L' lostAudio='l.ogg' /></Info>"));
        var back = new SceneInfo();
        back.FromXml(info.ToXml(new XmlDocument()));
        // Joining the five strings checks the objectives key and each debriefing attribute in one
        // assertion.
        Assert.Equal("OBJ|W|w.ogg|L|l.ogg", string.Join("|", back.ObjectivesListKey, back.Debriefing.WonTextKey,
            back.Debriefing.WonAudioPath, back.Debriefing.LostTextKey, back.Debriefing.LostAudioPath));
    }

    [Fact]
    public void EditorSavesAPlacedTriggerToALevelFileAndLoadsItBack()
    {
        Combat.Model = null; // the editor runs without a game
        string dataPath = Application.dataPath;
        // The level file is written under a temporary dataPath; the finally block puts the old
        // path back.
        Application.dataPath = Directory.CreateTempSubdirectory("editor").FullName;
        // the program's editor scene, from its scene list
        GameScenes.Register();
        Application.LoadLevel(GameScenes.EditorScene);
        EngineLoop.Run(0.5f);
        var scene = SceneManager.Instance;
        try
        {
            var asset = EvteLio.TXEditor.Asset.GetAssetFromId(new System.Guid("0f8fad5b-d9cb-469f-a165-70867728950e"));
            var placed = new EvteLio.TXEditor.SceneAsset(asset) { Offset = new Vector3(4, 0, -2) };
            placed.PutToScene();
            EngineLoop.Step(0.1f);
            // The placed asset's container holds a TriggerMarker, whose component state carries
            // the trigger fields.
            var marker = placed.GetContainer().GetComponentInChildren<TriggerMarker>();
            var state = marker.GetComponentState();
            state["Condition"] = "Var1<2;";
            state["Effect"] = "Var1=Var1+1;";
            // OnTrigger is set as the enum's int but reads back as its name, "OnMove".
            state["OnTrigger"] = (int)TriggerType.OnMove;
            marker.SetComponentState(state, false);

            scene.SaveSceneAs("level.xml");
            // Loading rebuilds the scene, so the marker found afterwards is a new object carrying
            // the saved ID, offset and state.
            scene.LoadSceneAs("level.xml");
            EngineLoop.Step(0.1f);

            var loaded = scene.SceneContainer.GetComponentInChildren<TriggerMarker>();
            Assert.NotSame(marker, loaded);
            Assert.Equal(marker.ID, loaded.ID);
            Assert.Equal(new Vector3(4, 0, -2), loaded.GetComponentInParent<SceneAssetContainer>().transform.localPosition);
            var back = loaded.GetComponentState();
            Assert.Equal("Var1<2;|Var1=Var1+1;|OnMove", back["Condition"] + "|" + back["Effect"] + "|" + back["OnTrigger"]);
            var file = new XmlDocument();
            file.Load(Application.dataPath + "/level.xml");
            // The saved file is format version 2.5 and lists the trigger as a Model object under
            // the marker's ID.
            Assert.NotNull(file.SelectSingleNode("level[@version='2.5']/Model/object[@type='Trigger'][@ID='" + marker.ID + "']"));
        }
        finally
        {
            // The empty scene is loaded and stepped before dataPath is restored, so no later test
            // starts inside the editor.
            Application.LoadLevel(Scenes.Empty);
            EngineLoop.Step(0.1f);
            Application.dataPath = dataPath;
        }
    }

    /// <summary>
    /// Parses a literal and returns its root element, ready for FromXml.
    /// </summary>
    static XmlNode XmlText(string xml) { var d = new XmlDocument(); d.LoadXml(xml); return d.DocumentElement; }
}
