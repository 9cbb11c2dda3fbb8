using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Runs the game scene. On start it builds the board of the model the menus (or a loaded save)
/// made current: the grid, the level's scene, the unit views and the lurk zones; then it hands
/// control on. After each action's events (EventManager) it refreshes the views and gives control
/// to the player whose turn it is: the user's input opens, or the AI acts. In an online game the
/// multiplayer game manager is told instead and decides. It also keeps the tile state objects
/// (burning and acid tiles) and leaves or restarts the game.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance { get; private set; }

	[SerializeField]
	private global::Grid grid;
	[SerializeField]
	private FireWallView fireWallView;

	private Transform unitsRoot;
	private Transform tileStatesRoot;
	private readonly Dictionary<int, GameObject> tileStateObjects = new Dictionary<int, GameObject>();
	private bool firstUpdate = true;
	private bool skipUpdateView;
	private bool missionEnded;
	private Player lastPlayer;

	public global::Grid Grid
	{
		get { return grid; }
	}

	public FireWallView FireWallView
	{
		get { return fireWallView; }
	}

	/// <summary>
	/// The views of the units, the living and the dead.
	/// </summary>
	public List<UnitManager> UnitManagers
	{
		get { return UnitManager.All; }
	}

	/// <summary>
	/// The views of the dead units.
	/// </summary>
	public List<UnitManager> DeadUnitManagers
	{
		get
		{
			List<UnitManager> dead = new List<UnitManager>();
			foreach (UnitManager um in UnitManager.All)
			{
				if (um.Unit != null && um.Unit.IsDead())
					dead.Add(um);
			}
			return dead;
		}
	}

	private void Awake()
	{
		Instance = this;
		if (grid == null)
			grid = gameObject.AddComponent<global::Grid>();
		if (fireWallView == null)
		{
			GameObject wall = new GameObject("FireWall");
			wall.transform.parent = transform;
			fireWallView = wall.AddComponent<FireWallView>();
		}
		unitsRoot = new GameObject("Units").transform;
		unitsRoot.parent = transform;
		tileStatesRoot = new GameObject("TileStates").transform;
		tileStatesRoot.parent = transform;
	}

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	private void Start()
	{
		SHModel model = SHModel.Instance;
		if (model == null)
		{
			Debug.LogError("The game scene is loaded without a combat model.");
			return;
		}

		UnitManager.ClearInstances();
		StateManager.Reset();
		StateManager.Apply(GameTransitions.Init);

		if (model.CurrentGameType == GameType.Single || model.CurrentGameType == GameType.P2P)
			WorldModel.Instance.SHModel = model;

		grid.Init(model.Grid);
		XmlDocument level = model.CurrentGameMode == GameMode.Endless ? null : Storage.LoadXmlResource(LevelStorage.LevelsPath + model.LevelName);
		XmlNode sceneNode = level != null ? level.SelectSingleNode("level/Scene") : null;
		if (model.CurrentGameMode == GameMode.Endless)
			EndlessModeManager.Instance.InstantiateLevel();
		else if (sceneNode != null)
			new SceneLoader(sceneNode).InstantiateLevel();
		else
			Debug.LogError("No scene in the level " + model.LevelName);

		TotalUpdate();

		if (LevelLoadingController.IsShown())
			LevelLoadingController.Instance.SetReadyToPlay();

		if (IsNetworkGame())
			MPGameManager.Instance.ViewUpdated(true);
		else
			ContinueGame();
		firstUpdate = false;
	}

	/// <summary>
	/// The mission's play time (SHModel.GameDuration, which a saved game keeps and the debriefing shows) runs
	/// from Play, behind the loading screen no more, until the game is over.
	/// </summary>
	private void Update()
	{
		if (SHModel.Instance != null && !LevelLoadingController.IsShown() && Combat.State != CombatState.Finished && Combat.State != CombatState.Draw)
			SHModel.Instance.GameDuration += Time.deltaTime;
	}

	private static bool IsNetworkGame()
	{
		return SHModel.Instance.CurrentGameType == GameType.NetworkVS || SHModel.Instance.CurrentGameType == GameType.NetworkCOOP;
	}

	#region views

	public UnitManager GetUnitManager(SHUnit unit)
	{
		return UnitManager.GetInstance(unit);
	}

	/// <summary>
	/// Builds the views of units the model gained (spawned genestealers, revealed blips).
	/// </summary>
	public void CreateMissingUnitViews()
	{
		foreach (SHUnit unit in AllUnits())
		{
			if (UnitManager.GetInstance(unit) == null)
				UnitManager.Create(unit, unitsRoot);
		}
	}

	private List<SHUnit> AllUnits()
	{
		List<SHUnit> units = new List<SHUnit>();
		foreach (GameUnit unit in SHModel.Instance.Units)
		{
			if (unit is SHUnit && !UnitManager.IsDestroyed(unit))
				units.Add((SHUnit)unit);
		}
		foreach (SHUnit unit in SHModel.Instance.ObjectUnits)
		{
			if (!units.Contains(unit) && !UnitManager.IsDestroyed(unit))
				units.Add(unit);
		}
		return units;
	}

	/// <summary>
	/// Brings every view in line with the model: unit views are built or dropped and put in
	/// place, the tile states, the lurk zones and the HUD are refreshed, and nothing stays
	/// selected.
	/// </summary>
	public void TotalUpdate()
	{
		List<SHUnit> units = AllUnits();
		foreach (UnitManager um in UnitManager.All)
		{
			if (!units.Contains(um.Unit))
				Destroy(um.gameObject);
		}
		foreach (SHUnit unit in units)
		{
			UnitManager um = UnitManager.GetInstance(unit);
			if (um == null)
				UnitManager.Create(unit, unitsRoot);
			else
				um.UpdateUnit(true);
		}
		UpdateTileStateObjects();
		if (ViewManager.Instance != null)
		{
			ViewManager.Instance.ClearSelection();
			ViewManager.Instance.UpdateLurkZones();
		}
		if (ActionManager.Instance != null)
			ActionManager.Instance.ClearState();
		if (IngameGUIManager.Instance != null)
			IngameGUIManager.Instance.UpdateGUI();
	}

	/// <summary>
	/// The views after an action: units without an event of their own still playing are put in
	/// place, and the lurk zones and tile states are refreshed.
	/// </summary>
	private void UpdateView()
	{
		CreateMissingUnitViews();
		foreach (UnitManager um in UnitManager.All)
		{
			if (um.AsyncEvent == null)
				um.UpdateUnit(false);
		}
		UpdateTileStateObjects();
		if (ViewManager.Instance != null)
			ViewManager.Instance.UpdateLurkZones();
	}

	/// <summary>
	/// The views are not refreshed after the events being played now.
	/// </summary>
	public void SkipUpdateView()
	{
		skipUpdateView = true;
	}

	/// <summary>
	/// Shows on each tile whether it burns or holds acid.
	/// </summary>
	public void UpdateTileStateObjects()
	{
		if (SHModel.Instance == null || SHModel.Instance.Grid == null)
			return;
		foreach (SHTileModel tile in SHModel.Instance.Grid.Tiles)
			UpdateTileState(tile);
	}

	public void UpdateTileState(SHTileModel tile)
	{
		GameObject stateObject;
		tileStateObjects.TryGetValue(tile.Id, out stateObject);
		string state = tile.Flamed ? tile.FlameType.ToString() : null;
		if (state == null)
		{
			if (stateObject != null)
				Destroy(stateObject);
			tileStateObjects.Remove(tile.Id);
			return;
		}
		if (stateObject != null && stateObject.name == state)
			return;
		if (stateObject != null)
			Destroy(stateObject);
		stateObject = new GameObject(state);
		stateObject.transform.parent = tileStatesRoot;
		GridTile gridTile = grid.GetTile(tile.Id);
		if (gridTile != null)
			stateObject.transform.position = gridTile.GetObjectPosition();
		tileStateObjects[tile.Id] = stateObject;
	}

	/// <summary>
	/// The tile states are rebuilt for the new quality setting.
	/// </summary>
	public void UpdateTilesQualitySetting()
	{
		foreach (GameObject stateObject in tileStateObjects.Values)
		{
			if (stateObject != null)
				Destroy(stateObject);
		}
		tileStateObjects.Clear();
		UpdateTileStateObjects();
	}

	/// <summary>
	/// Waits until no unit plays an event of its own any more.
	/// </summary>
	public IEnumerator WaitAsyncEventsCoroutine()
	{
		while (true)
		{
			bool busy = false;
			foreach (UnitManager um in UnitManager.All)
			{
				if (um.AsyncEvent != null)
				{
					busy = true;
					break;
				}
			}
			if (!busy)
				yield break;
			yield return null;
		}
	}

	#endregion

	#region game flow

	/// <summary>
	/// The events of an action have been played (EventManager).
	/// </summary>
	public void EventsProcessed()
	{
		if (skipUpdateView)
			skipUpdateView = false;
		else
			UpdateView();

		if (IsNetworkGame())
			MPGameManager.Instance.ViewUpdated(firstUpdate);
		else
			ContinueGame();
	}

	/// <summary>
	/// Gives control to whoever acts now: nobody once the game is over (the mission end is shown),
	/// the AI on its turn, else the user.
	/// </summary>
	public void ContinueGame()
	{
		if (Combat.State == CombatState.Finished || Combat.State == CombatState.Draw)
		{
			StateManager.Apply(GameTransitions.InterruptGame);
			if (missionEnded)
				return;
			missionEnded = true;
			Player winner = Combat.PlayerManager.GetWinner();
			bool victory = winner != null && winner.BelongsToMe();
			// the units' end data (XP, kills) the mission end screen shows; the objectives read again first: the action
			// that won may have completed one (its XP). A campaign mission's end also brings the squad's XP, gains and
			// replacements to the world model, and a won mission is completed in its campaign (its unlocks)
			if (ObjectivesList.Instance != null)
				ObjectivesList.Instance.Reinit();
			SHModel.Instance.ApplyMissionEndStats(victory);
			if (Combat.CombatType == CombatTypes.Single)
			{
				if (victory && SHModel.Instance.CurrentGameMode == GameMode.Normal && WorldModel.Instance.CurrentCampaignHasBeenSelected())
					WorldModel.Instance.CurrentCampaign.CompleteInGameMission();
				// a won tutorial mission leads to the hub's next tutorial phase (GameScreen: phase 2 after Intro 1 ... 5 after Intro 4)
				if (victory && WorldModel.Instance.TutorialOn)
				{
					WorldModel.Instance.TutorialPhase++;
					WorldModel.Instance.TutorialMenuIndex = 0;
				}
			}
			if (IngameGUIManager.Instance != null)
				IngameGUIManager.Instance.ShowMissionEnd(victory);
			return;
		}

		Player player = Combat.TurnController.GetCurrentPlayer();
		bool newTurn = player != lastPlayer;
		lastPlayer = player;

		if (player.Controller == UnitControllerType.AI)
		{
			if (IngameGUIManager.Instance != null)
				IngameGUIManager.Instance.UpdateGUI();
			if (StateManager.State != GameStates.AIInput)
				StateManager.Apply(GameTransitions.AIControls);
			if (newTurn)
				GameAIManager.Instance.AITurnPrepare();
			GameAIManager.Instance.OnAIInputState();
		}
		else
		{
			StateManager.Apply(GameTransitions.UserControls);
			// the panels are redrawn once the input is the user's (the genestealers' panel greys its actions out while it is not)
			if (IngameGUIManager.Instance != null)
				IngameGUIManager.Instance.UpdateGUI();
			if (ActionManager.Instance != null)
			{
				if (newTurn)
					ActionManager.Instance.TurnStarted();
				else
					ActionManager.Instance.SelectPlayerUnit();
			}
		}
	}

	/// <summary>
	/// Saves the running game in the autosave slot (a hotseat game in its own slot).
	/// </summary>
	public void AutoSave()
	{
		if (IsNetworkGame())
			return;
		SaveGameController.Instance.AutoSave();
	}

	/// <summary>
	/// Shows whose turn starts; onContinue runs when the notice is dismissed (at once in a game
	/// against the AI, after a click in a hotseat game, where the players change places).
	/// </summary>
	public static void ShowTurnNotification(GameNotification.OnContinueDelegate onContinue = null)
	{
		if (IngameGUIManager.Instance == null || SHModel.Instance == null)
		{
			if (onContinue != null)
				onContinue();
			return;
		}
		Player player = Combat.TurnController.GetCurrentPlayer();
		string heading = Localizer.GetText(player.Faction == UnitFaction.Faction1 ? "GAME_TEXT_SHMODEL_TERMINATORTURN" : "GAME_TEXT_SHMODEL_GENESTEALERTURN");
		bool autofade = SHModel.Instance.CurrentGameType != GameType.P2P;
		IngameGUIManager.Instance.ShowNotification(heading, string.Empty, autofade, onContinue);
	}

	/// <summary>
	/// Starts the game of the combat model just made current: the loading screen loads the game
	/// scene.
	/// </summary>
	public static void PlayGame()
	{
		Scenes.LoadLevelWithEmpty(Scenes.Loading);
	}

	/// <summary>
	/// Leaves the game for the main menu. A finished mission is dropped from the world model; a
	/// game left in the middle stays in it (and in its saves).
	/// </summary>
	public static void Exit(bool missionFinished)
	{
		CleanupGame();
		if (missionFinished && WorldModel.IsInitialized)
			WorldModel.Instance.SHModel = null;

		// a network game's end is sent to the server first (the game is over there; the reply exits the game)
		if (SHModel.Instance != null && IsNetworkGame() && missionFinished)
			MPGameManager.Instance.SendFinishGame();
		else if (SHModel.Instance != null && IsNetworkGame())
			MultiplayerManager.Instance.ExitGame();
		else
			GameController.Instance.ExitGame();
	}

	/// <summary>
	/// Plays the mission again from its start.
	/// </summary>
	public static void Restart()
	{
		SHModel model = SHModel.Instance;
		CleanupGame();
		GameController.Instance.CleanupGameData();
		if (WorldModel.IsInitialized)
			WorldModel.Instance.SHModel = null;
		if (model.CurrentGameMode == GameMode.Endless)
			GameController.StartEndlessModeGame(model.EndlessModel);
		else
			GameController.StartSingleGame(model.LevelName);
	}

	private static void CleanupGame()
	{
		if (EventManager.Instance != null)
			EventManager.Instance.Cleanup();
		if (ActionManager.Instance != null)
			ActionManager.Instance.Cleanup();
		if (ViewManager.Instance != null)
			ViewManager.Instance.ClearSelection();
		GameAIManager.Instance.Cleanup();
		StateManager.Reset();
	}

	#endregion
}
