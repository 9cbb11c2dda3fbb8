/*
 * Holds the state of one space marine versus Tyranid mission and applies the rules that run
 * between actions and turns. Init is the entry point: on its first call it creates players from
 * the game type, loads marine squads from level XML and the campaign squad layout, places board
 * objects, then starts the turn controller in the unit placement phase. During play, BeforeAction
 * and AfterAction run around each resolved action and OnNextPlayerTurn runs on each hand-over;
 * these chain into round cleanup, blip placement, dormant wake-ups, reinforcements and game-over
 * checks. At the end, ApplyMissionEndStats awards experience and, outside network games, replaces
 * fallen marines in the campaign squad layout. Saving needs PrepareSerialization before
 * GetObjectData, and a restored model needs HardLoadAfterDeserialization or
 * SoftLoadAfterDeserialization to rebuild what was not saved.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;
using GarroTix.Core;
using EvteLio.SpaceHulk.Serialization;
using Game.Model.Actions;
using Game.AI;
using System.Globalization;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Stats;
using Game.Model.Achievements;
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk.Multiplayer;
using EvteLio.MissionControlSystem;
using dk.evtelio.sh.data;

namespace GarroTix.NetworkedCombatSystem.Model
{
	
	[Serializable]
	public class SHModel : GameModel, ISerializable, ISHSerializable
	{
		/// <summary>
		/// Callback for CountSHUnits that returns how much one unit adds to the total, so it can
		/// count units (return 1 or 0) or sum a per-unit value.
		/// </summary>
		public delegate int CountDelegate<T>(T obj);

		#region constructors
		public SHModel()
		{ }

		/// <summary>
		/// Deserialization constructor that reads back only the seven collections GetObjectData
		/// writes through SerializationHelper, under the same string keys. Every other field comes
		/// from the base constructor or from its field initializer, so helpers such as zones,
		/// deploy zones and cheats start empty until one of the LoadAfterDeserialization methods
		/// fills them.
		/// </summary>
		protected SHModel(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			squads = SerializationHelper.DeserializeList<Squad>(info, "squads");
			gameLog = SerializationHelper.DeserializeList<string>(info, "gameLog");
			gains = SerializationHelper.DeserializeList<Gain>(info, "gains");
			foundGains = SerializationHelper.DeserializeList<Gain>(info, "foundGains");
			missionControlData = SerializationHelper.DeserializeDictionaryList<string, object>(info, "missionControlData");
			achievementsData = SerializationHelper.DeserializeDictionary<string, AchievementData>(info, "achievementsData");
			triggerLights = SerializationHelper.DeserializeDictionary<int, bool>(info, "triggerLights");
		}
		#endregion constructors

        #region other fields
		/// <summary>
		/// Current phase object, replaced only through SetPhase and queried by type with IsPhase
		/// and GetPhase. The phase classes act as the mission's state machine for marine placement,
		/// blip placement and normal play.
		/// </summary>
		private IModelPhase phase;
		/// <summary>
		/// Set by MarinesTurnStarts: true when the marine turn follows a genestealer turn. It gates
		/// command point regeneration.
		/// </summary>
		private bool marinesFirstTurn = true;
		/// <summary>
		/// Becomes true at the first marine turn start. Outside COOP, a marine turn closes the
		/// previous round only once this is set, so the opening turn does not run round-end
		/// cleanup.
		/// </summary>
		private bool marinesHadTurn;
		/// <summary>
		/// Raised by GSTurnStarts and cleared by MarinesTurnStarts. It starts true so that the
		/// first marine turn counts as following a genestealer turn. In COOP it decides which
		/// marine player closes the round.
		/// </summary>
		private bool genestealersTurn = true;
		private bool sustainedFireEnabled = true;
		/// <summary>
		/// Stays true until an Init call gets past level loading. Later Init calls reload the level
		/// but keep the players, squads and units.
		/// </summary>
		private bool firstInit = true;
		/// <summary>
		/// Running counter shared by all players. GenerateUnitId pre-increments it, so the first id
		/// produced is 1000 × (player id + 1) + 1.
		/// </summary>
		private int lastUnitId;
		/// <summary>
		/// Save slot passed to Init; -1 until Init runs.
		/// </summary>
		private int slotNum = -1;
		/// <summary>
		/// Set only by ApplyRevokedState.
		/// </summary>
		private bool revoked;
		/// <summary>
		/// This field and the other CustomSerialized fields are exactly the collections written by
		/// GetObjectData and read by the deserialization constructor.
		/// </summary>
		[CustomSerializedAttribute]
		private List<string> gameLog = new List<string>();
		[CustomSerializedAttribute]
		private List<Squad> squads = new List<Squad>();
		/// <summary>
		/// Script state taken from MissionControlManager.Serialize in PrepareSerialization. It has
		/// no initializer, so it stays null until that call or a load sets it.
		/// </summary>
		[CustomSerializedAttribute]
		private Dictionary<string, List<object>> missionControlData;
		private int aiId = -1;
		private int killedGSCount;
		private int killedSMCount;
		private bool editorMode;
		private bool timerEnabled;
		/// <summary>
		/// timerValue is the full turn time from system settings. turnTimer is the countdown, reset
		/// to timerValue by InitTimer and at every round end in MissionPhaseEnds.
		/// </summary>
		private float timerValue;
		private float turnTimer;
		/// <summary>
		/// True right after a marine or genestealer turn begins. It is cleared by the next
		/// BeforeAction that is not a unit selection.
		/// </summary>
		private bool turnJustStarted;
		private int deployedSMCount;
		public bool marinesHaveMoved;
		public bool marinesHaveTurned;
		public bool marinesHaveTurnedLeft;
		public bool marinesHaveTurnedRight;
		public bool marinesHaveTurned180;
		public bool marinesPassedObject;
		private float gameDuration;
		public int tutorialState = 0;
		private UnitChapter chapter;
		private AIGlobalData aiData;
		private FireWallObject fireWall;
		private GenestealerData genestealerData = new GenestealerData();
		[CustomSerializedAttribute]
		private List<Gain> gains = new List<Gain>();
		[CustomSerializedAttribute]
		private List<Gain> foundGains = new List<Gain>();
		[CustomSerializedAttribute]
		private Dictionary<string, AchievementData> achievementsData = new Dictionary<string, AchievementData>();
		[CustomSerializedAttribute]
		private Dictionary<int, bool> triggerLights = new Dictionary<int, bool>();
		private bool hasStateObjects;
		private bool overwatchUndisablable;

		/// <summary>
		/// Cache for the localized objectives text. GetObjectivesListString fills it lazily and
		/// SetObjectivesListString overwrites it.
		/// </summary>
		private string objectivesListString = string.Empty;
		
		/// <summary>
		/// These non-serialized fields must be rebuilt after a load. SoftLoadAfterDeserialization
		/// takes the deploy zones, zones, objects on board and cheats from the live model.
		/// </summary>
		[NonSerializedAttribute]
		private List<DeployZoneEntity> deployZones = new List<DeployZoneEntity>();
		[NonSerializedAttribute]
		private List<ZoneEntity> zones = new List<ZoneEntity>();
		[NonSerializedAttribute]
		private CommandManager commandManager = new CommandManager();
		/// <summary>
		/// Maps a tile id to an object SHID name, filled by AddObjectOnBoard(int, string) while
		/// level data loads. LoadObjectUnits later turns each entry into an object unit.
		/// </summary>
		[NonSerializedAttribute]
		private Dictionary<int, string> objectsOnBoard = new Dictionary<int, string>();
		[NonSerializedAttribute]
		private bool debugMode;
		[NonSerializedAttribute]
		private SHTileModel currentTestTile;
		private EndlessModeModel endlessModel;
		[NonSerializedAttribute]
		private GameCheats cheats = new GameCheats();

        /// <summary>
        /// Results of ApplyMissionEndStats. Both stay null until it runs, so GetEndMissionUnitData,
        /// GetObjectiveXp and ObjectiveXP are only valid afterwards.
        /// </summary>
        private Dictionary<SHUnit,EndMissionUnitStatsData> EndMissionUnitStats;
        private Dictionary<int,int> ObjectiveXp;
		#endregion other fields

		#region methods
		
		/// <summary>
		/// Set on every Init. CurrentGameType decides the combat type, the team layout and the
		/// COOP-specific turn and squad rules.
		/// </summary>
		public GameType CurrentGameType { get; private set; }
		public GameMode CurrentGameMode { get; private set; }
		public GameDifficulty CurrentGameDifficulty { get; private set; }
		
		public List<DeployZoneEntity> DeployZones
		{
			get { return deployZones; }
		}

		public List<ZoneEntity> Zones
		{
			get { return zones; }
		}
		
		public Dictionary<string, List<object>> MissionControlData
		{
			get { return missionControlData; }
		}
		
		public List<Gain> Gains
		{
			get { return gains; }
		}
		
		// foundGains meant to be moved to gains list at the end of the mission.
		public List<Gain> FoundGains
		{
			get { return foundGains; }
		}
		
		// This is used by the tile editor 
		public SHTileModel CurrentTestTile
		{
			get { return currentTestTile; }
			set { currentTestTile = value; }
		}
		
		public static SHTurnController TurnController
		{
			get
			{
				return Combat.TurnController as SHTurnController;
			}
		}
		
		public List<Squad> Squads
		{
			get { return squads; }
		}
		
		public UnitChapter Chapter
		{
			get { return chapter; }
		}
		
		public AIGlobalData AIData
		{
			get { return aiData; }
			set { aiData = value; }
		}
		
		public int AiId
		{
			get { return aiId; }
			set { aiId = value; }
		}
		
		// Returns the squads currently able to take actions, with keys being the ids of individual squads
		public Dictionary<int, Squad> ActiveSquads
		{
			get
			{
				// Each read builds a fresh dictionary keyed by squad id. Delayed-deploy squads are
				// left out, and in NetworkCOOP only squads whose PlayerId matches the turn
				// controller's current player are kept, so reads in different turns can differ.
				var squads = new Dictionary<int, Squad>();
				foreach (var squad in this.squads)
				{
					if (squad.DelayedDeployMode)
					{
						continue; //Doesn't count if has reinforcements.
					}
					
					if ((CurrentGameType == GameType.NetworkCOOP) && (squad.PlayerId != turnController.GetCurrentPlayer().Id))
					{
						continue; //Doesn't count if in COOP and the squad doesn't belong to the player whose turn it is.
					}
					
					squads[squad.Id] = squad;
				}
				
				return squads;
			}
		}
		
		// Returns the active squad with the lowest id
		public Squad FirstActiveSquad
		{
			get
			{
				// Returns the first value the dictionary enumerates, or null when no squad is
				// active (all delayed or, in COOP, none belonging to the current player).
				foreach (var squad in ActiveSquads.Values)
				{
					return squad;
				}
				
				return null;
			}
		}

        public bool Revoked
        {
            get { return revoked; }
        }

		public bool DebugMode
		{
			get { return debugMode; }
			set { debugMode = value; }
		}
		
		public int SlotNum
		{
			get { return slotNum; }
		}

		public bool HasStateObjects
		{
			get { return hasStateObjects; }
			set { hasStateObjects = value; }
		}

		public bool OverwatchUndisablable
		{
			get { return overwatchUndisablable; }
			set { overwatchUndisablable = value; }
		}

		
		/// <summary>
		/// Writes the custom-serialized collections under the keys the protected constructor reads.
		/// Call PrepareSerialization first, because missionControlData is only refreshed there.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			SerializationHelper.SerializeList(info, "squads", squads);
			SerializationHelper.SerializeList(info, "gameLog", gameLog);
			SerializationHelper.SerializeList(info, "gains", gains);
			SerializationHelper.SerializeList(info, "foundGains", foundGains);
			SerializationHelper.SerializeDictionaryList(info, "missionControlData", missionControlData);
			SerializationHelper.SerializeDictionary(info, "achievementsData", achievementsData);
			SerializationHelper.SerializeDictionary(info, "triggerLights", triggerLights);
		}

		public GenestealerData GenestealerData
		{
			get { return genestealerData; }
		}

		public List<string> GameLog
		{
			get { return gameLog; }
		}

		/// <summary>
		/// True whenever the phase is anything but PlaceUnitsPhase, including the placement phase a
		/// reinforcement squad opens mid-mission. Both all-dead checks return false while this is
		/// false, so no game over is declared during deployment.
		/// </summary>
		public bool UnitsPlaced
		{ get { return !IsPhase<PlaceUnitsPhase>(); } }

		public bool SustainedFireEnabled
		{
			get { return sustainedFireEnabled; }
			set { sustainedFireEnabled = value; }
		}
		
		public IModelPhase Phase
		{
			get { return phase; }
		}

		public FireWallObject FireWall
		{
			get { return fireWall; }
		}
		
		public EndlessModeModel EndlessModel
		{
			get { return endlessModel; }
		}
		
		public float GameDuration
		{
			get { return gameDuration; }
			set { gameDuration = value; }
		}

		public int KilledGSCount
		{
			get { return killedGSCount; }
			set { killedGSCount = value; }
		}

		public int KilledSMCount
		{
			get { return killedSMCount; }
			set { killedSMCount = value; }
		}

		public int DeployedSMCount
		{
			get { return deployedSMCount; }
			set { deployedSMCount = value; }
		}

		/// <summary>
		/// Sums Squad.Kills over the squads owned by playerId; a player with no squads gets 0.
		/// </summary>
		public int KilledCount(int playerId)
		{
			int kills = 0;
			for (int i = 0; i < squads.Count; i++)
			{
				if (squads[i].PlayerId == playerId)
				{
					kills += squads[i].Kills;
				}
			}

			return kills;
		}

		public float TurnTimer
		{
			get { return turnTimer; }
			set { turnTimer = value; }
		}

		public bool TimerEnabled
		{
			get { return timerEnabled; }
		}

		public float TimerValue
		{
			get { return timerValue; }
		}

		public bool TurnJustStarted
		{
			get { return turnJustStarted; }
		}

		public bool MarinesFirstTurn
		{
			get { return marinesFirstTurn; }
		}

		public GameCheats Cheats
		{
			get { return cheats; }
		}

		/// <summary>
		/// Typed view of the shared GameModel.Instance; null when the current model is not an
		/// SHModel.
		/// </summary>
		public static new SHModel Instance
		{
			get { return GameModel.Instance as SHModel; }
		}

		
		/// <summary>
		/// Overrides the tile data factory so that every tile of this model's grid gets SHTileData.
		/// </summary>
		protected override TileData NewTileData(int tileId)
		{
			return new SHTileData(tileId);
		}
		
		/// <summary>
		/// Starts or restarts a mission. Each call stores mode, type and difficulty and reloads the
		/// level. Only the first call that obtains a grid also creates players, action resolver and
		/// turn controller, loads squads and objects, and (outside the editor) starts the AI and
		/// the turns. Endless mode without an endlessModel logs an error and returns before any
		/// state changes.
		/// </summary>
		public void Init(string levelFilename, GameType gameType, GameMode gameMode, GameDifficulty gameDifficulty, 
		                 int slotNum, bool editor = false, EndlessModeModel endlessModel = null)
		{
			Debug.LW("Called model Init for level: " + levelFilename + "; Game type: " + gameType 
			         + "; Game Mode: " + gameMode + "; Game difficulty: " + gameDifficulty);
			
			if(gameMode == GameMode.Endless && endlessModel == null)
			{
				Debug.LogError("The endless model must be passed with the endless mode initialization");
				return;
			}
			
			this.endlessModel = endlessModel;
			
			editorMode = editor;
			CurrentGameMode = gameMode;
			CurrentGameType = gameType;
			CurrentGameDifficulty = gameDifficulty;
			levelName = levelFilename;
			this.slotNum = slotNum;
			// Single-player and P2P games both run as CombatTypes.Single; every other game type
			// runs as Multiplayer.
			if ((CurrentGameType == GameType.Single) || (CurrentGameType == GameType.P2P))
			{
				combatType = CombatTypes.Single;
			}
			else
			{
				combatType = CombatTypes.Multiplayer;
			}
			
			if (firstInit)
			{
				// On the first Init, the chapter comes from the network game data in multiplayer
				// combat and from the campaign world model otherwise. LoadSMUnits later uses it to
				// choose unit prefabs.
				if (Combat.CombatType == CombatTypes.Multiplayer)
				{
					chapter = MPGameManager.Instance.GameData.Chapter;
				}
				else
				{
					chapter = WorldModel.Instance.Chapter;
				}
			}

			// The mission's gains are taken from the world model on every Init, replacing whatever
			// a deserialized model held.
			gains = WorldModel.Instance.Gains;
			
			CreateNonSerializedInstances();

			if (CurrentGameMode == GameMode.Normal)
			{
				LoadLevel(levelFilename);
			}
			else if (CurrentGameMode == GameMode.Endless)
			{
				EndlessModeManager.Instance.LoadLevel();
			}
			else
			{
				Debug.LogError("Unsupported game mode " + CurrentGameMode);
			}

			// A null grid after loading means no level was loaded. Init stops here with firstInit
			// still set, so a later call can retry the full setup.
			if (grid == null)
			{
				Debug.LW("The grid is not initialized. Check the level name is correct: " + levelName);
				return;
			}
			
			Debug.Log(DebugChannels.Load, "Level loaded.");
			if (firstInit)
			{
				firstInit = false;
				// Players, resolver and turn controller are created only here, after the level
				// loads. They must exist before LoadInitialData because LoadTeams fills
				// playerManager.
				CreateSerializedInstances();

				if (CurrentGameMode == GameMode.Normal)
				{
					LoadInitialData();
				}
				else if (CurrentGameMode == GameMode.Endless)
				{
					EndlessModeManager.Instance.LoadInitialData();
				}
				else
				{
					Debug.LogError("Unsupported game mode " + CurrentGameMode);
				}

				// The editor only needs the loaded units; starting the AI and the turns would
				// begin play.
				if (!editor)
				{
					InitAI();
					InitState();
				}
			}
		}

		/// <summary>
		/// Creates a unit of the given SHID on a tile during play. Object SHIDs become Faction1
		/// object units; blip, genestealer and broodlord SHIDs become Faction2 game units with no
		/// blip link; anything else becomes a Faction1 game unit. A blip SHID logs an error, but
		/// the unit is still created and placed.
		/// </summary>
		public SHUnit SpawnUnit(UnitSHID shid, SHTileModel tile)
		{
			PlayerUnit playerUnit = UnitsLoader.Instance.PlayerUnits[shid];
			SHUnit unit = null;
			if (playerUnit.ClassID == UnitClassID.Object)
			{
				var player = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1);
				unit = AddObjectUnit(player, shid);
			}
			else if (playerUnit.ClassID == UnitClassID.Blip ||
				GenestealerHelper.IsGenestealer(playerUnit.ClassID) ||
				playerUnit.ClassID == UnitClassID.Broodlord)
			{
				var player = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2);
				unit = AddGameUnit(player, shid, null);
				if(playerUnit.ClassID == UnitClassID.Blip)
				{
					Debug.LogError("SpawnUnit should not have been called with blip shid!");
				}
			}
			else
			{
				var player = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1);
				unit = AddGameUnit(player, shid, null);
			}
			
			unit.Direction = GameUnit.RandomDirection;
			
			if (unit.ObjectUnit)
			{
				tile.PoseObjectUnit(unit);
			}
			else
			{
				tile.PoseUnit(unit);
			}
			
			// Facing is random, and a Faction2 game unit standing outside marine perception starts
			// hidden.
			if (unit.Faction == UnitFaction.Faction2 && !unit.ObjectUnit
				// Tile under our free standing trooper enters its perception
			    && !ActionHelper.InMarinesPerception(tile))
			{
				unit.Visibility = UnitVisibility.Hidden;
			}
			
			return unit;
		}
		
		/// <summary>
		/// Public overload for units without name, prefab, unique id or campaign data. For
		/// Faction1, the full version then names the unit by its player unit's NameKey.
		/// </summary>
		public SHUnit AddGameUnit(Player pl, UnitSHID shid, SHUnit blip)
		{
			return AddGameUnit(pl, shid, blip, string.Empty, string.Empty, string.Empty, null);
		}

		/// <summary>
		/// Builds and registers a game unit: id from GenerateUnitId, owner, controller and faction
		/// from the player, starting life from the base Wounds stat, AI data only for AI-controlled
		/// units, and equipment before AddUnit. Faction2 units always get a generated Tyranid name
		/// and ignore the name argument; the prefab is set only when non-empty.
		/// </summary>
		private SHUnit AddGameUnit(Player pl, UnitSHID shid, SHUnit blip, string name, string prefab, string uniqueId, GeneratedUnit generatedUnit)
		{
			int id = GenerateUnitId(pl);
			var unit = new SHUnit(shid, id);
			unit.OwnerId = pl.Id;
			unit.UniqueId = uniqueId;
			unit.InitGeneratedUnit(generatedUnit);

			// A Faction1 unit with no unique id only logs a warning; such units cannot be told
			// apart by GetUnitByUniqueId.
			if(unit.UniqueId == String.Empty && pl.Faction == UnitFaction.Faction1)
			{
				Debug.LW("Adding unit with empty unique id: " + shid);
			}

			if (pl.Faction == UnitFaction.Faction2)
			{
				unit.Name = GenestealerHelper.GenerateTyranidName(unit.GetPlayerUnit());
			}
			else
			{
				if(name == String.Empty)
				{
					unit.Name = unit.GetPlayerUnit().NameKey;
				}
				else
				{
					unit.Name = name;
				}
			}
			if (prefab != string.Empty)
			{
				unit.Prefab = prefab;
			}
			unit.Controller = pl.Controller;
			unit.Faction = pl.Faction;
			
			// BlipId links a genestealer to the blip it came from, and -1 means no link. The blip
			// lookup methods further down match on this value.
			if (blip != null)
			{
				unit.BlipId = blip.Id;
			}
			else
			{
				unit.BlipId = -1;
			}
			
			unit.Life = unit.GetPlayerUnit().GetBaseStatValue(UnitStatsBase.Wounds);
			if (unit.Controller == UnitControllerType.AI)
			{
				unit.AIData = new AIUnitData(unit);
			}
			
			// We need to do this before adding the unit to the collection in order to avoid problems
			// with DequipedItems.
			InitUnitContainer(unit);
			
			AddUnit(unit);
			// ResetAP runs after AddUnit, so the unit is registered before its action points are
			// set.
			unit.ResetAP(false);
			
			return unit;
		}
		
		/// <summary>
		/// Looks up an object SHID by its enum name. A string that is not a UnitSHID name is
		/// dropped without an error or a log, so unknown object ids in level data create nothing.
		/// </summary>
		private void AddObjectUnit(string objectId, Player player)
		{
			UnitSHID id;
			try
			{
				id = (UnitSHID) Enum.Parse(typeof(UnitSHID), objectId);
			}
			catch
			{
				return;
			}

			AddObjectUnit(player, id);
		}
		
		/// <summary>
		/// Object units get a localized name, no controller, no blip link and updated skill
		/// bonuses. Apart from that they are built and registered like game units.
		/// </summary>
		private SHUnit AddObjectUnit(Player pl, UnitSHID shid)
		{
			int id = GenerateUnitId(pl);
			var unit = new SHUnit(shid, id);
			unit.OwnerId = pl.Id;
			unit.Name = Localizer.GetText(unit.GetPlayerUnit().NameKey);
			unit.Controller = UnitControllerType.None;
			unit.Faction = pl.Faction;
			unit.BlipId = -1;
			unit.UpdateSkillBonuses();
			
			// We need to do this before adding the unit to the collection in order to avoid problems
			// with DequipedItems.
			InitUnitContainer(unit);
			
			AddUnit(unit);
			unit.ResetAP(false);
			
			return unit;
		}
		
		/// <summary>
		/// Maps Faction1 and Faction2 onto each other; None stays None.
		/// </summary>
		public static UnitFaction GetOppositeFaction(UnitFaction faction)
		{
			if(faction == UnitFaction.None) return UnitFaction.None;
			
			return faction == UnitFaction.Faction1 ? UnitFaction.Faction2 : UnitFaction.Faction1;
		}
		
		/// <summary>
		/// GenestealerHelper returns the broodlord SHID and its armor flag together. The unit is
		/// linked to the given blip and starts hidden.
		/// </summary>
		public SHUnit AddBroodlord(SHUnit blip)
		{
			var player = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2);
			bool armor;
			var shid = GenestealerHelper.GenerateBroodlord(out armor);
			var unit = AddGameUnit(player, shid, blip);
			unit.Armor = armor;
			unit.Visibility = UnitVisibility.Hidden;
			return unit;
		}
		
		/// <summary>
		/// Creates genestealerType.capacity hidden Faction2 units with no blip link; a capacity of
		/// 0 gives an empty list.
		/// </summary>
		public List<SHUnit> AddGSForBlip(GenestealerType genestealerType)
		{
			var units = new List<SHUnit>();
			for (int i = 0; i < genestealerType.capacity; i++)
			{
				units.Add(AddGSUnit(null, genestealerType));
			}
			
			return units;
		}
		
		private SHUnit AddGSUnit(SHUnit blip, GenestealerType genestealerType)
		{
			var player = Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2);
			var unit = AddGameUnit(player, genestealerType.shid, blip);
			unit.Armor = genestealerType.armor;
			unit.Visibility = UnitVisibility.Hidden;
			return unit;
		}
		
		/// <summary>
		/// Returns the first squad whose PlayerId equals the player's id, or null.
		/// </summary>
		public Squad GetSquadForPlayer(Player player)
		{
			foreach (var squad in squads)
			{
				if (squad.PlayerId == player.Id)
				{
					return squad;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Must run before GetObjectData so the saved mission control data matches the running
		/// scripts. With innocent set, the action resolver is cleared first, so it holds nothing
		/// when the model is saved.
		/// </summary>
		public void PrepareSerialization(bool innocent)
		{
			if (innocent)
			{
				ForceInnocent();
			}
			// Scripts that have been executed will keep their state.
			missionControlData = Manager.MissionControlManager.Serialize();
		}
		
		public void ForceInnocent()
		{
			actionResolver.Clear();
		}
		
		/// <summary>
		/// Used when a loaded model takes over a fresh scene. Rebuilds metadata, reloads the level
		/// (through LoadLevel in Normal mode, through the endless manager in any other mode), and
		/// registers every Faction1 unit with mission control again, as LoadSMUnits does on first
		/// load.
		/// </summary>
		public void HardLoadAfterDeserialization()
		{
			CreateNonSerializedInstances();
			// Restore some contents that haven't been serialized
			if (CurrentGameMode == GameMode.Normal)
			{
				LoadLevel(levelName);
			}
			else
			{
				EndlessModeManager.Instance.LoadLevel();
			}
			
			ForeachSHUnit(UnitFaction.Faction1,
				delegate(SHUnit unit)
				{
					Manager.MissionControlManager.SpaceMarines.AddChild(new GameUnitEntity(unit.SHID, unit.UniqueId));
				});
		}
		
		/// <summary>
		/// Used when a loaded model replaces a live one. It takes over that model's grid (clearing
		/// its per-tile data), metadata, deploy zones, zones, objects on board and cheats instead
		/// of reloading the level.
		/// </summary>
		public void SoftLoadAfterDeserialization(SHModel currentModel)
		{
			grid = currentModel.grid;
			grid.ClearTileData();
			meta = currentModel.meta;
			deployZones = currentModel.deployZones;
			zones = currentModel.zones;
			objectsOnBoard = currentModel.objectsOnBoard;
			cheats = currentModel.cheats;
		}
		
		private void CreateNonSerializedInstances()
		{
			meta = new MetaObjectsContainer(this);
		}
		
		private void CreateSerializedInstances()
		{
			playerManager = new PlayerManager();
			actionResolver = new ActionResolver();
			turnController = new SHTurnController();
		}
		
		/// <summary>
		/// First-load setup in this order: timer, players, marine squads, object units, then level
		/// objects. Every Faction1 player receives the squads from LevelStorage, while board
		/// objects go to the first Faction1 player; if there is no Faction1 player, LoadObjectUnits
		/// receives null.
		/// </summary>
		private void LoadInitialData()
		{
			Debug.Log(DebugChannels.Load, "Loading initial data.");
			InitTimer();
			LoadTeams();
			Player spacemarines = null;
			foreach (var player in Combat.PlayerManager.Players)
			{
				if (player.Faction == UnitFaction.Faction1)
				{
					// Load space marines
					XmlNodeList squadsData = LevelStorage.Instance.GetSquads();
					LoadSMUnits(player, squadsData);
					if (spacemarines == null)
					{
						spacemarines = player;
					}
				}
			}
			
			LoadObjectUnits(spacemarines);

			// Level objects are not loaded in the editor.
			if (!editorMode)
			{
				LoadTileSpecificLevelObjects();
				LevelStorage.Instance.CreateLevelObjectsData(this);
			}
		}

		public void InitTimer()
		{
			timerValue = SystemSettings.Instance.TerminatorTurnTime;
			turnTimer = timerValue;
		}

		/// <summary>
		/// The AI manager is initialized only when the Faction2 player is AI-controlled. Marines
		/// are never AI players here.
		/// </summary>
		private void InitAI()
		{
			// Generality is key here.
			if (Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2).Controller == UnitControllerType.AI)
			{
				GameAIManager.Instance.Init();
			}
		}

		/// <summary>
		/// The order matters. The state becomes Game, endless turn limits are computed, and marine
		/// deployment sets PlaceUnitsPhase on the first squad before the turn controller starts
		/// with player 0. Mission-start triggers run next, and genestealer deploy data is
		/// initialized last.
		/// </summary>
		private void InitState()
		{
			State = CombatState.Game;
			CalculateEndlessModeData();
			InitTerminatorsDeploy();
			Debug.Log(DebugChannels.Load, "Initializing turn controller.");
			turnController.Start(Combat.PlayerManager.Players[0]);
			
			Debug.Log(DebugChannels.Load, "Executing OnMissionStart triggers.");
			Manager.MissionControlManager.ExecuteTrigger(TriggerType.OnMissionStart);
			InitGSDeploy();
		}
		
		/// <summary>
		/// Endless mode only. The turn limit is the baked tile distance from the first tile of the
		/// first deploy zone to the first tile of the first zone whose name contains "_ExitZone_1".
		/// If no such zone exists, the limit is left unset and an error is logged.
		/// </summary>
		private void CalculateEndlessModeData()
		{
			if(CurrentGameMode != GameMode.Endless){return;}
			
			SHTileModel thisTile = DeployZones[0].Tiles[0];
			ZoneEntity exitZone = null;
			foreach(ZoneEntity zone in Zones)
			{
				if(zone.Name.Contains("_ExitZone_1"))
				{
					exitZone = zone;
					break;
				}
			}
			
			if(exitZone == null)
			{
				Debug.LogError("ExitZone not found !");
				return;
			}
			
			SHTileModel exitTile = exitZone.Tiles[0];
			int maxTurns = BakedTilesData.Instance.GetDistance(thisTile, exitTile);
			EndlessModel.SetMaxTurns(maxTurns);
		}
		
		/// <summary>
		/// Builds the player list. In NetworkCOOP, each non-Faction2 participant becomes a human
		/// marine player; a Faction2 participant only supplies the Tyranid network id.
		/// </summary>
		public void LoadTeams()
		{
			Debug.Log(DebugChannels.Load, "Loading teams.");
			string networkIdFaction1 = string.Empty;
			string networkIdFaction2 = string.Empty;
			LoadNetworkIds(out networkIdFaction1, out networkIdFaction2);

			var list = new List<Player>();
			if (CurrentGameType == GameType.NetworkCOOP)
			{
				int counter = 0;
				foreach(PlayerData part in MPGameManager.Instance.GameData.Participants)
				{
					if(part.Faction == UnitFaction.Faction2)
					{
						networkIdFaction2 = part.Id.ToString(CultureInfo.InvariantCulture);
						continue;
					}
					// C# evaluates arguments left to right, so the id takes counter before
					// ++counter names the player. Two marine participants give ids 0 and 1, named
					// "Space Marines 1" and "Space Marines 2".
					list.Add(new Player(counter, 
				                    "Space Marines " + ++counter, 
				                    part.Faction,
				                    UnitControllerType.Player,
				                    "marine",
				                    part.Id.ToString(CultureInfo.InvariantCulture)));
				}

				Debug.LW("LoadTeams - AI: " + MPGameManager.Instance.GameData.AI + " chapter: " + MPGameManager.Instance.GameData.Chapter);
				// The Tyranids come after the marines, so their id equals the number of marine
				// participants; the game data decides whether they are AI-controlled.
				var genestealers = new Player(counter++,
				                              "Tyranids", 
				                              UnitFaction.Faction2,
				                              MPGameManager.Instance.GameData.AI ? UnitControllerType.AI : UnitControllerType.Player,
				                              "genestealer",
				                              networkIdFaction2);
				list.Add(genestealers);
			}
			else
			{
				// Other game types always have two players: marines with id 0 and Tyranids with id
				// 1, AI-controlled only in Single games.
				var spacemarines = new Player(0, "Space Marines", UnitFaction.Faction1, UnitControllerType.Player, "marine", networkIdFaction1);
				list.Add(spacemarines);
				
				var genestealers = new Player(1, 
				                              "Tyranids", 
				                              UnitFaction.Faction2, 
				                              CurrentGameType == GameType.Single ? UnitControllerType.AI : UnitControllerType.Player,
				                              "genestealer",
				                              networkIdFaction2);
				list.Add(genestealers);
			}
			
			playerManager.SetPlayers(list);
		}
		
		/// <summary>
		/// Both ids stay empty in single combat. Otherwise Faction1 comes from its participant, and
		/// Faction2 falls back to MPGameManager.AINetworkId when no participant plays it.
		/// </summary>
		private void LoadNetworkIds(out string faction1NetworkId, out string faction2NetworkId)
		{
			faction1NetworkId = faction2NetworkId = string.Empty;
			if (Combat.CombatType == CombatTypes.Single)
			{
				return;
			}
			
			faction1NetworkId = MPGameManager.Instance.GameData.GetParticipant(UnitFaction.Faction1).Id.ToString(CultureInfo.InvariantCulture);
			PlayerData part = MPGameManager.Instance.GameData.GetParticipant(UnitFaction.Faction2);
			if (part != null)
			{
				faction2NetworkId = part.Id.ToString(CultureInfo.InvariantCulture);
			}
			else
			{
				faction2NetworkId = MPGameManager.AINetworkId.ToString();
			}
		}
		
		/// <summary>
		/// Creates one Squad per squad node and one unit per Unit child node, adding kits, object
		/// units for mission items and a mission control entity for each unit. Non-static squads
		/// take their name and units from the campaign squad layout; static squads read name,
		/// unitID and uniqueID from the XML. Null squadsData logs an error and creates nothing.
		/// </summary>
		public void LoadSMUnits(Player player, XmlNodeList squadsData)
		{
			Debug.Log(DebugChannels.Load, "Loading space marine units");
			int counter = 0;
			if(squadsData == null)
			{
				Debug.LogError("Squads data is null !");
				return;
			}
			
			// squadId is the node's position. indexInCampaign picks the layout row: the same
			// position, or the campaign's InGameSquadIndex when the level has a single squad in a
			// campaign, or the endless squad index in Endless mode. Each iteration increments the
			// value left by the previous one.
			int indexInCampaign = -1;
			foreach (XmlNode squadNode in squadsData)
			{
				indexInCampaign++;
				int squadId = indexInCampaign;

				string hasObjectId = XmlHelper.GetAttribute(squadNode, "hasObjectId", string.Empty);
				bool halfTeamDeploy = XmlHelper.GetAttribute(squadNode, "halfTeamDeploy", false);
				bool delayedDeploy = XmlHelper.GetAttribute(squadNode, "delayedDeploy", false);
				bool staticSquad = XmlHelper.GetAttribute(squadNode, "staticSquad", false);
				
				XmlNodeList unitNodes = squadNode.SelectNodes("Unit");
				int units = unitNodes.Count;
				if (CurrentGameMode == GameMode.Normal)
				{
					// The layout index is replaced before the squad is named; it affects which layout
					// row the squad's name and units are read from, not the squad id.
					if ((squadsData.Count == 1) && (String.IsNullOrEmpty(WorldModel.Instance.CurrentCampaignKey) == false))
					{
						if (WorldModel.Instance.CurrentCampaign.InGameSquadIndex == -1)
						{
							// Work around for a mismatch in the data.
							Debug.LW("The squad amount in the campaigns.xml and the squad amount in the mission.xml don't match! " + LevelStorage.Instance.LevelName);
							indexInCampaign = 0;
						}
						else
						{
							indexInCampaign = WorldModel.Instance.CurrentCampaign.InGameSquadIndex;							
						}
					}
				}
				else
				{
					indexInCampaign = WorldModel.Instance.EndlessModeSquadIndex;
				}
				string squadName = !staticSquad ? WorldModel.Instance.SquadLayout.GetSquadName(indexInCampaign) : XmlHelper.GetAttribute(squadNode, "name", string.Empty);

				var squad = new Squad(squadId, squadName, player.Id);
				squad.DeployObjectId = hasObjectId;
				squad.HalfTeamDeployMode = halfTeamDeploy;
				squad.DelayedDeployMode = delayedDeploy;
				squads.Add(squad);
				
				for (int i = 0; i < units; i++)
				{
					XmlNode unitNode = unitNodes[i];

					GeneratedUnit generatedUnit = null;
					bool conscious = XmlHelper.GetAttribute(unitNode, "conscious", true);
					string hasObjectUnitId = XmlHelper.GetAttribute(unitNode, "hasObjectId", string.Empty);
					string unitName = "Marine";
					string prefab = string.Empty;
					UnitSHID unitId = UnitSHID.None;
					// Non-static units get a running id across all squads ("_0", "_1", ...);
					// counter only advances for units that are actually added.
					string uniqueId = "_" + counter;
					string deployZone = XmlHelper.GetAttribute(unitNode, "deployZone", string.Empty);
					if (!staticSquad)
					{
						int slot = i;  // If there's no uniqueID in the mission data, we assume slot corresponds to the squad position.
						
						string uniqueIdString = XmlHelper.GetAttribute(unitNode, "uniqueID", string.Empty);
						if (!String.IsNullOrEmpty(uniqueIdString))
						{
							// A uniqueID such as "_7" loses its first character and parses to 7,
							// giving slot 7 % 5 = 2. The attribute only chooses the layout slot;
							// the unit keeps the "_"+counter id. Text that does not parse leaves
							// the slot at the node position.
							string idInSquadString = uniqueIdString.Substring(1, uniqueIdString.Length - 1);
							int idInSquadInt;
							if (Int32.TryParse(idInSquadString, NumberStyles.Any, CultureInfo.InvariantCulture, out idInSquadInt))
							{
								// We assume the unique id is well-formed.
								slot = idInSquadInt % 5;
							}
						}
							
						// Fetches the campaign unit stored in row indexInCampaign, column slot of
						// the squad layout.
						generatedUnit = WorldModel.Instance.SquadLayout.Get(indexInCampaign, slot);
					}
					else
					{
						// Static squads build a new campaign unit from the XML SHID with the
						// current chapter. Their uniqueID comes straight from the XML and may be
						// empty.
						unitId = XmlHelper.GetAttribute<UnitSHID>(unitNode, "unitID");
						uniqueId = XmlHelper.GetAttribute(unitNode, "uniqueID", string.Empty);
						generatedUnit = new GeneratedUnit(UnitsLoader.Instance.PlayerUnits[unitId], chapter);
					}

					// Name, prefab and SHID are taken from the campaign unit in both branches, so
					// for static squads unitId is re-read from it.
					unitName = generatedUnit.Name;
					prefab = generatedUnit.PlayerUnit.GetPrefab(chapter);
					unitId = generatedUnit.PlayerUnit.SHID;
					
					//Throw error but don't crash the game if this occurs, we want to fix galaxy data errors :)
					if(uniqueId == string.Empty)
					{
						// Only static squads can reach this, because the other units always get
						// "_"+counter. The unit is skipped and counter does not advance.
						Debug.LogError("FATAL: unique id cannot be empty for space marine unit: " + unitId);
						continue;
					}
					
					SHUnit unit = AddGameUnit(player, unitId, null, unitName, prefab, uniqueId, generatedUnit);
					unit.Unconscious = !conscious;
					unit.DeployZone = deployZone;

					unit.PutToSquad(squad);
					
					// A unit-level hasObjectId gives the unit that kit. If the kit is a
					// unit-object item, a matching object unit is also created for the same
					// player.
					if (hasObjectUnitId != string.Empty)
					{
						var itemKit = WeaponKitsLoader.Instance.GetWeaponKit(hasObjectUnitId).CreateItem() as SHKit;
						unit.Container.Add(itemKit);
						if (itemKit.IsUnitObjectItem())
						{
							AddObjectUnit(hasObjectUnitId, player);
						}
					}
					
					// Campaign equipment is added the same way. A motion detector also raises the
					// unit's perception range by the constant bonus.
					foreach (var equipmentId in generatedUnit.SelectedEquipmentNotEmpty)
					{
						var itemKit = WeaponKitsLoader.Instance.GetWeaponKit(equipmentId).CreateItem() as SHKit;
						unit.Container.Add(itemKit);
						if (itemKit.IsUnitObjectItem())
						{
							AddObjectUnit(equipmentId, player);
						}
						
						if (itemKit.Id == WeaponKitID.MotionDetector.ToString())
						{
							unit.PerceptionBonus += GameConstants.MotionDetectorPerceptionRangeBonus;
						}
					}

					// Registers the marine with mission control by SHID and unique id.
					Manager.MissionControlManager.SpaceMarines.AddChild(new GameUnitEntity(unitId, uniqueId));
					
					counter++;
				}
				
				// A squad-level object unit is created once per squad, after all of its units.
				if (hasObjectId != string.Empty)
				{
					AddObjectUnit(hasObjectId, player);
				}
			}
		}
		
		/// <summary>
		/// Creates one object unit for each entry recorded through AddObjectOnBoard, all owned by
		/// the given player.
		/// </summary>
		public void LoadObjectUnits(Player player)
		{
			foreach (int tileId in objectsOnBoard.Keys)
			{
				AddObjectOnBoard(tileId, player);
			}
		}
		
		/// <summary>
		/// Turns one objectsOnBoard entry into an object unit on that tile with a random facing.
		/// Unlike the string overload of AddObjectUnit, Enum.Parse here throws for an unknown name.
		/// </summary>
		private void AddObjectOnBoard(int tileId, Player player)
		{
			// Pose object on board
			UnitSHID objectUnitId = (UnitSHID) Enum.Parse(typeof(UnitSHID), objectsOnBoard[tileId]);
			SHUnit objectUnit = AddObjectUnit(player, objectUnitId);
			SHTileModel tile = GetTile(tileId);
			tile.PoseObjectUnit(objectUnit);
			objectUnit.Direction = GameUnit.RandomDirection;
		}
		
		/// <summary>
		/// Encodes the owner in the thousands: player 0 gets 1000 + n and player 1 gets 2000 + n,
		/// where n is the shared counter after increment. Because n is shared, creating units for
		/// players 0, 1 and 0 gives 1001, 2002 and 1003.
		/// </summary>
		private int GenerateUnitId(Player pl)
		{
			return 1000 * (pl.Id + 1) + (++lastUnitId);
		}

		private void InitGSDeploy()
		{
			Debug.Log(DebugChannels.Load, "Initializing genestealers deploy data.");
			genestealerData.Init();
		}

		/// <summary>
		/// Resets mission control, loads level data by the levelName field set in Init (the
		/// parameter only appears in the error text), pushes that data into this model and creates
		/// door entities, then loads baked tile data. If the baked data fails to load, it is baked
		/// again. A failed level load returns before doors and baked data.
		/// </summary>
		private void LoadLevel(string levelFileName)
		{
			Debug.Log(DebugChannels.Load, "Loading level and mission control data.");
			MissionControlManager.Initialize();
			
			bool loaded = LevelStorage.Instance.LoadData(LevelName);
			if (!loaded)
			{
				Debug.LogError("Error loading data for level: " + levelFileName);
				return;
			}
			
			LevelStorage.Instance.UpdateModel(this);
			LevelStorage.Instance.CreateSceneModelData(this);
			
			LoadDoorEntities();
			
			// Baked data must be fixed by the ground up before this point.
			// If something fails here be sure you know what you are doing.
			bool success = BakedTilesData.Instance.Load(LevelName);
			if(!success)
			{
				Debug.LogError("Could not load baked data for levelname: " + LevelName);
				BakedTilesData.Instance.Bake();
			}
		}

		/// <summary>
		/// Creates one DoorEntity per tile with door metadata, using the door metadata
		/// FindMetaObject returns for that tile, and adds it under mission control's Level.
		/// </summary>
		public void LoadDoorEntities()
		{
			List<SHTileModel> doorMetadataTiles = GetTilesWithMetaObject<LODoorMetadata>();
			foreach (SHTileModel tile in doorMetadataTiles)
			{
				LODoorMetadata doorMetadata = tile.Meta.FindMetaObject<LODoorMetadata>();
				var door = new DoorEntity(doorMetadata.ID);
				MissionControlManager.Instance.Level.AddChild(door);
			}
		}

		
		// This is for loading definitions of objects that are not part of the level definition itself.
		// Weapons, items, and other things like that (if any) come here.
		public void LoadTileSpecificLevelObjects()
		{
			Debug.Log(DebugChannels.Load, "Loading level objects.");
			List<SHTileModel> objectSpawnTiles = GetTilesWithMetaObject<LevelObjectSpawnMetadata>();
			// Each spawn tile creates its object, registers it with the model and with the tile,
			// and then takes the metadata's direction.
			foreach (SHTileModel tile in objectSpawnTiles)
			{
				var objectSpawnMetadata = tile.Meta.FindMetaObject<LevelObjectSpawnMetadata>();
				LevelObject levelObject = objectSpawnMetadata.CreateLevelObject();
				AddLevelObject(levelObject);
				tile.AddLevelObject(levelObject);
				levelObject.Direction = objectSpawnMetadata.Direction;
			}
		}

		/// <summary>
		/// Static deploys run first; the placement phase then starts with the first squad, so at
		/// least one squad must exist.
		/// </summary>
		private void InitTerminatorsDeploy()
		{
			Debug.Log(DebugChannels.Load, "Performing terminators deploy initialization.");
			PlaceUnitAction.PerformStaticDeploy();
			SetPhase(new PlaceUnitsPhase(squads[0]));
		}
		
		/// <summary>
		/// Gives the unit an empty container, then adds its weapon kits: the player unit's two
		/// default kits, or the three kit ids of its campaign data when it has any. AddWeaponKit
		/// skips null kits. A null player unit logs an error, but weapon selection and gains are
		/// still applied.
		/// </summary>
		private void InitUnitContainer(SHUnit unit)
		{
			var playerUnit = unit.GetPlayerUnit();
			unit.LoadContainer(new ObjectContainer());

			if (playerUnit == null)
			{
				Debug.LogError("SHModel:InitUnitContainer => PlayerUnit is null !");
			}
			else
			{
				WeaponKit weaponKit1 = playerUnit.WeaponKit1;
				WeaponKit weaponKit2 = playerUnit.WeaponKit2;
				WeaponKit weaponKit3 = null;
				
				if (unit.GeneratedUnit != null)
				{
					weaponKit1 = WeaponKitsLoader.Instance.GetWeaponKit(unit.GeneratedUnit.WeaponKitId1);
					weaponKit2 = WeaponKitsLoader.Instance.GetWeaponKit(unit.GeneratedUnit.WeaponKitId2);
					weaponKit3 = WeaponKitsLoader.Instance.GetWeaponKit(unit.GeneratedUnit.WeaponKitId3);
				}
				
				AddWeaponKit(unit, weaponKit1);
				AddWeaponKit(unit, weaponKit2);
				AddWeaponKit(unit, weaponKit3);
			}

			// Weapon selection
			SHWeapon weapon = unit.GetWeapon(0);
			
			// Try to select second weapon on combibolter or even only weapon when secondary is not found.
			unit.SelectedWeapon = (weapon != null) && weapon.CombiBolter ? unit.GetSecondaryWeapon(0) : weapon;
			// Applies the current model's gains to the new unit's stats.
			unit.UpdateGains(Instance.Gains);
		}		
		
		/// <summary>
		/// Adds one item created from a kit. If the item is a weapon with a secondary weapon id,
		/// that secondary weapon is created and put inside the primary weapon's own container, not
		/// the unit's.
		/// </summary>
		private void AddWeaponKit(SHUnit unit, WeaponKit weaponKit)
		{
			if (weaponKit == null) return;
			
			var newItem = weaponKit.CreateItem();
			unit.Container.Add(newItem);
			// Refactor: IDs should be passed as enums not as strings.
			newItem.InitValues();
			
			var weapon = newItem as SHWeapon;
			if (weapon == null) return;
			
			if (!string.IsNullOrEmpty(weapon.SecondaryWeaponId))
			{
				var secondaryWeaponKit = WeaponKitsLoader.Instance.GetWeaponKit(weapon.SecondaryWeaponId);
				var secondaryWeapon = secondaryWeaponKit.CreateItem() as SHWeapon;
				secondaryWeapon.InitValues();
				newItem.Container.Add(secondaryWeapon);
			}
		}

		
		// The whole logic should be inverted:
		// GetRollTest should call an overload receiving the out argument and this should
		// be the real test, but it shouldn't use random, it should use UnityEngine.Random.Range
		// but with evtelio over the seed value to make the game deterministic.
		public static bool GetRollTestOld(int testValue, out int roll)
		{
			// Rolls 1 to 100 inclusive, because the int overload of Range excludes its upper
			// bound. The test passes when the roll exceeds testValue, so testValue 70 passes on 71
			// to 100, a 30% chance.
			roll = UnityEngine.Random.Range(1, 101);
			return roll > testValue;
		}

		/// <summary>
		/// Passes with probability testValue percent, using the combat's shared random source. For
		/// example, 30 becomes 0.3 and succeeds when NextDouble is below 0.3. A value of 0 or less
		/// never passes, and 100 or more always passes.
		/// </summary>
		public static bool GetRollTest(int testValue)
		{
			var percentage = testValue / 100.0;
			return ((Combat.Random.NextDouble() < percentage));
		}
		
		/// <summary>
		/// Marines always hit on the two intro tutorial levels only; other factions and other
		/// levels never do.
		/// </summary>
		public bool AlwaysHit(SHUnit thisUnit)
		{
			if (thisUnit.Faction != UnitFaction.Faction1)
			{
				return false;
			}

			return levelName == "Tutorial/Intro 1" || levelName == "Tutorial/Intro 2";
		}
		
		/// <summary>
		/// Records an object to create on a tile; a second call for the same tile replaces the
		/// first.
		/// </summary>
		public void AddObjectOnBoard(int tileId, string objectId)
		{
			objectsOnBoard[tileId] = objectId;
		}

		/// <summary>
		/// Returns false outside PlaceUnitsPhase. Otherwise it returns true when every marine still
		/// needing placement has a TileToDeploy. Faction2 units, objects, dead units, units already
		/// on the board, delayed squads and, in COOP, other players' units are skipped, so an empty
		/// set also returns true.
		/// </summary>
		public bool CheckAllMarinesPlaced()
		{
			if (!IsPhase<PlaceUnitsPhase>()) return false;
			foreach (SHUnit unit in units)
			{
				if (unit.Faction == UnitFaction.Faction2) continue;
				if (unit.ObjectUnit) continue;
				if (unit.IsDead()) continue;
				if (!unit.IsFree()) continue;
				if (unit.Squad.DelayedDeployMode) continue;
				if(CurrentGameType == GameType.NetworkCOOP && unit.OwnerId != turnController.GetCurrentPlayer().Id) continue;
				if (unit.TileToDeploy == null) return false;
			}
			return true;
		}
		
		public void SetPhase(IModelPhase phase)
		{
			this.phase = phase;
		}
		
		public bool IsPhase<T>() where T : IModelPhase
		{
			return phase is T;
		}
		
		public T GetPhase<T>() where T : class, IModelPhase
		{
			return phase as T;
		}
		
		/// <summary>
		/// Creates and stores a new T the first time a key is requested. If the key already holds a
		/// different AchievementData subtype, the as-cast returns null and the entry is kept.
		/// </summary>
		public T GetAchievementData<T>(string key) where T : AchievementData, new()
		{
			AchievementData achievementData;
			if (!achievementsData.TryGetValue(key, out achievementData))
			{
				achievementData = new T();
				achievementsData[key] = achievementData;
			}

			return achievementData as T;
		}

		public Dictionary<int, bool> GetTriggerLights()
		{
			return triggerLights;
		}
		
		public void SetTriggerLight(int triggerBoxId, bool turnedOn)
		{
			// triggerLights is saved with the model, so light states survive a load.
			triggerLights[triggerBoxId] = turnedOn;
		}
		
		/// <summary>
		/// These hide the base lookups to return this model's tile and unit subtypes; a base result
		/// of any other type comes back as null.
		/// </summary>
		public new SHTileModel GetTile(int tileId)
		{
			return base.GetTile(tileId) as SHTileModel;
		}
		
		public new SHTileModel GetTile(int i, int j)
		{
			return base.GetTile(i, j) as SHTileModel;
		}
		
		public SHTileModel GetTileInDirection(SHUnit selectedUnit, UnitDirections8 dir)
		{
			return base.GetTileInDirection(selectedUnit, dir) as SHTileModel; 
		}
		
		public new SHUnit GetUnit(int id)
		{
			return base.GetUnit(id) as SHUnit;
		}
		
		/// <summary>
		/// Searches game units first, then object units, and returns the first match. Faction1
		/// units added with an empty unique id all match an empty id.
		/// </summary>
		public SHUnit GetUnitByUniqueId(string id)
		{
			foreach (SHUnit unit in Units)
			{
				if (unit.UniqueId == id)
				{
					return unit;
				}
			}
			
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.UniqueId == id)
				{
					return unit;
				}
			}
			
			return null;
		}
		
		// We might try to avoid using this, though it also doesn't cause any harm (if the program was correct, anyway).
		public SHUnit GetUnitByClass(UnitClassID classID)
		{
			foreach (SHUnit unit in Units)
			{
				if (unit.ClassID == classID)
				{
					return unit;
				}
			}
			
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.ClassID == classID)
				{
					return unit;
				}
			}
			
			return null;
		}
		
		/// <summary>
		/// Game units come before object units in the result.
		/// </summary>
		public List<SHUnit> GetUnitsByClass(UnitClassID classID)
		{
			var list = new List<SHUnit>();
			
			foreach (SHUnit unit in Units)
			{
				if (unit.ClassID == classID)
				{
					list.Add(unit);
				}
			}
			
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.ClassID == classID)
				{
					list.Add(unit);
				}
			}
			
			return list;
		}

        public SHUnit GetUnitBySHID(UnitSHID id)
        {
			Debug.LW("Calling GetUnitBySHID: " + id + ". SHID is not guaranteed to be unique ! Consider using GetUnitByUniqueId, if it's not an object unit. If it's Intro, SoD, or MoP campaign, this message is ok.");

			foreach (SHUnit unit in Units)
            {
                if (unit.SHID == id)
                {
                    return unit;
                }
            }

            foreach (SHUnit unit in ObjectUnits)
            {
                if (unit.SHID == id)
                {
                    return unit;
                }
            }

            return null;
        }
		
		/// <summary>
		/// Only game units are searched, not object units.
		/// </summary>
		public SHUnit FindUnitWithItem(WeaponKitID item)
		{
			foreach (SHUnit unit in Units)
			{
				if (unit.GetItem(item.ToString()) != null)
				{
					return unit;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Returns false as soon as one living, still-free non-object unit of the player remains.
		/// Dead units and units already on the board pass.
		/// </summary>
		public bool AllUnitsPlacedForPlayer(Player player)
		{
			foreach (SHUnit unit in units)
			{
				if (unit.ObjectUnit) continue;
				if (unit.OwnerId != player.Id) continue;
				if (!unit.IsDead() && unit.IsFree())
				{
					return false;
				}
			}

			return true;
		}

		
		
		/// <summary>
		/// Like CheckAllMarinesPlaced without the phase and COOP owner checks: every free, living
		/// Faction1 game unit outside delayed squads must have a TileToDeploy.
		/// </summary>
		public bool AllTerminatorsDeployed()
		{
			foreach (SHUnit unit in units)
			{
				if (!unit.IsFree()) continue;
				if (unit.ObjectUnit) continue;
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (unit.Squad.DelayedDeployMode) continue;
				if (!unit.IsDead() && unit.TileToDeploy == null)
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Returns exactly the units AllTerminatorsDeployed would wait on.
		/// </summary>
		public List<SHUnit> GetUndeployedTerminators()
		{
			var list = new List<SHUnit>();
			foreach (SHUnit unit in units)
			{
				if (!unit.IsFree()) continue;
				if (unit.ObjectUnit) continue;
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (unit.Squad.DelayedDeployMode) continue;
				if (unit.IsDead()) continue;
				if (unit.TileToDeploy != null) continue;
				list.Add(unit);
			}
			
			return list;
		}
		
		/// <summary>
		/// True when an exited Faction1 unit carries the mission item with this id, or when an
		/// exited object unit's SHID name equals it. ObjectsExited counts the same matches instead
		/// of stopping at the first.
		/// </summary>
		public bool ObjectHasExited(string id)
		{
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (!unit.ExitedMap) continue;
				
				var item = unit.GetMissionItem();

				if (item != null && item.Id == id)
				{
					return true;
				}
			}
			
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.ExitedMap && unit.SHID.ToString() == id)
				{
					return true;
				}
			}

			return false;
		}
		
		public int ObjectsExited(string id)
		{
			int counter = 0;
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (!unit.ExitedMap) continue;

				var item = unit.GetMissionItem();
				
				if (item != null && item.Id == id)
				{
					counter++;
				}
			}
			
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.ExitedMap && unit.SHID.ToString() == id)
				{
					counter++;
				}
			}
			
			return counter;
		}

		/// <summary>
		/// Requires a Faction1 unit that both exited the map and holds an extracted sample.
		/// HasSample instead accepts any Faction1 unit with a sample for which IsReallyDead is
		/// false, exited or not.
		/// </summary>
		public bool SampleHasExited()
		{
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (!unit.ExitedMap) continue;
				if (!unit.ExtractedSample) continue;
				
				return true;
			}

			return false;
		}
		
		public bool HasSample()
		{
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (unit.IsReallyDead()) continue;
				if (!unit.ExtractedSample) continue;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Runs the action on every unit of the faction in the units collection, dead and unplaced
		/// units included; a null action does nothing.
		/// </summary>
		public void ForeachSHUnit(UnitFaction unitFaction, Action<SHUnit> action)
		{
			if (action == null)
			{
				return;
			}
			
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != unitFaction)
				{
					continue;
				}
				
				action.Invoke(unit);
			}
		}

		/// <summary>
		/// Runs the action on the mission item of each Faction1 unit still on the map whose item id
		/// matches; dead carriers are not excluded.
		/// </summary>
		public void ForeachUnitObjectItem(string id, Action<SHKit> action)
		{
			if (action == null)
			{
				return;
			}
			
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction1)
				{
					continue;
				}
				
				if (unit.ExitedMap)
				{
					continue;
				}

				var item = unit.GetMissionItem();
				
				if (item == null || item.Id != id)
				{
					continue;
				}
				
				action.Invoke(item);
			}
		}

		/// <summary>
		/// Visits only Faction1 object units that are on the board, alive, not exited and of the
		/// given SHID.
		/// </summary>
		public void ForeachObjectUnit(UnitSHID shId, Action<SHUnit> action)
		{
			if (action == null)
			{
				return;
			}
			
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.Faction != UnitFaction.Faction1)
				{
					continue;
				}
				
				if (unit.ExitedMap)
				{
					continue;
				}
				
				if (unit.IsFree())
				{
					continue;
				}
				
				if (unit.IsDead())
				{
					continue;
				}
				
				if (unit.SHID != shId)
				{
					continue;
				}
				
				action.Invoke(unit);
			}
		}
		
		/// <summary>
		/// Sums the delegate's result over non-object units of the faction, dead or alive. For
		/// example, a delegate returning 1 for unconscious units counts them. A null delegate gives
		/// 0.
		/// </summary>
		public int CountSHUnits(UnitFaction unitFaction, CountDelegate<SHUnit> countDelegate)
		{
			if (countDelegate == null)
			{
				return 0;
			}
			
			int count = 0;
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != unitFaction)
				{
					continue;
				}
				
				if (unit.ObjectUnit)
				{
					continue;
				}
				
				count += countDelegate.Invoke(unit);
			}
			
			return count;
		}
		
		/// <summary>
		/// Passes a text command to this model's command manager and returns its result.
		/// </summary>
		public bool ExecuteCommand(string command)
		{
			return commandManager.Execute(command);
		}
		
		/// <summary>
		/// Returns living non-blip units linked to the blip whose faction is not Faction1, placed
		/// or not. The next two methods split the Faction2 members of this set by IsFree.
		/// </summary>
		public List<SHUnit> GetAllUnitsForBlip(SHUnit blip)
		{
			var units = new List<SHUnit>();
			foreach (SHUnit unit in Units)
			{
				if ((unit.IsDead())
				    || (unit.Faction == UnitFaction.Faction1)
				    || (unit.ClassID == UnitClassID.Blip))
				{
					continue;
				}
				
				if (unit.BlipId != blip.Id) continue;
				units.Add(unit);
			}
			
			return units;
		}
		
		public List<SHUnit> GetUnplacedUnitsForBlip(SHUnit blip)
		{
			var units = new List<SHUnit>();
			foreach (SHUnit unit in Units)
			{
				if (unit.Faction != UnitFaction.Faction2)
				{
					continue;
				}
				
				if (unit.ClassID == UnitClassID.Blip) continue;
				if (unit.IsDead()) continue;
				if (!unit.IsFree()) continue;
				if (unit.BlipId != blip.Id) continue;
				units.Add(unit);
			}
			
			return units;
		}
		
		public List<SHUnit> GetPlacedUnitsForBlip(SHUnit blip)
		{
			var units = new List<SHUnit>();
			foreach (SHUnit unit in Units)
			{
				if (unit.Faction != UnitFaction.Faction2)
				{
					continue;
				}
				
				if (unit.ClassID == UnitClassID.Blip) continue;
				if (unit.IsDead()) continue;
				if (unit.IsFree()) continue;
				if (unit.BlipId != blip.Id) continue;
				units.Add(unit);
			}
			
			return units;
		}
		
		/// <summary>
		/// Unlinks and kills the blip's units that are still off the board and leaves the placed
		/// ones. BlipId is cleared before KillUnit runs.
		/// </summary>
		public void DetachUnitsForBlip(SHUnit blip)
		{
			foreach (SHUnit unit in Units)
			{
				if (unit.Faction != UnitFaction.Faction2)
				{
					continue;
				}
				
				if (unit.ClassID == UnitClassID.Blip) continue;
				if (unit.IsDead()) continue;
				if (!unit.IsFree()) continue;
				if (unit.BlipId != blip.Id) continue;
				unit.BlipId = -1;
				unit.KillUnit();
			}
		}
		
		/// <summary>
		/// Returns the first AI-controlled player, or null; GetHumanPlayer does the same for human
		/// players.
		/// </summary>
		public Player GetAIPlayer()
		{
			foreach (Player player in Combat.PlayerManager.Players)
			{
				if (player.Controller == UnitControllerType.AI)
				{
					return player;
				}
			}

			return null;
		}

		public Player GetHumanPlayer()
		{
			foreach (Player player in Combat.PlayerManager.Players)
			{
				if (player.Controller == UnitControllerType.Player)
				{
					return player;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first object unit with the CAT SHID; MoveCat moves this unit.
		/// </summary>
		public SHUnit GetCat()
		{
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.SHID == UnitSHID.CAT)
				{
					return unit;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first object unit with this object id that is off the board and has not
		/// exited.
		/// </summary>
		public SHUnit GetFreeObjectUnit(string objectId)
		{
			foreach (SHUnit unit in ObjectUnits)
			{
				if (unit.ObjectUnit && unit.GetObjectId() == objectId && unit.IsFree() && !unit.ExitedMap)
				{
					return unit;
				}
			}

			return null;
		}

		public void GameLogMessage(string message)
		{
			// gameLog is saved with the model.
			gameLog.Add(message);
		}

		/// <summary>
		/// Returns the entry tiles of lurk places that hold at least one unit.
		/// </summary>
		public ArrayList GetLurkTilesWithUnits()
		{
			var list = new ArrayList();
			foreach (LurkPlace lurkPlace in this.GenestealerData.LurkPlaces.Values)
			{
				if (lurkPlace.Units.Count > 0)
				{
					list.Add(lurkPlace.EntryPoint);
				}
			}
				
			return list;
		}
		
		public ArrayList GetAvailableLurkPlacesTiles()
		{
			var list = new ArrayList();
			foreach (LurkPlace lurkPlace in this.GenestealerData.LurkPlaces.Values)
			{
				if (!lurkPlace.IsAvailableToPlace())
				{
					continue;
				}

				list.Add(lurkPlace.EntryPoint);
			}
			
			return list;
		}
		
		/// <summary>
		/// Fills the cache from the scene's objectives key on first use. If the localized text is
		/// empty, it is fetched again on every call.
		/// </summary>
		public string GetObjectivesListString()
		{
			if (string.IsNullOrEmpty(objectivesListString))
			{
				objectivesListString = Localizer.GetText(SceneManager.Instance.Info.ObjectivesListKey);
			}
			
			return objectivesListString;
		}

		public void SetObjectivesListString(string key)
		{
			objectivesListString = Localizer.GetText(key);
		}

		/// <summary>
		/// Returns living Faction2 blips that are on the board; free blips are left out.
		/// </summary>
		public ArrayList GetAliveBlips()
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.ClassID != UnitClassID.Blip) continue;
				if (unit.IsDead()) continue;
				if (unit.IsFree()) continue;
				if (unit.Faction != UnitFaction.Faction2) continue;
				list.Add(unit);
			}

			return list;
		}

		/// <summary>
		/// Returns living, in-play, non-object units of the faction outside delayed squads, placed
		/// or not. Units without a squad pass the squad check.
		/// </summary>
		public ArrayList GetAliveGameUnits(UnitFaction faction)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.IsDead()) continue;
				if (unit.Faction != faction) continue;
				if (unit.ObjectUnit) continue;
				if (unit.IsOutOfPlay()) continue;
				if (unit.Squad != null && unit.Squad.DelayedDeployMode) continue;
				list.Add(unit);
			}
			
			return list;
		}
		
		/// <summary>
		/// Same as GetAliveGameUnits, except that free Faction1 units are dropped; free units of
		/// other factions are kept.
		/// </summary>
		public ArrayList GetAlivePlayingGameUnits(UnitFaction faction)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.IsDead()) continue;
				if (unit.Faction != faction) continue;
				if (unit.IsFree() && unit.Faction == UnitFaction.Faction1) continue;
				if (unit.ObjectUnit) continue;
				if (unit.IsOutOfPlay()) continue;
				if (unit.Squad != null && unit.Squad.DelayedDeployMode) continue;
				list.Add(unit);
			}
			
			return list;
		}
		
		/// <summary>
		/// Returns false if any living, in-play, non-object unit of the faction outside delayed
		/// squads is still free. Otherwise it returns true, including when the faction has no such
		/// units.
		/// </summary>
		public bool GetGameUnitsDeployed(UnitFaction faction)
		{
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != faction) continue;
				if (unit.IsDead()) continue;
				if (unit.ObjectUnit) continue;
				if (unit.IsOutOfPlay()) continue;
				if (unit.Squad != null && unit.Squad.DelayedDeployMode) continue;
				if (!unit.IsFree())
				{
					continue;
				}

				return false;
			}

			return true;
		}
		
		/// <summary>
		/// Returns living, conscious, on-board, non-object units of the faction outside delayed
		/// squads.
		/// </summary>
		public ArrayList GetAliveConsciousGameUnits(UnitFaction faction)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.IsDead()) continue;
				if (unit.Unconscious) continue;
				if (unit.IsFree()) continue;
				if (unit.Faction != faction) continue;
				if (unit.ObjectUnit) continue;
				if (unit.Squad != null && unit.Squad.DelayedDeployMode) continue;
				list.Add(unit);
			}
			
			return list;
		}
		
		/// <summary>
		/// Returns dead units that did not exit the map, so exited units never appear among the
		/// dead.
		/// </summary>
		public ArrayList GetDeadGameUnits(UnitFaction faction)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != faction) continue;
				if (unit.ObjectUnit) continue;
				if (unit.Squad != null && unit.Squad.DelayedDeployMode) continue;
				if (unit.IsDead() && !unit.ExitedMap)
				{
					list.Add(unit);
				}
			}
			
			return list;
		}
		
		/// <summary>
		/// Returns every unit that exited, of any faction, dead or alive.
		/// </summary>
		public List<SHUnit> GetExitUnits()
		{
			var list = new List<SHUnit>();
			foreach (SHUnit unit in units)
			{
				if (unit.ExitedMap)
				{
					list.Add(unit);
				}
			}
			return list;
		}
		
		public List<SHUnit> GetRevivedUnits()
		{
			var list = new List<SHUnit>();
			foreach (SHUnit unit in units)
			{
				if ((unit.Faction == UnitFaction.Faction1) && unit.Revived)
				{
					list.Add(unit);
				}
			}
			
			return list;
		}
		
		/// <summary>
		/// Includes dead units; GetGameAliveUnitsByPlayer below drops them and delayed squads.
		/// </summary>
		public ArrayList GetGameUnitsByPlayer(Player pl)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.OwnerId != pl.Id) continue;
				if (unit.ObjectUnit) continue;
				list.Add(unit);
			}
			
			return list;
		}
		
		public ArrayList GetGameAliveUnitsByPlayer(Player pl)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.OwnerId != pl.Id) continue;
				if (unit.ObjectUnit) continue;
				if (unit.IsDead()) continue;
				if (unit.Squad != null && unit.Squad.DelayedDeployMode) continue;
				list.Add(unit);
			}
			
			return list;
		}
		
		public ArrayList GetGameUnitsByFaction(UnitFaction faction)
		{
			var list = new ArrayList();
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != faction) continue;
				if (unit.ObjectUnit) continue;
				list.Add(unit);
			}

			return list;
		}

		/// <summary>
		/// Returns non-object units of the faction except living free ones, so dead units are
		/// included even when free.
		/// </summary>
		public List<SHUnit> GetDeployedUnitsByFaction(UnitFaction faction)
		{
			var list = new List<SHUnit>();
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != faction) continue;
				if (unit.ObjectUnit) continue;
				if (unit.IsFree() && !unit.IsDead())
				{
					continue;
				}

				list.Add(unit);
			}

			return list;
		}

		/// <summary>
		/// Returns living, on-board, non-object units. Unlike GetAliveGameUnits, it does not check
		/// delayed squads or out-of-play units, but it drops free ones.
		/// </summary>
		public List<SHUnit> GetAliveSHUnitsForFaction(UnitFaction faction)
		{
			var list = new List<SHUnit>();
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != faction)
				{
					continue;
				}

				if (unit.ObjectUnit)
				{
					continue;
				}

				if (unit.IsDead()) continue;
				if (unit.IsFree()) continue;
				list.Add(unit);
			}

			return list;
		}

		/// <summary>
		/// Returns the current player if human; otherwise the first human player, or null when
		/// every player is AI.
		/// </summary>
		public Player GetCurrentOrNonAIPlayer()
		{
			var player = Combat.TurnController.GetCurrentPlayer();
			if (player.Controller == UnitControllerType.Player)
			{
				return player;
			}

			foreach (var p in Combat.PlayerManager.Players)
			{
				if (p.Controller == UnitControllerType.Player)
				{
					return p;
				}
			}

			return null;
		}

		/// <summary>
		/// Scans every grid tile and keeps those carrying at least one metadata object of type T.
		/// The grid must be loaded.
		/// </summary>
		public List<SHTileModel> GetTilesWithMetaObject<T>() where T : BaseTileMetadata
		{
			var tiles = new List<SHTileModel>();

			foreach (SHTileModel tile in grid.Tiles)
			{
				List<T> objects = tile.Meta.FindMetaObjects<T>();
				if (objects.Count > 0)
				{
					tiles.Add(tile);
				}
			}
			
			return tiles;
		}

		/// <summary>
		/// Returns the first level object with this ClientID. GetDoorByClientId also returns null
		/// when that object is not a door.
		/// </summary>
		public LevelObject GetLevelObjectByClientId(string id)
		{
			foreach (var levelObject in LevelObjects.Values)
			{
				if (levelObject.ClientID == id)
				{
					return levelObject;
				}
			}

			return null;
		}

		public SHDoor GetDoorByClientId(string id)
		{
			return GetLevelObjectByClientId(id) as SHDoor;
		}
		
		
		/// <summary>
		/// Returns the tiles still to be discovered: tiles of undiscovered doors that sit on the
		/// grid (TileId -1 means no tile) plus entry tiles of undiscovered lurk places.
		/// </summary>
		public List<SHTileModel> GetAllUndiscoveredTiles()
		{
			var tiles = new List<SHTileModel>();

			foreach (var levelObject in LevelObjects.Values)
			{
				var door = levelObject as SHDoor;
				if (door == null) continue;
				if (door.TileId == -1) continue;
				if (door.Discovered) continue;
				tiles.Add(door.Tile);
			}
			
			foreach (LurkPlace lurkPlace in Instance.GenestealerData.LurkPlaces.Values)
			{
				if (lurkPlace.Discovered)
				{
					continue;
				}
				tiles.Add(lurkPlace.EntryPoint);
			}

			return tiles;
		}
		
		/// <summary>
		/// Marks the tile's door and any lurk place entered from it as discovered. It works through
		/// Instance, so it changes the current model.
		/// </summary>
		public static void DiscoverTile(SHTileModel tile)
		{
			var door = tile.GetDoor();
			if (door != null) door.Discovered = true;
			
			var lurkPlace = Instance.GetLurkPlaceByEntry(tile);
			if (lurkPlace != null) lurkPlace.Discovered = true;
		}
		
		public LurkPlace GetLurkPlaceByEntry(SHTileModel entryPoint)
		{
			foreach (LurkPlace lurkPlace in Instance.GenestealerData.LurkPlaces.Values)
			{
				if (lurkPlace.EntryPoint == entryPoint)
				{
					return lurkPlace;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Allows one fire wall per mission: a second call logs an error and keeps the first.
		/// MissionPhaseEnds advances it each round.
		/// </summary>
		public void SpawnFireWall(UnitDirections dir, int period)
		{
			if (fireWall != null)
			{
				Debug.LogError("FireWall already exists !");
				return;
			}
			
			fireWall = new FireWallObject(dir, period);
		}
		
		/// <summary>
		/// Collects empty tiles where the squad may deploy. A zone is used only if it is enabled,
		/// lists the squad, is not an occupied one-unit zone, passes the one-squad rule, and
		/// matches the unit's DeployZone when it has one. Tiles under placed TeleportDeployOther
		/// objects are added when they are empty, game tiles, placeable and not air ducts.
		/// </summary>
		public List<SHTileModel> GetMarineSpawnPoints(Squad squad, SHUnit unit)
		{
			List<SHTileModel> list = new List<SHTileModel>();

			bool allPlaced = squad.AreAllUnitsPlaced();
			foreach (var zone in DeployZones)
			{
				if (!zone.Enabled)
				{
					continue;
				}
				
				if (!zone.HasSquad(squad))
				{
					continue;
				}

				if (zone.OneUnitOnly && zone.IsOccupied())
				{
					continue;
				}

				// A one-squad zone is refused when another squad is in it, or when it is still
				// empty while this squad already holds another enabled one-squad zone. This keeps
				// a squad within a single such zone.
				if (zone.OneSquadOnly && 
				    (zone.HasOtherSquad(squad) || (!zone.IsOccupied() && ExistOneSquadZonesOccupiedBySquad(squad))))
				{
					continue;
				}

				// Passing null as the unit, as CheckReinforcements does, skips the per-unit zone
				// check.
				if (unit != null && unit.DeployZone != string.Empty && unit.DeployZone != zone.Name)
				{
					continue;
				}

				foreach (SHTileModel tile in zone.Tiles)
				{
					if (!tile.IsEmpty())
					{
						continue;
					}
					
					// If we haven't placed all our squad yet, we don't mind walking over an encumbering tile.
					if ((tile.UnitToDeploy == null) && (allPlaced))
					{
						continue;
					}
					
					if (!list.Contains(tile))
					{
						list.Add(tile);
					}
				}
			}

			foreach (SHUnit objectUnit in objectUnits)
			{
				if (objectUnit.IsFree() || objectUnit.SHID != UnitSHID.TeleportDeployOther)
				{
					continue;
				}
				
				var tile = objectUnit.SafeTile;
				if (!tile.IsEmpty() || !tile.IsGame || !tile.CanPlaceUnit() || tile.IsAirDuct)
				{
					continue;
				}
				
				list.Add(tile);
			}
			
			return list;
		}
		
		/// <summary>
		/// Returns the first zone that passes the same zone checks as GetMarineSpawnPoints, without
		/// looking at tiles; null if none does.
		/// </summary>
		public DeployZoneEntity GetDeployZoneForSquad(Squad squad, SHUnit unit)
		{
			foreach (var zone in DeployZones)
			{
				if (!zone.Enabled)
				{
					continue;
				}
				
				if (!zone.HasSquad(squad))
				{
					continue;
				}
				
				if (zone.OneUnitOnly && zone.IsOccupied())
				{
					continue;
				}
				
				if (zone.OneSquadOnly && 
				    (zone.HasOtherSquad(squad) || (!zone.IsOccupied() && ExistOneSquadZonesOccupiedBySquad(squad))))
				{
					continue;
				}

				if (unit != null && unit.DeployZone != string.Empty && unit.DeployZone != zone.Name)
				{
					continue;
				}

				return zone;
			}

			return null;
		}
		
		public DeployZoneEntity GetDeployZoneForTile(SHTileModel tile)
		{
			foreach (var zone in DeployZones)
			{
				if (zone.Tiles.Contains(tile))
				{
					return zone;
				}
			}

			return null;
		}

		/// <summary>
		/// Runs before each resolved action, and unit selection changes nothing. Other actions
		/// reset free turns and shots, reveal genestealers when marines move or turn, and clear
		/// turnJustStarted. Unless the action is a turn hand-over, it also stops extraction,
		/// cancels overwatch, resets sustained fire and switches the active genestealer.
		/// </summary>
		public override void BeforeAction()
		{
			bool selectUnitAction = Combat.ActionResolver.CurrentAction is SelectUnitAction;
			if (selectUnitAction)
			{
				return;
			}
			
			SHUnit unit = Combat.ActionResolver.CurrentAction.Unit as SHUnit;
			UnitFaction unitFaction = unit != null ? unit.Faction : UnitFaction.None;
			bool turnAction = Combat.ActionResolver.CurrentAction is TurnUnitAction;
			bool moveAction = Combat.ActionResolver.CurrentAction is SHMoveAction;
			ActivateItemAction activateAction = Combat.ActionResolver.CurrentAction as ActivateItemAction;
			
			// Normal actions get free ap reset (if not a move or turn action... that will be done at the end).
			// Also get free shot reset (if auto-reset turn is off).
			if (!turnAction && !moveAction && unit != null)
			{
				unit.ResetFreeTurn();
				if (activateAction == null && unit.Faction == UnitFaction.Faction1)
				{
					unit.ResetFreeShot();
				}
			}
			
			// Taking a move or turn action reveals all hidden genestealer units in the LoS.
			if (unitFaction == UnitFaction.Faction1)
			{
				if (turnAction || moveAction)
				{
					CheckInvoluntaryHiddenGSRevealing();
				}
			}
			
			turnJustStarted = false;
			// A turn hand-over stops here, so it neither stops extraction nor cancels overwatch.
			bool nextTurnAction = Combat.ActionResolver.CurrentAction is NextTurnAction;
			if (nextTurnAction)
			{
				return;
			}
			
			// Acts on the turn controller's current unit, not on the acting unit. Any further
			// action while that marine is extracting stops the extraction.
			CheckStopExtraction();
			
			bool unjamAction = Combat.ActionResolver.CurrentAction is UnjamAction;
			bool overwatchAction = Combat.ActionResolver.CurrentAction is OverwatchAction;
			bool reloadAction = Combat.ActionResolver.CurrentAction is ReloadAction;

			
			// Overwatch removal.
			if (!reloadAction && !unjamAction && !overwatchAction && unit != null && unit.OverwatchMode)
			{
				// Acting with anything other than reload, unjam or overwatch ends overwatch and
				// gives back its AP cost.
				unit.ResetOverwatch(false);
				unit.AddAP(GameConstants.OverwatchAPCost);
			}
			
			// Reset of sustained fire.
			if ((activateAction == null) || ((activateAction.GetUnitItemAsWeapon() != null) && (activateAction.GetUnitItemAsWeapon().Range == 1)))
			{
				// The outer check passes for any non-activation action and for activations of
				// range-1 weapons. Within it, only a living marine's move resets sustained fire on
				// every weapon, and only when the unit does not keep sustained fire permanently.
				if (unit != null && !unit.IsDead() && (unit.Faction == UnitFaction.Faction1))
				{
					if (moveAction && !unit.PermanentSustainedFire)
					{
						foreach (SHUnitItem item in unit.GetItems<SHUnitItem>())
						{
							SHWeapon weapon = item as SHWeapon;
							if (weapon == null)
							{
								continue;
							}
	
							weapon.ResetSustainedFire();
						}
					}
				}
			}
			
			// For human-controlled genestealers, each action outside stack blip placement, blip
			// reveal and cheat placement makes the acting unit the only one active this turn. AI
			// units are left alone.
			if (unit != null && unit.Faction == UnitFaction.Faction2)
			{
				if (unit.Controller == UnitControllerType.AI)
				{
					return;
				}
				
				bool placeUnitAction = Combat.ActionResolver.CurrentAction is PlaceUnitAction;
				bool placeBlipsFromStackPhase = placeUnitAction && Instance.IsPhase<PlaceBlipsFromStackPhase>();
				bool blipRevealPhase = Instance.IsPhase<BlipRevealPhase>();
				bool blipRevealAction = Combat.ActionResolver.CurrentAction is BlipRevealAction;
				bool cheatPlaceUnitAction = Combat.ActionResolver.CurrentAction is CheatPlaceUnitAction;
				if (!placeBlipsFromStackPhase && !blipRevealAction && !blipRevealPhase && !cheatPlaceUnitAction)
				{
					CheckGenestealerActivation(unit);
				}
			}
		}
		
		/// <summary>
		/// Runs after each resolved action. Object logic and after-action triggers run first, then
		/// the blip stack refill and the end of blip placement when no blips remain. Then come
		/// weapon upkeep for the side whose turn it is and a new genestealer revealing check.
		/// </summary>
		public override void AfterAction()
		{
			// Iterates object units backwards; only placed, living units with logic get the
			// callback.
			for (int i = objectUnits.Count - 1; i >= 0; i--)
			{
				SHUnit unit = objectUnits[i] as SHUnit;
				if (unit == null)
				{
					continue;
				}
				
				if (unit.IsFree())
				{
					continue;
				}
				
				if (unit.IsDead())
				{
					continue;
				}
				
				if (!unit.ObjectUnit)
				{
					continue;
				}
				
				if(unit.LogicObject != null)
				{
					unit.LogicObject.AfterAction();
				}
			}
			
			Manager.MissionControlManager.ExecuteTrigger(TriggerType.OnAfterAction);
			
			if (genestealerData.BlipStack.Count == 0 && genestealerData.RefillStack)
			{
				genestealerData.RegenerateStack();
			}
			
			// Placing blips from the stack ends once no blip is available, and play returns to
			// GamePhase.
			var placeBlipsFromStackPhase = GetPhase<PlaceBlipsFromStackPhase>();
			if (placeBlipsFromStackPhase != null && genestealerData.GetAvailableBlipsCount() == 0)
			{
				Instance.SetPhase(new GamePhase());
			}
			
			UnitFaction currentFaction = SHTurnController.Instance.GetCurrentPlayer().Faction;
			bool selectUnitAction = Combat.ActionResolver.CurrentAction is SelectUnitAction;
			var moveAction = Combat.ActionResolver.CurrentAction as SHMoveAction;
			// During the genestealer turn, every action except selections and moves gives marines
			// an auto-unjam attempt; false marks it as not caused by movement.
			if (currentFaction == UnitFaction.Faction2
			    && !selectUnitAction
			    && moveAction == null)
			{
				TryAutoUnjam(false);
			}
			
			bool activateAction = Combat.ActionResolver.CurrentAction is ActivateItemAction;
			bool overwatchAction = Combat.ActionResolver.CurrentAction is OverwatchAction;
			bool cheatPlaceUnitAction = Combat.ActionResolver.CurrentAction is CheatPlaceUnitAction;
			bool unjamAction = Combat.ActionResolver.CurrentAction is UnjamAction;
			
			// Cooling happens on the marine turn in GamePhase, after actions other than overwatch,
			// cheat placement, activation, selection, unjam or attacking moves. These actions cool
			// the current unit's overheated weapons.
			if (!overwatchAction && !cheatPlaceUnitAction && !activateAction
			    && !selectUnitAction && !unjamAction)
			{
				if (moveAction == null || !moveAction.HasAttack())
				{
					if (currentFaction == UnitFaction.Faction1
					    && IsPhase<GamePhase>())
					{
						SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
						if (currentUnit != null)
						{
							// Non-move actions count as 1 AP. Cooling is AP × (int)(base ×
							// HeatDecreasePercent), where the base is 20 for an assault cannon and
							// 2 otherwise. For example, a 2 AP move with a factor of 1.5 cools a
							// normal weapon by 2 × (int)(2 × 1.5) = 6.
							int neededAP = moveAction != null ? moveAction.GetNeededAP() : 1;
							List<SHWeapon> weapons = currentUnit.GetOverheatWeapons();
							foreach (SHWeapon weapon in weapons)
							{
								int heatDecrease = WeaponKitHelper.IsAssaultCannon(weapon.Id) ? 20 : 2;
								heatDecrease = (int)(heatDecrease * currentUnit.HeatDecreasePercent);
								weapon.DecreaseHeat(neededAP * heatDecrease);
							}
						}
					}
				}
			}

			// In the genestealer turn, item activations and attacking moves are followed by a new
			// check on hidden genestealers.
			if (currentFaction == UnitFaction.Faction2)
			{
				if (activateAction || (moveAction != null && moveAction.HasAttack()))
				{
					CheckInvoluntaryHiddenGSRevealing();
				}
			}
		}

		/// <summary>
		/// Clears SelectedOnTurn on every non-object unit.
		/// </summary>
		public void ResetSelectedUnits()
		{
			foreach (SHUnit unit in units)
			{
				if (unit.ObjectUnit)
				{
					continue;
				}
				
				unit.SelectedOnTurn = false;
			}
		}
		
		/// <summary>
		/// Forwards a shot to the zone that contains the tile; tiles outside any zone are ignored.
		/// </summary>
		public void TrackShot(SHWeapon weapon, SHTileModel tile)
		{
			var zone = tile.GetZone<ZoneEntity>();
			if (zone != null)
			{
				zone.TrackShot(weapon);
				zone.TrackHeavyShot(weapon, tile);
			}
		}
		
		// This checks whether visible genestealers revealed blips in an involuntary way
		public bool CheckInvoluntaryRevealing()
		{
			// Checks each non-dormant blip on the board. A blip whose tile the marines can see is
			// revealed at once through a nested BlipRevealAction. Returns true if any blip was
			// revealed.
			bool sth = false;
			var blips = GetAliveBlips();
			if (blips.Count == 0)
			{
				return sth;
			}
			
			foreach (SHUnit blip in blips)
			{
				if (blip.Dormant)
				{
					continue;
				}
				
				if (ActionHelper.Instance.InMarinesLoS(new List<SHTileModel>{blip.SafeTile}))
				{
					var blipRevealAction = new BlipRevealAction(blip, false);
					blipRevealAction.ExecuteNested();
					sth = true;
				}
			}
			
			return sth;
		}
		
		/// <summary>
		/// Raises the visibility of placed, living, non-dormant Faction2 units that are Hidden or
		/// Noted: in marine line of sight they become Visible, otherwise within marine perception
		/// they become Noted. Nothing is lowered here, and only a change to Visible makes it return
		/// true.
		/// </summary>
		public bool CheckInvoluntaryHiddenGSRevealing()
		{
			bool sth = false;
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction2)
				{
					continue;
				}
				
				if (unit.Visibility != UnitVisibility.Hidden && unit.Visibility != UnitVisibility.Noted)
				{
					continue;
				}
				
				if (unit.IsDead() || unit.IsFree())
				{
					continue;
				}
				
				if(unit.Dormant)
				{
					continue;
				}
				
				if (ActionHelper.Instance.InMarinesLoS(new List<SHTileModel>{unit.SafeTile}))
				{
					unit.Visibility = UnitVisibility.Visible;
					sth = true;
				}
				else if (ActionHelper.InMarinesPerception(unit.SafeTile))
				{
					unit.Visibility = UnitVisibility.Noted; 
				}
			}

			return sth;
		}
		
		public override void OnNextPlayerTurn(Player oldPlayer, Player newPlayer, bool forced)
		{
			// A genestealer brought out of its lurk zone and not yet confirmed stays on its entry tile: the
			// turn's end confirms it (as PlaceUnitAction's confirm does), so the next player plays in the game phase.
			// A genestealer turn ended with blips still to place ends their placement as its last blip does
			// (PlaceUnitAction.GSToZonesPlace: the mission's starting placement also starts the mission turns); the blips
			// not placed stay in the stack. A placement set for the genestealers' coming turn (TerminatorsDeployFinished) stays.
			PlaceBlipsFromStackPhase placeBlips = oldPlayer.Faction == UnitFaction.Faction2 ? GetPhase<PlaceBlipsFromStackPhase>() : null;
			if (placeBlips != null && placeBlips.Start)
			{
				SHTurnController.Instance.MissionTurn = Combat.PlayerManager.Players.Count;
			}
			if (IsPhase<EnterFromLurkZonePhase>() || placeBlips != null)
			{
				SetPhase(new GamePhase());
			}
			
			// A real change of player after the mission turns have started sends the turn-ended
			// achievement message.
			if ((oldPlayer != newPlayer) && (SHTurnController.Instance.TurnsCount >= SHTurnController.Instance.MissionTurn))
			{
				AchievementsHelper.SendTurnEndedMessage();
			}
			
			// Once the mission turns have started, a marine turn first closes the previous round.
			// Outside COOP this happens when marines already had a turn; in COOP, only for the
			// first marine player after the genestealers, and only that player starts a marine
			// turn.
			if (newPlayer.Faction == UnitFaction.Faction1
			    && SHTurnController.Instance.TurnsCount >= SHTurnController.Instance.MissionTurn)
			{
				if (SHTurnController.Instance.TurnsCount >= SHTurnController.Instance.MissionTurn)
				{
					if ((CurrentGameType != GameType.NetworkCOOP && marinesHadTurn) || 
					    (CurrentGameType == GameType.NetworkCOOP && genestealersTurn))
					{
						MissionPhaseEnds();
					}
				}

				// If the round end just opened reinforcement placement, the marine turn start is
				// skipped.
				if (!IsPhase<PlaceUnitsPhase>())
				{
					if (CurrentGameType != GameType.NetworkCOOP || genestealersTurn)
					{
						MarinesTurnStarts();
					}
				}
			}
			else if (newPlayer.Faction == UnitFaction.Faction2 
			         && SHTurnController.Instance.TurnsCount >= SHTurnController.Instance.MissionTurn)
			{
				GSTurnStarts();
			}
			else if (newPlayer.Faction == UnitFaction.Faction2)
			{
				GSCommonPrepare();
			}
		}

		/// <summary>
		/// Logs the turn, sets the turn flags and advances CurrentTurn on every call. Command
		/// points regenerate only for the first marine turn after the genestealers. It then counts
		/// down sample extraction and fires the marine turn-start triggers.
		/// </summary>
		public void MarinesTurnStarts()
		{
			Instance.GameLogMessage("[00ff00]" + Localizer.GetText("GAME_TEXT_SHMODEL_TERMINATORTURN") + "[-]");
			marinesHadTurn = true;
			turnJustStarted = true;
			if (genestealersTurn)
			{
				marinesFirstTurn = true;
			}
			else
			{
				marinesFirstTurn = false;
			}
			
			genestealersTurn = false;
			
			SHTurnController.Instance.CurrentTurn++;
			if (marinesFirstTurn)
			{
				GenerateCommandPoints();
			}

			HandleExtractionCounters();
			
			Manager.MissionControlManager.ExecuteTrigger(TriggerType.OnSpaceMarineTurnStart);
		}

		/// <summary>
		/// Turn-start triggers run before the dormant-unit rolls and blip preparation.
		/// </summary>
		public void GSTurnStarts()
		{
			genestealersTurn = true;
			Instance.GameLogMessage("[00ff00]" + Localizer.GetText("GAME_TEXT_SHMODEL_GENESTEALERTURN") + "[-]");
			Manager.MissionControlManager.ExecuteTrigger(TriggerType.OnTyranidTurnStart);
			CheckDormantUnits();
			GSCommonPrepare();
		}

		/// <summary>
		/// Counts blips by their capacity, other living genestealers as one each, and each stack
		/// entry as one. For example, blips of capacity 3 and 2, one genestealer and 4 stack
		/// entries give 3 + 2 + 1 + 4 = 10.
		/// </summary>
		public int GetGenestealersLeft()
		{
			int count = 0;
			var ggUnits = GetAliveGameUnits(UnitFaction.Faction2);
			foreach (SHUnit unit in ggUnits)
			{
				if (unit.ClassID == UnitClassID.Blip)
				{
					count += unit.BlipCapacity;
				}
				else
				{
					count++;
				}
			}

			int stackCount = genestealerData.BlipStack.Count;
			return count + stackCount;
		}

        public Dictionary<int,int> ObjectiveXP
        {
            get
            {
                return ObjectiveXp;
            }
        }

        /// <summary>
        /// Only units recorded by ApplyMissionEndStats (Faction1 units with campaign data) have an
        /// entry; other units make the dictionary lookup throw.
        /// </summary>
        public EndMissionUnitStatsData GetEndMissionUnitData(SHUnit shUnit)
        {
            return EndMissionUnitStats[shUnit];
        }

        /// <summary>
        /// Keys are objective numbers, or -1 for the award given when no objective was completed.
        /// </summary>
        public int GetObjectiveXp(int index)
        {
            return ObjectiveXp[index];
        }

        // Index -1 is for xp when no objective was completed
        public void ApplyMissionEndStats(bool victory)
        {
            this.EndMissionUnitStats = new Dictionary<SHUnit, EndMissionUnitStatsData>();
            this.ObjectiveXp = new Dictionary<int, int>();

            //Xp Buff
            float xpMultiplier=1.0f;
            // An unused XP buff sets the multiplier to 1 + bonus / 100, so 25 gives 1.25. When
            // several exist, the last one in the list wins instead of adding up. Gains are not
            // marked as used here.
            foreach (Gain gain in gains)
            {
                if (gain.GainType == GainType.XPBuff)
                {
                    XPBuff xpbuff = gain.GainBuff as XPBuff;
                    if ((xpbuff != null) && (!gain.Used))
                    {
                        xpMultiplier = 1.0f + ((float) xpbuff.XPBonus / 100.0f);
                    }
                }
            }

            // Only Faction1 units with campaign data are tracked. Really dead units get no XP;
            // units still free and not exited (timed out) get objective XP only; all others, alive
            // or exited, get both.
            List<SHUnit> sh_units = new List<SHUnit>();
            foreach (SHUnit unit in this.units)
            {
                if ((unit.GeneratedUnit != null) && (unit.Faction == UnitFaction.Faction1))
                {
                    sh_units.Add(unit);
                    EndMissionUnitStatsData unitdata = new EndMissionUnitStatsData();
                    EndMissionUnitStats.Add(unit, unitdata);
                    unitdata.Unit = unit;
                    unitdata.XpBefore = unit.GeneratedUnit.Experience;
                    unitdata.LvlBefore = unit.GeneratedUnit.Level;
                    unitdata.MaxLvlBefore = unit.GeneratedUnit.MaxLevel;
                    unitdata.Rank = unit.GeneratedUnit.Rank;

                    if (unit.IsReallyDead()) //Really dead
                    {
                        unitdata.receivesObjectiveXP = false;
                        unitdata.receivesCombatXP = false;
                    }
                    else if ((!unit.ExitedMap)&&(unit.IsFree())) //Timed out
                    {
                        unitdata.receivesObjectiveXP = true;
                        unitdata.receivesCombatXP = false;
                    }
                    else // Alive or Retreated
                    {
                        unitdata.receivesObjectiveXP = true;
                        unitdata.receivesCombatXP = true;
                    }

                }
            }

            foreach (SHUnit unit in sh_units)
            {
                EndMissionUnitStatsData unitdata = EndMissionUnitStats[unit];

                // Kill totals are recorded for every tracked unit, but combat XP is granted only
                // on victory. It is kill XP times the multiplier, truncated: 90 × 1.25 gives 112.
                int killsTotal = unit.KillCount;
                unitdata.KillsTotal = killsTotal;
                if(!unitdata.receivesCombatXP)
                {
                    continue;
                }

                //Assign XP to units
                if (victory)
                {
                    int combatxp = (int)(unit.GetKillTypeTotalXp() * xpMultiplier);
                    unit.GeneratedUnit.Experience += combatxp;

                    unitdata.KillsXp = combatxp;
                }
            }

            if (victory)
            {
                // Objective
                int objectiveXp = Mathf.RoundToInt(100.0f * xpMultiplier);
				// In the tutorial we tune the xp gain to achieve a granular level up.
				if (WorldModel.Instance.TutorialOn)
				{
					objectiveXp = 10;
				}
				
                // Each completed objective gives round(100 × multiplier) to every unit eligible
                // for objective XP (125 with a 1.25 buff), or a flat 10 in the tutorial. With no
                // completed objective, one award is recorded under -1, so a victory always yields
                // at least one award.
                int objectiveCompletedCount = 0;
                foreach (ObjectiveData objectiveData in ObjectivesList.Instance.ObjectiveDataList)
                {
                    if (objectiveData.Completed)
                    {
                        objectiveCompletedCount++;
                        ObjectiveXp.Add(objectiveData.Number, objectiveXp);
                        foreach (SHUnit unit in sh_units)
                        {
                            EndMissionUnitStatsData unitdata = EndMissionUnitStats[unit];
                            if (!unitdata.receivesObjectiveXP)
                            {
                                continue;
                            }
                            unit.GeneratedUnit.Experience += objectiveXp;
                            unitdata.ObjectiveXp.Add(objectiveData.Number, objectiveXp); 
                        }
                    }
                }

                //No Objective completed
                if (objectiveCompletedCount == 0)
                {
                    ObjectiveXp.Add(-1, objectiveXp);
                    foreach (SHUnit unit in sh_units)
                    {
                        EndMissionUnitStatsData unitdata = EndMissionUnitStats[unit];
                        if (!unitdata.receivesObjectiveXP)
                        {
                            continue;
                        }
                        unit.GeneratedUnit.Experience += objectiveXp;
                        unitdata.ObjectiveXp.Add(-1, objectiveXp); 
                    }
                }

                //Gains collected
                if ((this.foundGains != null) && (this.gains != null) && (this.foundGains.Count > 0))
                {
                    // Found gains join the persistent gain list only on victory.
                    this.gains.AddRange(this.foundGains);
                }
            }
			
			// a network game's squad is the match's own: nothing goes back to the world model
			if (Combat.CombatType == CombatTypes.Multiplayer)
				return;

			//Apply Character back to World.Units (effect that sh_units is a reference)
			int squadIndex = 0;
			// The layout row is the campaign's InGameSquadIndex, or the endless squad index in
			// Endless mode, when exactly one squad is active; otherwise rows count up from 0.
			// ActiveSquads is read by loop number, so the squad ids here are expected to run from
			// 0 to count - 1.
			int squadCount = Instance.ActiveSquads.Count;
			if (squadCount == 1)
			{
				if (CurrentGameMode == GameMode.Normal)
				{
					squadIndex = WorldModel.Instance.CurrentCampaign.InGameSquadIndex;
				}
				else
				{
					squadIndex = WorldModel.Instance.EndlessModeSquadIndex;
				}
			}
			
			for (int squadId = 0; squadId < squadCount; squadId++)
			{
				int squadSize = Instance.ActiveSquads[squadId].Units.Count;
				for (int i=0; i < squadSize; i++)
				{
					SHUnit squadCharacter = Instance.ActiveSquads[squadId].Units[i];
					if(squadCharacter == null)
					{
						Debug.LW("Somethings wrong here!");
						continue;
					}
					// A really dead marine is kept on Easy (revived) and replaced on other
					// difficulties: at the same level on Normal, by a new rookie on Hard and
					// Impossible, and on Custom by the reinforcement type stored in the world
					// model.
					if(squadCharacter.IsReallyDead())
					{
						GameDifficultyReinforcementsType reinforcementsLevel = GameDifficultyReinforcementsType.ReviveTroops;
						
						if(CurrentGameDifficulty == GameDifficulty.Easy)
						{
							reinforcementsLevel = GameDifficultyReinforcementsType.ReviveTroops;
						}
						else if(CurrentGameDifficulty == GameDifficulty.Normal)
						{
							reinforcementsLevel = GameDifficultyReinforcementsType.SameLevelTroops;
						}
						else if(CurrentGameDifficulty == GameDifficulty.Hard ||
						        CurrentGameDifficulty == GameDifficulty.Impossible)
						{
							reinforcementsLevel = GameDifficultyReinforcementsType.RookieTroops;
						}
						else if(CurrentGameDifficulty == GameDifficulty.Custom)
						{
							reinforcementsLevel = WorldModel.Instance.GameDifficultyReinforcementsType;
						}
						
						if(reinforcementsLevel == GameDifficultyReinforcementsType.ReviveTroops)
						{
							continue;
						}
						
						if(reinforcementsLevel == GameDifficultyReinforcementsType.SameLevelTroops ||
						   reinforcementsLevel == GameDifficultyReinforcementsType.MinusOneLevelTroops)
						{
							// The replacement is a new campaign unit of the same SHID and world
							// chapter, taking the fallen unit's place in the world unit list and
							// in its layout slot. MinusOneLevelTroops lowers the level by one but
							// not below 1: level 4 becomes 3 and level 1 stays 1.
							int level = squadCharacter.GeneratedUnit.Level;
							if(reinforcementsLevel == GameDifficultyReinforcementsType.MinusOneLevelTroops)
							{
								level = Math.Max(1,level - 1);
							}
							
							EndMissionUnitStatsData unitdata = EndMissionUnitStats[squadCharacter];
							WorldModel.Instance.Units.Remove(squadCharacter.GeneratedUnit);
							
							GeneratedUnit generatedUnit = new GeneratedUnit(UnitsLoader.Instance.PlayerUnits[squadCharacter.GeneratedUnit.PlayerUnit.SHID], WorldModel.Instance.Chapter);
							generatedUnit.SetLevel(level);
							WorldModel.Instance.AddUnit(generatedUnit);
							WorldModel.Instance.SquadLayout.Set(squadIndex, i, generatedUnit);
							unitdata.ReplacedWith = generatedUnit;
							
						}
						else if(reinforcementsLevel == GameDifficultyReinforcementsType.RookieTroops)
						{
							// Rookie replacements keep the new unit's starting level, because
							// SetLevel is not called.
							EndMissionUnitStatsData unitdata = EndMissionUnitStats[squadCharacter];
							WorldModel.Instance.Units.Remove(squadCharacter.GeneratedUnit);
							
							GeneratedUnit generatedUnit = new GeneratedUnit(UnitsLoader.Instance.PlayerUnits[squadCharacter.GeneratedUnit.PlayerUnit.SHID], WorldModel.Instance.Chapter);
							WorldModel.Instance.AddUnit(generatedUnit);
							WorldModel.Instance.SquadLayout.Set(squadIndex, i, generatedUnit);
							unitdata.ReplacedWith = generatedUnit;
						}
					}
				}
				squadIndex++;
			}
        }

		// Remove gains that have been taken advantage of
		public void RemoveUsedGains()
		{
			// Only used XP and combat buffs are removed; other gain types stay even when used.
			gains.RemoveAll(delegate(Gain gain)
			{
				return (gain.GainType == GainType.XPBuff) && gain.Used;
			});
			gains.RemoveAll(delegate(Gain gain)
			{
				return (gain.GainType == GainType.CombatBuff) && gain.Used;
			});
		}

        // Obviously this is better than changing XpBuff or CombatBuff directly (since it'll allow us to do Undo actions)
		public void AddGain(Gain gain)
		{
			// foundGains move into gains only when ApplyMissionEndStats runs with a victory.
			foundGains.Add(gain);
		}
		
		/// <summary>
		/// Deactivates every other living unit of the faction that is active for the turn, then
		/// activates the given unit, so at most one stays active.
		/// </summary>
		private void CheckGenestealerActivation(SHUnit currentUnit)
		{
			foreach (SHUnit unit in GetAliveGameUnits(currentUnit.Faction))
			{
				if (unit == currentUnit)
				{
					continue;
				}
				
				if (unit.ActiveForTurn)
				{
					unit.DeactivateForTurn();
				}
			}

			currentUnit.ActivateForTurn();
		}

		/// <summary>
		/// At each round end, a placed cat makes a nested move to a random tile chosen from
		/// GetCatMoveTiles. With no such tile, it stays put.
		/// </summary>
		private void MoveCat()
		{
			SHUnit unit = GetCat();
			if (unit == null)
			{
				return;
			}
			
			if (unit.IsFree())
			{
				return;
			}
			
			List<SHTileModel> availableTiles = GetCatMoveTiles(unit);
			if (availableTiles.Count == 0)
			{
				return;
			}
			
			SHTileModel targetTile = availableTiles[Combat.Random.Next(availableTiles.Count)];
			var shMoveAction = new SHMoveAction(unit, targetTile, TurnType.None);
			shMoveAction.ExecuteNested();
		}
		
		// It will move per squares from far ends (or the farthest ends) from unit LoS.
		private List<SHTileModel> GetCatMoveTiles(SHUnit cat)
		{
			// Searches the tiles reachable with the cat's AP from its tile and facing, drops its
			// own tile, and keeps the tiles whose path node has the highest AP value. For example,
			// nodes at 1, 3 and 3 give the two tiles at 3; with nothing else reachable, the list
			// is empty.
			Dictionary<int, GamePathNode> tiles;
			PathHelper.Instance.SearchForTiles(cat.SafeTile, cat, cat.AP, cat.Direction, false, null, out tiles);
			var mostNodes = new List<GamePathNode>();
			int maxAP = int.MinValue;
			foreach (GamePathNode node in tiles.Values)
			{
				if (node.Tile == cat.SafeTile)
				{
					continue;
				}
				
				if (node.AP > maxAP)
				{
					maxAP = node.AP;
				}
				
				mostNodes.Add(node);
			}

			var preferredTiles = new List<SHTileModel>();
			foreach (var node in mostNodes)
			{
				if (node.AP == maxAP)
				{
					preferredTiles.Add(node.Tile);
				}
			}

			return preferredTiles;
		}
		
		/// <summary>
		/// True if the squad is already in any enabled one-squad zone.
		/// </summary>
		private bool ExistOneSquadZonesOccupiedBySquad(Squad squad)
		{
			foreach (var zone in DeployZones)
			{
				if (!zone.Enabled)
				{
					continue;
				}
				
				if (!zone.OneSquadOnly)
				{
					continue;
				}
				
				if (!zone.HasThisSquad(squad))
				{
					continue;
				}
				
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Runs at the start of each genestealer mission turn. Frozen units are skipped. Dormant
		/// units flagged AttackWake always wake; others wake on a d6 roll of 6 (Next(1, 7) yields 1
		/// to 6), a 1 in 6 chance each.
		/// </summary>
		private void CheckDormantUnits()
		{
			int wokenCount = 0;
			int wokenAttackCount = 0;
			foreach (SHUnit unit in GetAliveGameUnits(UnitFaction.Faction2))
			{
				if (unit.Frozen)
				{
					continue;
				}

				if (!unit.Dormant) continue;
				if (unit.AttackWake)
				{
					unit.SetWake();
					wokenAttackCount++;
					continue;
				}
				
				int diceRoll = Combat.Random.Next(1, 7);
				if (diceRoll == 6)
				{
					unit.SetWake();
					wokenCount++;
				}
			}

			if (wokenCount > 0)
			{
				GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHMODEL_DORMANT_AWAKEN"), wokenCount.ToString()));
			}

			if (wokenAttackCount > 0)
			{
				GameLogMessage(string.Format(Localizer.GetText("GAME_TEXT_SHMODEL_DORMANT_AWAKEN_ATTACK"), wokenAttackCount.ToString()));
			}
			
			// Dormant hidden units attacking after wake up have to reveal themselves.
			if (wokenCount > 0 || wokenAttackCount > 0)
			{
				// First, check involuntary revealing for hidden units that are visible before taking the attack.
				CheckInvoluntaryRevealing();
				
				// Now check involuntary revealing for hidden units.
				CheckInvoluntaryHiddenGSRevealing();
				
				Combat.ActionResolver.ResultEvents.Add(new UnitsAwakenedEvent(wokenCount, wokenAttackCount));
				SHTurnController.Instance.SelectUnit();
			}
		}
		
		/// <summary>
		/// Never true during deployment. True only when every Faction1 unit is dead and none of
		/// them exited the map, so any living or exited unit keeps the marines in the game. A
		/// mission with no Faction1 units counts as all dead.
		/// </summary>
		private bool CheckAllMarinesDead()
		{
			if (!UnitsPlaced) return false;
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction1) continue;
				if (!unit.IsDead()) return false; 
				if (unit.ExitedMap) return false;
			}

			return true;
		}

		/// <summary>
		/// Can only be true once deployment is over, stack refilling is off, the mission ends on
		/// genestealer death, and the stack can no longer supply blips (it is empty, or BlipsGame
		/// is not positive). Even then, any living Faction2 unit prevents the win, with two
		/// exceptions: a free non-blip unit outside any lurk place whose blip is missing, dead or
		/// unable to enter from its lurk place, and a unit in a lurk place it cannot enter from.
		/// </summary>
		private bool CheckAllGenestealersDead()
		{
			if (!UnitsPlaced) return false;
			if (genestealerData.RefillStack) return false;
			if (!genestealerData.GameOverByGSDead) return false;
			if (genestealerData.BlipStack.Count > 0 && genestealerData.BlipsGame > 0) return false;
			
			foreach (SHUnit unit in units)
			{
				if (unit.Faction != UnitFaction.Faction2) continue;
				
				if (!unit.IsDead())
				{
					if (unit.IsFree() && unit.ClassID != UnitClassID.Blip && unit.LurkPlace == null)
					{
						var blip = GetUnit(unit.BlipId);
						if (blip == null || blip.IsDead() || (blip.LurkPlace != null && !blip.LurkPlace.IsAvailableToEnterFrom(blip)))
						{
							continue;
						}
					}
					
					if (unit.LurkPlace != null && !unit.LurkPlace.IsAvailableToEnterFrom(unit))
					{
						continue;
					}
					return false;
				}
			}

			return true;
		}

        /// <summary>
        /// Ends the mission: the player whose network id matches revokedId loses and the opposite
        /// faction wins.
        /// </summary>
        public void ApplyRevokedState(int revokedId)
        {
			this.State = CombatState.Finished;
            this.revoked = true;
            Player p = Combat.PlayerManager.GetPlayerByNetworkId(revokedId.ToString(CultureInfo.InvariantCulture));
            Player opposite = Combat.PlayerManager.GetPlayerByFaction(GetOppositeFaction(p.Faction));
            Combat.PlayerManager.SetPlayerWon(opposite);
            Combat.PlayerManager.SetPlayerLost(p);
        }

		private void CheckGameOverBySMDead()
		{
			// Even a genestealer win is stored as CombatState.Finished; the winner is recorded on
			// the player manager.
			bool v = CheckAllMarinesDead();
			if (v)
			{
				State = CombatState.Finished;
				Combat.PlayerManager.SetPlayerWon(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2));
				Combat.PlayerManager.SetPlayerLost(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1));
			}
		}

		private void CheckGameOverByGSDead()
		{
			bool v = CheckAllGenestealersDead();
			if (v)
			{
				State = CombatState.Finished;
				Combat.PlayerManager.SetPlayerWon(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1));
				Combat.PlayerManager.SetPlayerLost(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2));
			}
		}

		/// <summary>
		/// Runs its checks in order, each only while the state is still Game: all marines dead
		/// (genestealers win), all genestealers dead (marines win), then script win states. If both
		/// sides are wiped out in one action, the genestealers win. The early return means messages
		/// are sent once, by the call that ends the game.
		/// </summary>
		protected override void CheckGameOver()
		{
			if (Combat.State != CombatState.Game)
			{
				return;
			}

			CheckGameOverBySMDead();

			if (Combat.State == CombatState.Game)
			{
				CheckGameOverByGSDead();
			}
			
			if (Combat.State == CombatState.Game)
			{
				CheckTriggersFinishConditions();
			}
			
			if (Combat.State == CombatState.Draw || Combat.State == CombatState.Finished)
			{
				SendGameOverMessages();
			}
		}

		/// <summary>
		/// Turns a mission control win state into a finished game with the matching winner and
		/// loser; any other win state changes nothing.
		/// </summary>
		private void CheckTriggersFinishConditions()
		{
			if (Manager.MissionControlManager.GameWinState == MissionControlManager.GameWinStates.SpaceMarines)
			{
				Debug.Log(DebugChannels.GameState, "SM won (trigger)");
				
				State = CombatState.Finished;
				Combat.PlayerManager.SetPlayerWon(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1));
				Combat.PlayerManager.SetPlayerLost(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2));
			}
			else if (Manager.MissionControlManager.GameWinState == MissionControlManager.GameWinStates.Tyranids)
			{
				Debug.Log(DebugChannels.GameState, "GS won (trigger)");
				
				State = CombatState.Finished;
				Combat.PlayerManager.SetPlayerWon(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction2));
				Combat.PlayerManager.SetPlayerLost(Combat.PlayerManager.GetPlayerByFaction(UnitFaction.Faction1));
			}
		}
		
		/// <summary>
		/// Always sends the mission-finished achievement message, then a draw message or a win or
		/// loss stats message, chosen by the winner's faction and by single or multiplayer combat.
		/// A marine win in Endless mode first computes the endless score. A finished game must have
		/// a winner.
		/// </summary>
		private void SendGameOverMessages()
		{
			AchievementsHelper.SendMissionFinishedMessage();

			if (Combat.State == CombatState.Draw)
			{
				MessageBroker.Instance.SendMessage(SystemQueues.StatMessages, this, StatMessages.MissionDraw);
			}
			else if (Combat.State == CombatState.Finished)
			{
				Player winner = Combat.PlayerManager.GetWinner();
				if (winner.Faction == UnitFaction.Faction1)
				{
					if (CurrentGameMode == GameMode.Endless)
					{
						EndlessModel.CalculateMissionScore();
					}
					if (Combat.CombatType == CombatTypes.Single)
					{
						MessageBroker.Instance.SendMessage(SystemQueues.StatMessages, this, StatMessages.MissionWon, winner);
					}
					else
					{
						MessageBroker.Instance.SendMessage(SystemQueues.StatMessages, this, StatMessages.MultiplayerMissionWon, winner);
					}
				}
				else
				{
					if (Combat.CombatType == CombatTypes.Single)
					{
						MessageBroker.Instance.SendMessage(SystemQueues.StatMessages, this, StatMessages.MissionLost, winner);
					}
					else
					{
						MessageBroker.Instance.SendMessage(SystemQueues.StatMessages, this, StatMessages.MultiplayerMissionLost, winner);
					}
				}
			}
		}
		
		/// <summary>
		/// At each marine turn start, lowers the extraction counter of every placed, living,
		/// conscious marine that is extracting.
		/// </summary>
		private void HandleExtractionCounters()
		{
			foreach (SHUnit unit in units)
			{
				if (unit.IsFree() || unit.IsDead() || !unit.Conscious || unit.ObjectUnit || unit.Faction != UnitFaction.Faction1 || !unit.ExtractingSample)
				{
					continue;
				}
				
				unit.DecreaseExtractionCounter();
			}
		}
		
		/// <summary>
		/// At each round end, starts extraction for placed, living, conscious marines that can
		/// extract, have not started or finished, and stand on an extraction-zone tile.
		/// </summary>
		private void CheckStartExtraction()
		{
			foreach (SHUnit unit in units)
			{
				if (unit.IsFree() || unit.IsDead() || !unit.Conscious || unit.ObjectUnit || unit.Faction != UnitFaction.Faction1 || !unit.CanExtractSample() || unit.ExtractingSample || unit.ExtractedSample)
				{
					continue;
				}
				
				if (!unit.SafeTile.IsExtractionZone())
				{
					continue;
				}

				unit.StartExtraction();
			}
		}
		
		/// <summary>
		/// Stops extraction for the current unit only, and only if it is a placed, living,
		/// conscious marine that is extracting.
		/// </summary>
		private void CheckStopExtraction()
		{
			var currentUnit = SHTurnController.Instance.GetCurrentUnit();
			if (currentUnit == null)
			{
				return;
			}
			
			if (currentUnit.IsFree() || currentUnit.IsDead() || !currentUnit.Conscious || currentUnit.ObjectUnit || currentUnit.Faction != UnitFaction.Faction1 || !currentUnit.ExtractingSample)
			{
				return;
			}
			
			currentUnit.StopExtraction();
		}
		
		/// <summary>
		/// End-of-round work, run from OnNextPlayerTurn before a marine turn. It resets the timer,
		/// moves the cat, advances the fire wall and clears one-round effects, burning tiles and
		/// force barriers. It then refreshes tile state objects, counts down dead genestealer
		/// removal, reveals what marines now see, starts extractions and fires the turns-end
		/// triggers. Reinforcements are rolled last and may open a placement phase.
		/// </summary>
		private void MissionPhaseEnds()
		{
			turnTimer = timerValue;

			MoveCat();
			if (fireWall != null)
			{
				FireWall.OnMissionPhaseEnds();
			}
			ClearOneTurnModifiers();
			ClearAffectedTiles();
			GameManager.Instance.UpdateTileStateObjects();
			ClearDeadGS();

			// We need to check for involuntary revealing too in the marines turn.
			// Involuntary revealing is marine->visible->hidden genestealer check.
			CheckInvoluntaryRevealing();
			CheckInvoluntaryHiddenGSRevealing();
			
			CheckStartExtraction();
			
			Manager.MissionControlManager.ExecuteTrigger(TriggerType.OnTurnsEnd);
			CheckReinforcements();
		}
		
		private void GSCommonPrepare()
		{
			// Discard all blips that are waiting for placement.
			this.GenestealerData.ClearMustLurkBlips();
			
			// Get max allowed count from lurk places, which can change depending on the entryPoints.
			int lurkSpace = this.GenestealerData.GetRemainingLurkSpace();
			int spawn = this.GenestealerData.GetSpawn();
			// Blips placed this turn are limited by the smallest of available blips, lurk space
			// and spawn: 5, 2 and 3 give 2. When lurking is disabled, the 3 - 2 = 1 blip short of
			// the spawn is drawn from the stack and discarded.
			int availLimit = Mathf.Min(genestealerData.GetAvailableBlipsCount(), Mathf.Min(lurkSpace, spawn));

			turnJustStarted = true;

			if (!genestealerData.EnabledLurking && availLimit < spawn)
			{
				// Remove blips that weren't placed on LPs and left over from the spawn.
				int howMuch = spawn - availLimit;
				DiscardBlipsFromStack(howMuch);
			}

			// Blip placement opens only when some blips can be placed and no placement is already
			// running; the AI is prepared either way.
			if (availLimit > 0 && !Instance.IsPhase<PlaceBlipsFromStackPhase>())
			{
				SetPhase(new PlaceBlipsFromStackPhase(false, availLimit));
			}
			
			GameAIManager.Instance.AITurnPrepare();
		}

		/// <summary>
		/// Regenerates command points for every unit that GetAliveUnitsForFaction returns for
		/// Faction1.
		/// </summary>
		private void GenerateCommandPoints()
		{
			ArrayList spacemarines = GetAliveUnitsForFaction(UnitFaction.Faction1);
			foreach (SHUnit unit in spacemarines)
			{
				unit.RegenerateCP();
			}
		}

		/// <summary>
		/// Only the first delayed squad is considered each round. It needs at least as many spawn
		/// points as units. A d6 of 1 or 2 then delays it (1 in 3); 3 to 6 brings it in, takes it
		/// out of delayed mode and starts a PlaceUnitsPhase limited to that squad.
		/// </summary>
		private void CheckReinforcements()
		{
			Squad squad = GetDelayedSquad();
			if (squad == null)
			{
				return;
			}
			
			var spawnPoints = GetMarineSpawnPoints(squad, null);
			if (spawnPoints.Count < squad.Units.Count)
			{
				gameLog.Add(Localizer.GetText("GAME_TEXT_SHMODEL_REINFORCEMENTS_NOPOSITIONS"));
				return;
			}

			var diceRoll = Combat.Random.Next(1, 7);
			if (diceRoll < 3)
			{
				gameLog.Add(Localizer.GetText("GAME_TEXT_SHMODEL_REINFORCEMENTS_DELAYED"));
				return;
			}
			
			Combat.ActionResolver.ResultEvents.Add(new ReinforcementArrivedEvent(squad.Id));
			gameLog.Add(Localizer.GetText("GAME_TEXT_SHMODEL_REINFORCEMENTS_ARRIVES"));
			squad.DelayedDeployMode = false;
			var phase = new PlaceUnitsPhase(squad);
			phase.ThisSquadOnly = true;
			SetPhase(phase);
			
			AchievementsHelper.SendReinforcementMessage();
		}
		
		private Squad GetDelayedSquad()
		{
			foreach (var squad in squads)
			{
				if (squad.DelayedDeployMode)
				{
					return squad;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Clears one-round effects from every unit. Overheat, auto-unjam, free shot and psi power
		/// reset only for living marines, and frozen genestealers are unfrozen.
		/// </summary>
		private void ClearOneTurnModifiers()
		{
			foreach (SHUnit unit in units)
			{
				unit.ClearMagicShield();
				unit.ClearOneTurnModifiedStats();
				unit.SkipTurn = false;
				unit.ResetHook();
				unit.ResetActiveForTurn();
				
				if (!unit.IsDead() && unit.Faction == UnitFaction.Faction1)
				{
					unit.ResetOverheat();
					unit.ResetAutoUnjam();
					unit.ResetFreeShot();
					unit.PsiPowerUsed = false;
				}

				if (unit.Faction == UnitFaction.Faction2 && unit.Frozen)
				{
					unit.SetUnfrozen();
				}
			}
		}
		
		// Returns true if some weapon gets unjammed.
		public bool TryAutoUnjam(bool movement)
		{
			// Every living marine gets an attempt, even after one has succeeded; the result is
			// true if any attempt succeeded.
			bool wu = false;
			
			foreach (SHUnit unit in units)
			{
				if (unit.IsDead() || unit.Faction != UnitFaction.Faction1)
				{
					continue;
				}
				
				if (unit.TryAutoUnjam(movement))
				{
					wu = true;
				}
			}
			
			return wu;
		}
		
		/// <summary>
		/// With lurking disabled, empties every lurk place; with lurking enabled, does nothing.
		/// </summary>
		private void DiscardLurkingBlips()
		{
			if (genestealerData.EnabledLurking)
			{
				return;
			}
			
			foreach (LurkPlace lurkPlace in genestealerData.LurkPlaces.Values)
			{
				lurkPlace.RemoveAll();
			}
		}
		
		/// <summary>
		/// Draws count blips off the stack and drops them, refilling an empty stack first when
		/// refilling is on.
		/// </summary>
		private void DiscardBlipsFromStack(int count)
		{
			for (int i = count; i > 0; i--)
			{
				if (genestealerData.BlipStack.Count == 0 && genestealerData.RefillStack)
				{
					genestealerData.RegenerateStack();
				}
				
				genestealerData.GetBlipFromStack();
			}
		}
		
		/// <summary>
		/// Burning stops on every tile except zone flame and zone electricity, which stay. Force
		/// barriers are removed at each round end.
		/// </summary>
		private void ClearAffectedTiles()
		{
			foreach (SHTileModel tile in grid.Tiles)
			{
				if (tile.Flamed
				    && tile.FlameType != FlameType.ZoneElectricity
				    && tile.FlameType != FlameType.ZoneFlame)
				{
					tile.ClearFlamedState();
				}
				
				// Only force barriers at the moment.
				var fb = tile.GetLevelObject<ForceBarrier>();
				if (fb != null)
				{
					tile.RemoveLevelObject(fb);
				}
			}
		}
		
		private void ClearDeadGS()
		{
			// Works through a copy of the dead unit manager list. Each dead non-object
			// genestealer's countdown drops by one per round, and its manager destroys the unit at
			// 0 or below, so a countdown of 2 removes it at the second round end.
			var uManagers = new List<UnitManager>(GameManager.Instance.DeadUnitManagers);
			foreach (var uManager in uManagers)
			{
				var unit = uManager.Unit;
				if (unit == null)
				{
					continue;
				}
				if (unit.Faction != UnitFaction.Faction2)
				{
					continue;
				}
				
				// Blips are handled elsewhere.
				if (!unit.IsDead() || unit.ObjectUnit)
				{
					continue;
				}
				
				uManager.TurnsToDestruction--;
				if (uManager.TurnsToDestruction <= 0)
				{
					uManager.DestroyUnit();
				}
			}
		}
		
		#endregion //methods
	}
}
