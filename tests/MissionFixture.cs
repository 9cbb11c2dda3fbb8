using System;
using System.Collections.Generic;
using System.IO;
using EvteLio.SpaceHulk.GUI;
using Game.AI;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>SinOfDamnation_SE/Mission 1 (6x10: corridor rows 2-3, side room rows 0-1 behind the door on tile 26,
/// marine deploy tiles 20-22/30-31), started as QuickLoadLevel starts it, in the program's loading and game scenes;
/// actions go through GameController as ActionManager sends them, the genestealer AI is run as GameAIManager runs it.</summary>
static class Mission
{
    public static SHModel Start()
    {
        if (GameController.Instance == null)
        {
            Application.persistentDataPath = Directory.CreateTempSubdirectory("mission").FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Application.persistentDataPath); // the profile save
        }
        GameScenes.Register();
        UnityEngine.Random.InitState(1);
        Localizer.SetLanguage(SystemSettings.Instance.PreferredLanguage);
        GameController.InitGlobal();
        TutorialManager.Instance.Enabled = false;
        WorldModel.Instance.GenerateUnits();
        GameController.StartSingleGame("SinOfDamnation_SE/Mission 1");
        // the loading screen loads the game scene, whose GameManager builds the board and readies the Play button
        for (int i = 0; i < 30 && (GameManager.Instance == null || GameManager.Instance.Grid.Model != SHModel.Instance.Grid); i++)
            EngineLoop.Step(1f / 30f);
        UnityEngine.Random.InitState(1);
        return SHModel.Instance;
    }

    /// <summary>Deploy confirmed, the AI's blips placed: the marines' first game turn.</summary>
    public static SHModel MarineTurn()
    {
        SHModel model = Start();
        Do(new PlaceUnitAction(true));
        RunAI();
        // the game scene plays the turns' events and the turn notice fades
        EngineLoop.Run(10f);
        return model;
    }

    /// <summary>The marine deployed on the tile in the game phase.</summary>
    public static SHUnit Deploy(int unitId, int tileId)
    {
        SHUnit unit = (SHUnit)SHModel.Instance.GetUnit(unitId);
        Do(new SelectUnitAction(unit, false));
        Do(new PlaceUnitAction(unit, Tile(tileId), false));
        return unit;
    }

    public static SHTileModel Tile(int id) { return SHModel.Instance.GetTile(id); }

    public static List<IResultEvent> Do(IAction action)
    {
        GameController.Instance.StartActionImmediately(action);
        return Combat.ActionResolver.ResultEvents;
    }

    /// <summary>GameAIManager's loop without its views: decide, perform the decided actions, else end the turn.</summary>
    public static List<IResultEvent> RunAI()
    {
        var played = new List<IResultEvent>();
        GameAIManager.Instance.AITurnPrepare();
        for (int i = 0; i < 200 && Combat.State == CombatState.Game && Combat.TurnController.GetCurrentPlayer().Faction == UnitFaction.Faction2; i++)
        {
            AIDecisionHandler ai = GameAIManager.Instance.AIHandler;
            ai.MakeDecision();
            Decision decision = ai.Decision;
            ai.ClearDecision();
            if (decision != null && decision.Type == DecisionType.Action && decision.Actions.Count > 0)
                foreach (IAction action in decision.Actions)
                    played.AddRange(Do(action));
            else
                played.AddRange(Do(new NextTurnAction()));
        }
        return played;
    }
}
