/*
 * Backs the endless mode start screen. EnableUI resets the choices, proposes a random seed and
 * indexes the single-player saves by slot id. Picking a slot loads its world model and the names
 * of its two squads. StartGame then launches with the parsed seed, the chosen squad and that world
 * model.
 */
using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using UnityEngine ;

public class EndlessModeUIManager : MonoBehaviour
{
	private State state ;
	private Dictionary<int, SaveSlot> saveGameList ;
	private Dictionary<int, string> squadsList ;
	private WorldModel worldModel ;
	
	private string seedText = string.Empty ;
	private int currentSaveSlot = -1 ;
	private int selectedSquad = -1 ;
	
	private string scoreText = "100" ;

	public enum State
	{
		None,
		Seed
	}
	
	public static EndlessModeUIManager Instance { get; private set; }
	
	public Dictionary<int, SaveSlot> SaveGameList
	{
		get
		{
			return saveGameList ;
		}
	}
	
	public Dictionary<int, string> SquadsList
	{
		get
		{
			return squadsList ;
		}
	}
	
	public string SeedText
	{
		get
		{
			return seedText ;
		}
		set
		{
			seedText = value ;	
		}
	}
	
	public int SelectedSquad
	{
		get
		{
			return selectedSquad ;
		}
		set
		{
			selectedSquad = value ;
		}
	}
	
	private void Awake()
	{		
		Instance = this ;
	}
	
	public void EnableUI()
	{
		state = State.Seed ;
		currentSaveSlot = -1 ;
		selectedSquad = -1 ;
		squadsList = new Dictionary<int, string>() ;
		int randomSeed = UnityEngine.Random.Range(0, int.MaxValue) ;
		seedText = randomSeed.ToString() ;
		
		var saveGames = SaveGameController.Instance.GetSlotsAll(GameType.Single) ;
		saveGameList = new Dictionary<int, SaveSlot>() ;
		foreach(SaveSlot save in saveGames)
		{
			// Saves sharing a slot id overwrite each other, so the last one wins.
			saveGameList[save.SlotId] = save ;
		}
	}
	
	public void DisableUI()
	{
		state = State.None ;
	}
	
	public void SelectSaveSlot(SaveSlot save)
	{		
		int previousSaveSlot = currentSaveSlot ;
		currentSaveSlot = save.SlotId ;
		
		// Squads are reread only when a different slot is picked, so reselecting keeps the current
		// squad choice.
		if (previousSaveSlot != currentSaveSlot)
		{
			ReadSquads(save) ;
		}
	}
	
	public void StartGame()
	{
		int seed ;
		// A seed that fails to parse becomes -1; worldModel stays null if no slot was loaded.
		if (!int.TryParse(seedText, out seed))
			seed = -1 ;
	
		EndlessModeContinue.Start(seed, selectedSquad, worldModel) ;
	}
	
	private void ReadSquads(SaveSlot save)
	{
		// The list and the selection are cleared before loading, so a failed load leaves no squads
		// and no selection.
		squadsList = new Dictionary<int, string>() ;
		selectedSquad = -1 ;
		
		worldModel = SaveGameController.Instance.LoadWorldModel(save.SlotId) ;
		if (worldModel == null)
		{
			Debug.LogError("Cannot read world model for slot " + save.SlotName) ;
			return ;
		}
		
		squadsList[0] = worldModel.SquadLayout.GetSquadName(0) ;
		squadsList[1] = worldModel.SquadLayout.GetSquadName(1) ;
	}
	
	private void LeaderboardTestUI()
	{
		GUILayout.Label("Leaderboard: " + EndlessModeLeaderboard.Instance.State.ToString()) ;
		
		GUILayout.Label("Score:") ;
		scoreText = GUILayout.TextField(scoreText) ;
		
		if (GUILayout.Button("Submit score"))
		{
			int score ;
			// A score that is not an int submits nothing; a bad seed is sent as 0, unlike
			// StartGame, which uses -1.
			if (!int.TryParse(scoreText, out score))
			{
				return ;
			}
			
			int seed ;
			if (!int.TryParse(seedText, out seed))
			{
				seed = 0;
			}
			
			EndlessModeLeaderboard.Instance.SubmitScore(seed, score) ;
		}
	}
}
