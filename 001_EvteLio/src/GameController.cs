using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk.Serialization;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.SaveGameSystem;
using UnityEngine;

/// <summary>
/// Starts games and performs the actions of the running one. Starting a mission builds its combat
/// model and then shows the loading screen, which loads the game scene. After each action the
/// views are told on CombatViewQueues.Default (CombatMessages.ModelUpdated, with the result events
/// as message object). In an online game the model state from before the action is kept in
/// SendState until the state the server sends back is applied.
/// </summary>
public class GameController
{
	/// <summary>
	/// The save slot that holds the player's profile (banners, network account, unlocked
	/// campaigns, tutorial, DLC).
	/// </summary>
	private const int ProfileSlot = 1;

	/// <summary>
	/// Null until InitGlobal has run.
	/// </summary>
	public static GameController Instance { get; private set; }

	/// <summary>
	/// The model state, without action and events, from before the last action performed in an
	/// online game; null when no action waits to be sent.
	/// </summary>
	public byte[] SendState { get; private set; }

	/// <summary>
	/// Who performed the action SendState belongs to: a player or the AI.
	/// </summary>
	public UnitControllerType SendStateController { get; private set; }

	/// <summary>
	/// Sets up what every scene needs: the controller itself, the weapon kits, the achievement
	/// trackers and the player's profile, created on the first start. Only the first call does
	/// anything.
	/// </summary>
	public static void InitGlobal()
	{
		if (Instance != null)
		{
			return;
		}
		Instance = new GameController();
		WeaponKitsLoader.Instance.LoadXML();
		AchievementManager.Instance.Init();

		SaveGameSystem.Instance.Init(new SHSaveGameController(), "SH");
		if (SaveGameSystem.Instance.GetSlot(ProfileSlot).IsEmpty)
		{
			SaveGameSystem.Instance.CreateNew(ProfileSlot);
		}
		SaveGameSystem.Instance.Load(ProfileSlot);
	}

	/// <summary>
	/// Frees assets no scene uses any more and collects garbage.
	/// </summary>
	public static void CleanMemory()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// Starts the mission in a game on this computer: a hotseat game when the menus chose one
	/// (its own save slot, Normal difficulty), else a single player game at the world model's
	/// difficulty.
	/// </summary>
	public static void StartSingleGame(string missionKey)
	{
		Combat.Model = new SHModel();
		if (GameStartData.StartGameType == GameType.P2P)
		{
			SHModel.Instance.Init(missionKey, GameType.P2P, GameMode.Normal, GameDifficulty.Normal, SelectHotseatSlotScreen.SlotNum, false);
		}
		else
		{
			SHModel.Instance.Init(missionKey, GameType.Single, GameMode.Normal, WorldModel.Instance.GameDifficulty, -1, false);
		}
		Scenes.LoadLevelWithEmpty(Scenes.Loading);
	}

	/// <summary>
	/// Starts a single player endless mode game on the generated level.
	/// </summary>
	public static void StartEndlessModeGame(EndlessModeModel endlessModel)
	{
		Combat.Model = new SHModel();
		SHModel.Instance.Init(GameStartData.LevelName, GameType.Single, GameMode.Endless, WorldModel.Instance.GameDifficulty, -1, false, endlessModel);
		Scenes.LoadLevelWithEmpty(Scenes.Loading);
	}

	/// <summary>
	/// Performs the action on the model now and tells the views. An action the model refuses
	/// changes nothing and is not announced.
	/// </summary>
	public void StartActionImmediately(IAction action)
	{
		bool online = IsOnline();
		byte[] stateBefore = null;
		if (online)
		{
			stateBefore = SHSerializer.SaveModel(SHModel.Instance, true);
		}

		// A performed action gets a new result list; a refused one leaves the old list.
		List<IResultEvent> eventsBefore = Combat.ActionResolver.ResultEvents;
		Combat.ActionResolver.PerformAction(action);
		List<IResultEvent> events = Combat.ActionResolver.ResultEvents;
		if (events == eventsBefore)
		{
			return;
		}
		// the AI's action closes input until its events are played, as the user's does (ActionManager)
		StateManager.Apply(GameTransitions.AIAction);

		if (online)
		{
			SendState = stateBefore;
			SendStateController = action.Sender.Controller;
		}
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatMessages.ModelUpdated, events);
	}

	/// <summary>
	/// Makes a model state received in an online game the current one; the action waiting to be
	/// sent is dropped. An innocent state (no action) refreshes the whole view; otherwise the
	/// result events of its action are played. Either way the views report back (GameManager.EventsProcessed) once the
	/// events, none for an innocent state, are played: the online game goes on from there (replay, confirmation).
	/// </summary>
	public void ApplyState(byte[] state, bool innocent)
	{
		SendState = null;

		SHModel model = SHSerializer.LoadModel<SHModel>(state);
		model.SoftLoadAfterDeserialization(SHModel.Instance);
		Combat.Model = model;
		// the unit views and the squad panel's buttons show the new model's units from now on
		foreach (UnitManager um in UnitManager.All)
			um.Rebind(model);
		if (SquadPanel.Instance != null)
			foreach (TerminatorUnitMenuButton button in SquadPanel.Instance.UnitButtonsContainer.AllActiveUnitButtons)
				if (button.ShUnit != null && model.GetUnit(button.ShUnit.Id) != null)
					button.SetTerminator(model.GetUnit(button.ShUnit.Id));
		Manager.MissionControlManager.Deserialize(model.MissionControlData);

		if (innocent)
		{
			GameManager.Instance.TotalUpdate();
		}
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatMessages.ModelUpdated, innocent ? new List<IResultEvent>() : Combat.ActionResolver.ResultEvents);
	}

	/// <summary>
	/// Drops what belongs to the running game: the state waiting to be sent and the mission
	/// scripts' entities.
	/// </summary>
	public void CleanupGameData()
	{
		SendState = null;
		Manager.MissionControlManager.CleanUp();
	}

	/// <summary>
	/// Leaves the running game for the main menu.
	/// </summary>
	public void ExitGame()
	{
		CleanupGameData();
		Scenes.LoadLevelWithEmpty(Scenes.MainMenu);
	}

	private static bool IsOnline()
	{
		return SHModel.Instance.CurrentGameType == GameType.NetworkVS || SHModel.Instance.CurrentGameType == GameType.NetworkCOOP;
	}
}
