/*
 * Drives the computer player's turn in combat. Each time the game waits for input from an AI
 * player, it either starts the next queued action or asks AIDecisionHandler for a new decision and
 * queues that decision's actions. The queue and an action counter live in AIGlobalData, shared
 * across calls. Init and AITurnPrepare must run before input states for the counter and flags to
 * be valid, and Cleanup disables the AI.
 */
using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Game.AI;
using GarroTix.NetworkedCombatSystem.GameActions;
using UnityEngine;

public class GameAIManager
{
	/// <summary>
	/// Created on first read of Instance; Cleanup does not reset it.
	/// </summary>
	private static GameAIManager instance;
	
	/// <summary>
	/// Null until CreateAIHandler runs; Cleanup drops it so a fresh handler with a new SHPlan is
	/// built later.
	/// </summary>
	private AIDecisionHandler aiHandler = null;
	
	public static readonly bool debugAI = false;

	public GameAIManager ()
	{
	}
	
	public static GameAIManager Instance {
		get {
			if (instance == null) {
				instance = new GameAIManager();
			}
			return instance;
		}
	}
	
	public AIDecisionHandler AIHandler {
		get { return aiHandler; }
	}
	
	/// <summary>
	/// Returns early when AIData already exists, so repeated calls keep the current enabled flag
	/// and counter.
	/// </summary>
	public void	Init() {
		if (SHModel.Instance.AIData != null) {
			return;
		}

		SHModel.Instance.AIData = new AIGlobalData();
		AIGlobalData.Instance.AIEnabled = true;
		AIGlobalData.Instance.ActionCounter = 0;
	}
	
	/// <summary>
	/// Builds the handler once and leaves it with no decision and a reset turn.
	/// </summary>
	void CreateAIHandler() {
		if (aiHandler != null) {
			return;
		}		
		
        // AI handling
        aiHandler = new AIDecisionHandler(new SHPlan());
        aiHandler.ClearDecision();
        aiHandler.ResetTurn();
	}
	
	public void AITurnPrepare() {
        if (AIGlobalData.Instance == null) {
            return;
        }
		
        if (!AIGlobalData.Instance.AIEnabled) {
            return;
        }

		CreateAIHandler();

        // Reset counter
        AIGlobalData.Instance.ActionCounter = 0;
		
        aiHandler.ResetTurn();
	}

    public void OnAIInputState() {
		CreateAIHandler();
		
        Player player = GarroTix.NetworkedCombatSystem.Combat.TurnController.GetCurrentPlayer();

        // Acts only while AI is enabled, combat is in the Game state and the current player
        // belongs to the AI.
        if (!AIGlobalData.Instance.AIEnabled || GarroTix.NetworkedCombatSystem.Combat.State != CombatState.Game) {
            return;
        }

        if (!aiHandler.IsAIPlayer(player)) {
            return;
        }

        AIInputStarted();
    }
	
	public void	Cleanup() {
		aiHandler = null;
		
		if (SHModel.Instance == null) {
			return;
		}

		if (AIGlobalData.Instance != null) {
			AIGlobalData.Instance.AIEnabled = false;
			AIGlobalData.Instance.ActionCounter = 0;
		}
	}
	
	void AIInputStarted() {
		ViewManager.Instance.ClearSelection();

        bool hasProcessedActions = AIGlobalData.Instance.ProcessedActions.Count > 0;
		GameUnit actionProcessingUnit = null;
		
		if (hasProcessedActions) {
			actionProcessingUnit = AIGlobalData.Instance.ProcessedActions[0].Unit;
		}
		
        // If the head action's unit is dead, MakeDecision runs instead and clears the rest of the
        // queue. For example, with queue [move A, shoot A] and A killed, both are dropped and a
        // new plan is made.
        if (hasProcessedActions && (actionProcessingUnit == null || !actionProcessingUnit.IsDead())) {
            // Unit that is processing might be already dead
        	ProcessNextAction();
        } else {
            MakeDecision();
        }
	}

    void MakeDecision() {
        if (aiHandler.DecisionMakerCalled) {
            return;
        }
		
		if (AIDecisionHandler.Instance.NeedThinkingIndicator) {
			ThinkingIndicator.StartIndicating();
			AIDecisionHandler.Instance.NeedThinkingIndicator = false;
		}
		
        PrepareDecisionData();

        AIGlobalData.Instance.ProcessedActions.Clear();
		
        aiHandler.MakeDecision();
		
		PerformDecision();

    }
	
	void PrepareDecisionData() {
        SHPlan plan = aiHandler.Plan;
		
		plan.ClearSkipUnits();
		
		foreach (UnitManager unitMan in GameManager.Instance.UnitManagers) {
			// Faction2 units with a pending AsyncEvent are given to the plan as skip units.
			if (unitMan.AsyncEvent != null && unitMan.Unit.Faction == UnitFaction.Faction2) { 
                plan.AddSkipUnit(unitMan.Unit);
			}
		}
    }
	
	void PerformDecision() {
		Decision decision = aiHandler.Decision;
		
		if (decision == null) {
			Debug.LogError("Fatal error: AI decision is null!");
			EmergencyNextTurn();
			return;
		}
		
		// Once more than 1000 non-empty actions have started this turn, the turn ends instead of
		// acting again, breaking an endless decide-and-act loop.
		if (AIGlobalData.Instance.ActionCounter > 1000) {
			Debug.LogError("Reached more than 1000 decisions during AI turn. Something is wrong !?!?");
			EmergencyNextTurn();
			return;
		}
		
		aiHandler.ClearDecision();
		
		if (decision.Type == DecisionType.Action && decision.Actions.Count > 0) {
			// Perform actions in decision
			AIGlobalData.Instance.ProcessedActions = new List<IAction>(decision.Actions);
	        ProcessNextAction();
		} else {
			// By default end turn
			GameController.Instance.StartActionImmediately(new NextTurnAction());
		}
	}
		
	void EmergencyNextTurn() {
        aiHandler.ClearDecision();
        GameController.Instance.StartActionImmediately(new NextTurnAction());
	}

    void ProcessNextAction() {
        IAction nextAction = AIGlobalData.Instance.ProcessedActions[0];
        AIGlobalData.Instance.ProcessedActions.RemoveAt(0);

		GameController.Instance.StartActionImmediately(nextAction);
		
        // EmptyAction does not count toward the per-turn limit.
        if (!(nextAction is EmptyAction)) {
            AIGlobalData.Instance.ActionCounter++;
        }
    }	

}
