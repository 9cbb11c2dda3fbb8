/*
 * Runs the client side of a networked turn-based match through a finite state machine, exchanging
 * serialized model snapshots with a SmartFox server. JoinRoom connects to the lobby room,
 * HandleJoinedRoom asks the server for the match's game room and joins it, and LoadGame builds the
 * model and starts play. Each view refresh calls ViewUpdated, which routes by MP state: the first
 * refresh uploads the initial state or fetches the stored one, and later refreshes send the local
 * action, replay a received one, confirm a replay or reach CheckStatePoint. CheckStatePoint is the
 * hub that decides whether this client acts, polls for the other side's state or finishes. Server
 * callbacks check the expected state through AssertState before applying transitions, and Update
 * drives a heartbeat timer and a state-polling retry timer.
 */
namespace EvteLio.SpaceHulk.Multiplayer
{
	using System.Collections;
	using GarroTix.Core;
	using GarroTix.NetworkedCombatSystem;
	using GarroTix.NetworkedCombatSystem.Model;	
	using Sfs2X.Entities;
	using Sfs2X.Entities.Data;
	using Sfs2X.Core;
	using Sfs2X.Util;
	using dk.evtelio.sh.data;
	using EvteLio.SpaceHulk;
	using EvteLio.SpaceHulk.GUI;
	using EvteLio.SpaceHulk.Serialization;

	public class MPGameManager
	{
		public static readonly int AINetworkId = -666;
		/// <summary>
		/// Seconds between UserAcknowledge heartbeats; SendAcknowledge compares it against
		/// accumulated UnityEngine.Time.deltaTime.
		/// </summary>
		public static readonly float acknowledgePeriod = 4;
		/// <summary>
		/// Request names passed to SFSManager; the server's answer to each comes back through the
		/// callback given with it.
		/// </summary>
		public static readonly string RequestGameRoom = "RequestGameRoom";
        public static readonly string SendInitialState = "SendInitialState";
        public static readonly string SendState = "SendState";
        public static readonly string RequestState = "RequestState";
        public static readonly string ConfirmState = "ConfirmState";
		public static readonly string SendFinish = "SendFinish";
		public static readonly string SendFinishOnline = "SendFinishOnline";
		/// <summary>
		/// Seconds to wait before polling again after the server answers RequestState with an empty
		/// update.
		/// </summary>
		private static readonly float stateRequestTimeout = 3.0f;

		/// <summary>
		/// Resolves through MultiplayerManager's Game property, so this class keeps no static
		/// instance of its own.
		/// </summary>
		public static MPGameManager Instance { get { return MultiplayerManager.Instance.Game; } }
		public delegate void GameRoomJoinedDelegate();
		public event GameRoomJoinedDelegate GameRoomJoined;

		private FiniteStateMachine stateMachine;
		private GameData gameData;
		/// <summary>
		/// Id of the last action state received; FinishedReplay echoes it back to the server as
		/// stateId in ConfirmState.
		/// </summary>
		private int stateId = -1;
		private ChatManager chat = new ChatManager();
		/// <summary>
		/// Enabled only after an empty state update; while enabled and in RequestingState, Update
		/// counts stateRequestTimer down and then polls again.
		/// </summary>
		private bool stateRequestTimerEnabled;
		private float stateRequestTimer;
		private string host = string.Empty;
		private int port = -1;
		/// <summary>
		/// Action snapshot held from ApplyReceivedState until PerformReplay applies it.
		/// </summary>
		private ByteArray actionState;
		/// <summary>
		/// Makes sure the turn notification shows at most once between LoadGame and ExitGame.
		/// </summary>
		private bool stateReceived;
		/// <summary>
		/// Set by LoadGame and cleared only by StopAcknowledge; while set, Update sends heartbeats
		/// even when the MP state is None.
		/// </summary>
		private bool sendingAcknowledge;
		private float acknowledgeTimer;
		/// <summary>
		/// False from LoadGame until the server answers the initial upload or a state request, or
		/// until a regular view update arrives.
		/// </summary>
		private bool updateAllowed;
		
		public bool UpdateAllowed 
		{ 
			get
			{
				return updateAllowed; 
			} 
		}
		
		public MPGameManager()
		{
			InitStates();
		}

		private void InitStates()
		{
			// Transition table. Opening upload: None, WaitingInitialState, CheckState. Local turn:
			// CheckState, WaitingUserAction, SendingUserAction, CheckState. Remote turn:
			// CheckState, RequestingState, CheckState, then Replaying, Replayed and back to
			// CheckState. Resuming a match starts with None to RequestingState.
			stateMachine = new FiniteStateMachine();
			stateMachine.AddStates(typeof(MPGameStates));
			stateMachine.AddStateTransition(MPGameStates.None, MPGameStates.WaitingInitialState, MPGameTransitions.SendInitialState);			
			stateMachine.AddStateTransition(MPGameStates.None, MPGameStates.RequestingState, MPGameTransitions.ContinueGame);			
			stateMachine.AddStateTransition(MPGameStates.WaitingInitialState, MPGameStates.CheckState, MPGameTransitions.ReceivedInitialState);						
			stateMachine.AddStateTransition(MPGameStates.CheckState, MPGameStates.WaitingUserAction, MPGameTransitions.UserActionMode);						
			stateMachine.AddStateTransition(MPGameStates.WaitingUserAction, MPGameStates.SendingUserAction, MPGameTransitions.SendUserAction);
			stateMachine.AddStateTransition(MPGameStates.SendingUserAction, MPGameStates.CheckState, MPGameTransitions.ActionAccepted);
			stateMachine.AddStateTransition(MPGameStates.CheckState, MPGameStates.RequestingState, MPGameTransitions.RequestState);
			stateMachine.AddStateTransition(MPGameStates.RequestingState, MPGameStates.CheckState, MPGameTransitions.ReceivedState);
			stateMachine.AddStateTransition(MPGameStates.CheckState, MPGameStates.Replaying, MPGameTransitions.StartReplay); 
			stateMachine.AddStateTransition(MPGameStates.Replaying, MPGameStates.Replayed, MPGameTransitions.ReplayDone);
			stateMachine.AddStateTransition(MPGameStates.Replayed, MPGameStates.CheckState, MPGameTransitions.ConfirmReplay);
			stateMachine.AddStateTransition(MPGameStates.CheckState, MPGameStates.None, MPGameTransitions.FinishGame);
			stateMachine.AddStateTransition(MPGameStates.WaitingUserAction, MPGameStates.FinishingOnine, MPGameTransitions.FinishGameOnline);
			stateMachine.AddStateTransition(MPGameStates.FinishingOnine, MPGameStates.CheckState, MPGameTransitions.FinishGameOnlineComplete);
		}
		
		private void SendGameRoomRequest()
		{
			// Request Game data first and then proceed with room.
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			
			// The callback runs when the server answers; joining the returned room calls
			// HandleJoinedRoom again, this time with a room that is not the lobby.
			SFSManager.Instance.SendAssured(RequestGameRoom, input, data => 
			{
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				
				string roomName = data.GetUtfString("roomName");
				Debug.Log(Debug.Category.Multiplayer, "Trying to join game room: " + roomName);
				SFSManager.Instance.JoinRoom(roomName);
			});
		}

		private void AddGameInfo(ISFSObject input)
		{
			// gameUUID identifies the match in every request built by this class.
			input.PutUtfString("gameUUID", gameData.UUID);
		}
		
		private void AddMetaInfo(ISFSObject input)
		{
			// During play the current turn is sent with winner and loser set to -1; once finished
			// or drawn the turn is -1 and the result ids are filled. Any other combat state logs
			// an error and adds no keys at all.
			if(Combat.State == CombatState.Game)
			{
				input.PutInt("currentTurnId", DataHelper.ParseInt(SHTurnController.Instance.GetCurrentPlayer().NetworkId));
				input.PutInt("winnerId", -1);
				input.PutInt("loserId", -1);
			}
			else if(Combat.State == CombatState.Finished || Combat.State == CombatState.Draw) 
			{
				input.PutInt("currentTurnId", -1);
				input.PutInt("winnerId", DataHelper.ParseInt(Combat.PlayerManager.GetWinner().NetworkId));				
				input.PutInt("loserId", DataHelper.ParseInt(Combat.PlayerManager.GetLoser().NetworkId));				
			}
			else
			{
				Debug.LogError("Called AddMetaInfo in wrong Combat.State: " + Combat.State);
				return;
			}
			
			ISFSArray deadUnitPlayerIds = new SFSArray();

			// Only in co-op are human marine players with no living units listed;
			// otherwise the array is sent empty.
			if (SHModel.Instance.CurrentGameType == GameType.NetworkCOOP) {
				foreach (Player player in Combat.PlayerManager.Players) {
					if (player.Controller != UnitControllerType.Player || player.Faction != UnitFaction.Faction1) {
						continue;
					}

					Squad squad = SHModel.Instance.GetSquadForPlayer(player);
					if (squad.GetAliveUnits().Count == 0)
					{
						deadUnitPlayerIds.AddInt(int.Parse(player.NetworkId));
					}
				}
			}

			input.PutSFSArray("deadPlayerIds", deadUnitPlayerIds);
		}

		private bool AssertState(MPGameStates state)
		{
			// Used by server callbacks to drop late responses once the game was left or the MP
			// state has moved on. Local steps instead treat a false result as a network error.
			if (MultiplayerManager.Instance.State != NetworkStates.Game)
			{
				Debug.LW("MPGameManager: got the response from server but the network state is: " + MultiplayerManager.Instance.State);
				return false;
			}
			
			if (this.State != state)
			{
				Debug.LW("MPGameManager state assertion failed. Expected: " + state + ". Is: " + this.State);
				return false;
			}

			return true;
		}
		
		public static string Zone
		{
            get
            {
				return ConnectionData.Instance.GetZone(ServerType.Game);
            }
		}
		public static string LobbyRoom
		{
            get
            {
				return ConnectionData.Instance.GetRoom(ServerType.Game);
            }
		}

		public GameData GameData
		{
			get
			{
				return gameData;
			}
		}

		public MPGameStates State
		{ 
			get
			{
				// The machine stores states untyped, so the value is cast back to MPGameStates.
				return (MPGameStates)stateMachine.GetCurrentState();
			}
		}
		
		public ChatManager Chat { get { return chat; } }

		// ========= INTERFACE =============
		
		public void SetServer(string host, int port)
		{
			// Must run before JoinRoom, which connects with these values; until then they stay
			// empty and -1.
			this.host = host;
			this.port = port;
		}

		public void JoinRoom(GameData gameData)
		{
			// Stored first because AddGameInfo reads gameData.UUID in every later request.
			this.gameData = gameData;
			SFSManager.Instance.JoinRoom(host, port, Zone, LobbyRoom, PlayerProfile.Instance.NetworkData.CombinedUserName, PlayerProfile.Instance.NetworkData.UserPassword);
		}
		
		public void HandleJoinedRoom(Room room)
		{
			// Joins are only expected while the network layer is starting a game; anywhere else
			// the join is logged and ignored.
			if (MultiplayerManager.Instance.State != NetworkStates.StartingGame)
			{
				Debug.LogError("MPGameManager: joined room: " + room.Name + " but the state is: "+ MultiplayerManager.Instance.State+". Check the room names configured properly");
				return;
			}

			// The join is two steps: the lobby room leads to a game room request, and any other
			// room means the game room itself was joined.
			if (room.Name == LobbyRoom)
			{
				SendGameRoomRequest();
			}
			else
			{
				// Raised without a null check, so a handler must be subscribed before the game
				// room is joined.
				GameRoomJoined();
			}
		}
		
		public void LoadGame()
        {
			// Resets the machine and the polling timer so a new match starts from None with no
			// pending retry.
			stateMachine.SetCurrentState(MPGameStates.None);
			stateRequestTimer = 0;
			stateRequestTimerEnabled = false;
			stateReceived = false;
			int accountId = PlayerProfile.Instance.NetworkData.AccountId;
			if (accountId == -1)
			{
				Debug.LogError("User's accountId is not set !");
				return;
			}

			// The account id becomes this node's id; CheckStatePoint and CheckUserAction later
			// parse it back to an int and compare it with SHModel.Instance.AiId to decide whether
			// this client runs the AI.
			Combat.NodeId = accountId.ToString();

			// The level's squad takes its units from the squad layout: the match's chapter fields its squad in a world model of
			// its own, as in endless mode (a campaign's stays in its save: the game's end leads to the main menu, not its hub).
			WorldModel.Instance.Reset();
			WorldModel.Instance.Chapter = gameData.Chapter;
			WorldModel.Instance.GenerateUnits();
			Combat.Model = new SHModel();
			// The Coop flag picks the game type, which AddMetaInfo reads when building the list of
			// dead players.
			SHModel.Instance.Init(gameData.Mission, gameData.Coop ? GameType.NetworkCOOP : GameType.NetworkVS, GameMode.Normal, GameDifficulty.Normal, -1, false);
			
			// Updates stay blocked until the server responds, and heartbeats start with the next
			// Update call.
			updateAllowed = false;
			sendingAcknowledge = true;
			acknowledgeTimer = 0;
			
			GameManager.PlayGame();
        }
		
		public void ViewUpdated(bool firstUpdate)
		{
			Debug.Log(Debug.Category.Multiplayer, "View is updated. Game state is: " + StateManager.State + ". MP game state is: " + State);
			
            if (firstUpdate)
            {
                Debug.Log(Debug.Category.Multiplayer, "First time update");
				// Start means the server holds no state yet, so this client uploads its own;
				// Active or Finished means the match is resumed by fetching the stored state.
				if (gameData.State == MultiplayerGameState.Start)
				{
					SendInitialModelState();
				}
				else if(gameData.State == MultiplayerGameState.Finished || gameData.State == MultiplayerGameState.Active)
				{
					// SendRequestState asserts RequestingState, so this transition has to come
					// first.
					stateMachine.ApplyTransition(MPGameTransitions.ContinueGame);
					SendRequestState(true);
				}
				else
				{
					Debug.LogError("Incorrect game data state: " + gameData.State);
					MultiplayerManager.SendNetworkError(null);
				}
			}
			else
			{
                Debug.Log(Debug.Category.Multiplayer, "Regular update");
				updateAllowed = true;
				
				if (State == MPGameStates.WaitingUserAction)
				{
					CheckUserAction();
				}
				else if (State == MPGameStates.Replaying)
				{
					PerformReplay();
				}
				else if (State == MPGameStates.Replayed)
				{
					GameManager.Instance.StartCoroutine(FinishedReplay());
				}	
				else if (gameData.State == MultiplayerGameState.Active || gameData.State == MultiplayerGameState.Finished)
				{					
					CheckStatePoint();
				}
				else 
				{
					Debug.LogError("Incorrect game data state: " + gameData.State);
					MultiplayerManager.SendNetworkError(null);
				}
			}
		}
		
		public void SendFinishGame()
		{
			// Only valid after CheckStatePoint has applied FinishGame, which leaves the machine in
			// None.
			if (!AssertState(MPGameStates.None))
			{
				Debug.LogError("Inconsistent state on SendFinishGame. Check the service action does not trigger a game finish !");
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			Debug.Log(Debug.Category.Multiplayer, "Send finish state");			
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			SFSManager.Instance.SendAssured(SendFinish, input, data =>
			{
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				Debug.Log(Debug.Category.Multiplayer, "Send finish request was successfull. Exiting the MP game.");
                NetworkNotification.HideCurrent();
				MultiplayerManager.Instance.ExitGame();
			});
		}
		
		public void SendFinishOnlineGame()
		{
			// Force finish if between turns
			if (this.State == MPGameStates.WaitingUserAction && StateManager.State == GameStates.UserInput)
			{
				SendSyncFinishOnline();
			}
			else
			{
				SendAsyncFinishOnline();
			}
		}
		
		private void SendSyncFinishOnline()
		{
			// Moves to FinishingOnine and takes input away from the user before the request goes
			// out, so no further action can be started while it is pending.
			stateMachine.ApplyTransition(MPGameTransitions.FinishGameOnline);
			StateManager.Apply(GameTransitions.UserAction);
			StateManager.SetState(GameStates.Processing);
			ViewManager.Instance.ClearSelection();
			// do not apply the new sendstate - the game is already finished/lost
			
			Debug.Log(Debug.Category.Multiplayer, "Send finish state online in sync mode");					
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			input.PutBool("sync", true);
			SFSManager.Instance.SendAssured(SendFinishOnline, input, data =>
			{
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				Debug.Log(Debug.Category.Multiplayer, "Send finish online request was successfull. Forcing the win now !");
                NetworkNotification.HideCurrent();
				
				// After the server acknowledges, the other participant is marked revoked.
				// FinishGameOnlineComplete returns to CheckState, and CheckStatePoint then settles
				// the result.
				SHModel.Instance.ApplyRevokedState(GameData.GetOtherParticipant().Id);
				
				stateMachine.ApplyTransition(MPGameTransitions.FinishGameOnlineComplete);
				
				CheckStatePoint();
			});
		}
		
		private void SendAsyncFinishOnline()
		{
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			input.PutBool("sync", false);
			// Sent with Send rather than SendAssured: there is no callback, and the state machine
			// is left as it is.
			SFSManager.Instance.Send(SendFinishOnline, input);
		}
		
		public void ExitGame()
		{		
			this.gameData = null;
			updateAllowed = false;
			stateReceived = false;
			// Back to None, so Update stops the polling timer, and callbacks still in flight fail
			// their state assertion.
			stateMachine.SetCurrentState(MPGameStates.None);
		}
		
		public void Update()
		{
			if (sendingAcknowledge)
			{
				SendAcknowledge();
			}
			
			// Only the heartbeat runs in None; the retry timer needs an active match and an
			// enabled timer.
			if (this.State == MPGameStates.None)
			{
				return;
			}

			if (!stateRequestTimerEnabled)
			{
				return;
			}
			
			// Example: after an empty update the timer starts at 3.0. It drops by each frame's
			// deltaTime until it reaches zero, and then, if the state is still RequestingState,
			// SendRequestState(false) polls again.
			if (stateRequestTimer > 0.0f)
			{
				stateRequestTimer -= UnityEngine.Time.deltaTime;
			}
			else
			{
				stateRequestTimer = 0.0f;
				if (this.State == MPGameStates.RequestingState)
				{
					stateRequestTimerEnabled = false;
					SendRequestState(false);
				}
			}
		}
		
		public void StopAcknowledge()
		{
			sendingAcknowledge = false;
		}
		
		private void SendAcknowledge()
		{
			// Once the accumulated time passes 4 seconds a heartbeat is sent and the timer resets.
			// If the client is not ready or no room is joined, the timer stays above the period
			// and the send is tried again next frame.
			if (acknowledgeTimer > acknowledgePeriod)
			{
				if (!SFSManager.Instance.ReadySimple)
				{
					return;
				}
				
				Room room = SFSManager.SmartFoxClient.LastJoinedRoom;				
				if (room == null)
				{
					return;
				}
				
				SFSManager.Instance.Send("UserAcknowledge", new SFSObject(), room);
				acknowledgeTimer = 0.0f;
			}
			else
			{
				acknowledgeTimer += UnityEngine.Time.deltaTime;
			}
		
		}
		
		public bool IsOnline(PlayerData player)
		{
			// A player counts as online only while this client is connected and the player appears
			// in the room it last joined.
			if (SFSManager.SmartFoxClient == null ||
				!SFSManager.SmartFoxClient.IsConnected ||
				SFSManager.SmartFoxClient.LastJoinedRoom == null)
			{
				return false;
			}
			
			User user = GetUserByName(player.CombinedUserName);
			if (user == null)
			{
				return false;
			}
			return true;
		}
		
		private User GetUserByName(string name)
		{
			// The match ignores letter case, and the first user whose name matches is returned.
			// The caller must already have checked that LastJoinedRoom is not null.
			string nameLX = name.ToLower();
			foreach (User user in SFSManager.SmartFoxClient.LastJoinedRoom.UserList)
			{
				if (user.Name.ToLower() == nameLX)
				{
					return user;
				}
			}
			return null;
		}
		
		// ========= NETWORKING ===========

		private void SendInitialModelState()
		{
			Debug.Log(Debug.Category.Multiplayer, "Sending initial model state");
			// Uploads the full model with meta info. The response carries updated game data and
			// moves the machine to CheckState, and then one of three paths follows: the other
			// player was revoked, the upload was accepted silently, or the response carries state
			// to apply.
			this.stateMachine.ApplyTransition(MPGameTransitions.SendInitialState);
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			AddMetaInfo(input);
			byte[] stateBytes = SHSerializer.SaveModel(SHModel.Instance, true);
			input.PutByteArray("i_state", new ByteArray(stateBytes));
			
			SFSManager.Instance.SendAssured(SendInitialState, input, data =>
			{
				if (!AssertState(MPGameStates.WaitingInitialState))
				{
					return;
				}
				
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				
				GameData updatedGameData = data.GetClass("game") as GameData;
				gameData = updatedGameData;
				this.stateMachine.ApplyTransition(MPGameTransitions.ReceivedInitialState);

				bool silent = data.GetBool("silent");
				int revokedPlayerId = GetRevokedInfo(data);
				
				if (revokedPlayerId != -1)
				{
					Debug.Log(Debug.Category.Multiplayer, "Other player revoked ! Go to check state.");
					SHModel.Instance.ApplyRevokedState(revokedPlayerId);
					updateAllowed = true;				
					CheckStatePoint();
				}
				else if (silent)
				{
					if (!stateReceived)
					{
						stateReceived = true;
						GameManager.ShowTurnNotification();
					}

					// TotalUpdate runs only when updates were blocked until now, so a full refresh
					// happens once, when they are first enabled.
					bool wasDisallowed = !updateAllowed;
					updateAllowed = true;
					if (wasDisallowed)
					{
						GameManager.Instance.TotalUpdate();
					}
					CheckStatePoint();
				}
				else
				{
					updateAllowed = true;
					ApplyReceivedState(data);
				}
			});
		}
		
		private void SendUserAction()
		{
			Debug.Log(Debug.Category.Multiplayer, "Sending user action to server.");
			// Only reached from CheckUserAction, when GameController has a pending SendState to
			// upload.
			if (!AssertState(MPGameStates.WaitingUserAction))
			{
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			if (GameController.Instance.SendState == null)
			{
				Debug.LogError("SendUserAction: " + (GameController.Instance.SendState == null));
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			this.stateMachine.ApplyTransition(MPGameTransitions.SendUserAction);
		
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			AddMetaInfo(input);
			
			// AiId is set before the model is serialized below: this node's id when the AI
			// produced the action, and -1 otherwise.
			if (GameController.Instance.SendStateController == UnitControllerType.AI)
			{
				SHModel.Instance.AiId = int.Parse(Combat.NodeId);
			}
			else
			{
				SHModel.Instance.AiId = -1;
			}
			
			// i_state carries GameController's SendState bytes, and a_state carries a fresh
			// serialization of the current model.
			input.PutByteArray("i_state", new ByteArray(GameController.Instance.SendState));
			
			byte[] actionStateBytes = SHSerializer.SaveModel(SHModel.Instance, false);
			input.PutByteArray("a_state", new ByteArray(actionStateBytes));
			
			SFSManager.Instance.SendAssured(SendState, input, data =>
			{
				if (!AssertState(MPGameStates.SendingUserAction))
				{
					return;
				}
				
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				
				GameData updatedGameData = data.GetClass("game") as GameData;
				gameData = updatedGameData;
				this.stateMachine.ApplyTransition(MPGameTransitions.ReceivedInitialState);

				bool silent = data.GetBool("silent");
				int revokedPlayerId = GetRevokedInfo(data);
				
				// Only a revoked or a silent answer is accepted here; either one leads through
				// ActionAccepted to CheckStatePoint, and a non-silent answer is a network error.
				if (revokedPlayerId != -1)
				{
					Debug.Log(Debug.Category.Multiplayer, "Other player revoked ! Go to check state.");
					SHModel.Instance.ApplyRevokedState(revokedPlayerId);
					this.stateMachine.ApplyTransition(MPGameTransitions.ActionAccepted);
					CheckStatePoint();
				}
				else if (silent)
				{
					Debug.Log(Debug.Category.Multiplayer, "Action is accepted by server. Go to check state.");
					this.stateMachine.ApplyTransition(MPGameTransitions.ActionAccepted);
					CheckStatePoint();
				}
				else
				{
					Debug.LogError("Got non-silent response for the action ! Something is wrong.");
					MultiplayerManager.SendNetworkError(data);
					return;				
				}
			});
		}
		
		private void SendRequestState(bool first)
		{
			// Disarms the retry timer before sending; only an empty update answer arms it again.
			stateRequestTimerEnabled = false;
			if (!AssertState(MPGameStates.RequestingState))
			{
				MultiplayerManager.SendNetworkError(null);
				return;
			}
				
			if (stateRequestTimerEnabled && stateRequestTimer > 0)
			{
				// throttle requests - do not send if previous response has not arrived yet
				return;
			}
		
			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			input.PutBool("first", first);
			
			SFSManager.Instance.SendAssured(RequestState, input, data =>
			{
				if (!AssertState(MPGameStates.RequestingState))
				{
					return;
				}
				
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				
				// A revoked answer applies the revocation and goes straight to CheckStatePoint
				// without fetching any state.
				int revokedPlayerId = GetRevokedInfo(data);
				if (revokedPlayerId != -1)
				{
					Debug.Log(Debug.Category.Multiplayer, "Other player revoked ! Go to check state.");
					updateAllowed = true;
					SHModel.Instance.ApplyRevokedState(revokedPlayerId);
					this.stateMachine.ApplyTransition(MPGameTransitions.ReceivedState);
					CheckStatePoint();
					return;
				}
                
				if (data.ContainsKey("emptyStateUpdate"))
                {
					updateAllowed = true;
					// startAI hands the AI-controlled side to this client by setting AiId to this
					// node's id, so CheckStatePoint gives control to this client.
					bool startAI = data.GetBool("startAI");
					if (startAI)
					{
						Debug.LW("Got start AI command from server !");
						gameData = data.GetClass("game") as GameData;
						this.stateMachine.ApplyTransition(MPGameTransitions.ReceivedState);
						SHModel.Instance.AiId = int.Parse(Combat.NodeId);
						CheckStatePoint();
					}
					else
					{
						// No new state yet: Update polls again after stateRequestTimeout, 3.0
						// seconds.
						stateRequestTimer = stateRequestTimeout;
						stateRequestTimerEnabled = true;
					}
					return;
				}

				updateAllowed = true;
				GameData updatedGameData = data.GetClass("game") as GameData;
				gameData = updatedGameData;
				this.stateMachine.ApplyTransition(MPGameTransitions.ReceivedState);
				// The state is applied one frame later through a coroutine, not within the network
				// callback.
				SFSManager.Instance.StartCoroutine(ApplyReceivedStateCoroutine(data));
			});
		} 
		
		private int GetRevokedInfo(ISFSObject data)
		{
			// -1 stands for no revoked player and is returned whenever the key is absent.
			int revokedPlayerId = -1;
			if (data.ContainsKey("playerRevoked"))
			{
				revokedPlayerId = data.GetInt("playerRevoked");
			}
			return revokedPlayerId;
		
		}
		
		private IEnumerator ApplyReceivedStateCoroutine(ISFSObject data)
		{
			// In a Unity coroutine a plain value such as 1 waits one frame before execution
			// continues.
			yield return 1;
			ApplyReceivedState(data);
		}
		
		private void ApplyReceivedState(ISFSObject data)
		{
			Debug.Log(Debug.Category.Multiplayer, "Applying received state");
			// The caller has already applied ReceivedState, so the machine must be in CheckState
			// here.
			if (!AssertState(MPGameStates.CheckState))
			{
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			bool innocent = data.GetBool("innocent");
			
			ByteArray iState = data.GetByteArray("i_state");
			bool chat = data.GetBool("chat");
			if (chat)
			{
				this.chat.UpdateChatHistory(data.GetSFSArray("chatMessages"));
			}
			// An innocent state applies only the input snapshot and stays in CheckState, so when
			// game data is Active or Finished the next regular ViewUpdated reaches
			// CheckStatePoint.
			if (innocent)
			{
				Debug.Log(Debug.Category.Multiplayer, "Innocent state case");
				GameController.Instance.ApplyState(iState.Bytes, true);
			}
			else
			{
				Debug.Log(Debug.Category.Multiplayer, "Action state case");
				// The action snapshot and its id are kept for PerformReplay and FinishedReplay,
				// and StartReplay makes the next regular ViewUpdated call PerformReplay.
				actionState = data.GetByteArray("a_state");
				stateId = data.GetInt("id");
				this.stateMachine.ApplyTransition(MPGameTransitions.StartReplay);
				// first apply the input state, and then the action state with toggle off
				// the action controller and action animations are toggled and replayed after.
				GameController.Instance.ApplyState(iState.Bytes, true);
			}
			
			// The turn notification appears once, on the first state applied after loading.
			if (!stateReceived)
			{
				stateReceived = true;
				GameManager.ShowTurnNotification();
			}
		}
		
		private void PerformReplay()
		{
			Debug.Log(Debug.Category.Multiplayer, "Performing replay.");
			if (!AssertState(MPGameStates.Replaying))
			{
				MultiplayerManager.SendNetworkError(null);
				return;
			}
			
			// Moves to Replayed before the action state is applied, so the next regular
			// ViewUpdated routes to FinishedReplay.
			this.stateMachine.ApplyTransition(MPGameTransitions.ReplayDone);
			GameController.Instance.ApplyState(actionState.Bytes, false);
		}
		
		private IEnumerator FinishedReplay()
		{
			// Runs as a coroutine because it waits for background events before confirming;
			// ConfirmReplay is applied only after the server accepts stateId.
			Debug.Log(Debug.Category.Multiplayer, "Finished replay. Sending the confrimation.");			
			if (!AssertState(MPGameStates.Replayed))
			{
				MultiplayerManager.SendNetworkError(null);
				yield break;						
			}
			
			// wait back ground system idle to avoid latency
			yield return  GameManager.Instance.StartCoroutine(GameManager.Instance.WaitAsyncEventsCoroutine());

			ISFSObject input = new SFSObject();
			AddGameInfo(input);
			input.PutInt("stateId", stateId);
			SFSManager.Instance.SendAssured(ConfirmState, input, data =>
			{
				if (!AssertState(MPGameStates.Replayed))
				{
					return;
				}				
				if (MultiplayerManager.Instance.CheckFailure(data))
				{				
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				
				this.stateMachine.ApplyTransition(MPGameTransitions.ConfirmReplay);
				CheckStatePoint();
			});	
		}
		
		private void CheckUserAction()
		{
			Debug.Log(Debug.Category.Multiplayer, "Checking user action.");
			if (!AssertState(MPGameStates.WaitingUserAction))
			{
				MultiplayerManager.SendNetworkError(null);
				return;				
			}
			
			// Either upload the pending action, or, when no action is pending, check that the turn
			// still belongs to this client. A service or refused action leaves it with the local
			// player, or with the AI that this node runs.
			if (GameController.Instance.SendState != null)
			{
                SendUserAction();
			}
			 else if (SHTurnController.Instance.GetCurrentPlayer().BelongsToMe() ||
                            gameData.AI && SHModel.Instance.AiId == int.Parse(Combat.NodeId) && Combat.TurnController.GetCurrentPlayer().Controller == UnitControllerType.AI)
			{
                Debug.Log(Debug.Category.Multiplayer, "Service or refused action. Just continuing user input.");
                IngameGUIManager.Instance.UpdateGUI();
				GameManager.Instance.ContinueGame();
			}
			else
			{
				// No pending action while another player's turn is current counts as a network
				// error.
				Debug.LogError("Expected my turn but got other player after service action !");
				MultiplayerManager.SendNetworkError(null);
				return;				
			}
			
		}
		
		private void CheckStatePoint()
		{
			Debug.Log(Debug.Category.Multiplayer, "Checking state point.");
			if (!AssertState(MPGameStates.CheckState))
			{
				MultiplayerManager.SendNetworkError(null);
				return;				
			}
			
			// Example: if the current player belongs to this client, or is an AI whose AiId equals
			// this node's id, control goes to this client through UserActionMode. Otherwise the
			// machine moves to RequestingState and polls the server.
			if (Combat.State == CombatState.Game)
			{
				Player currentPlayer = SHTurnController.Instance.GetCurrentPlayer();
				Debug.Log(Debug.Category.Multiplayer, "Game is not finished yet. Current player: " + currentPlayer.Faction + " " + currentPlayer.Name);
                if (currentPlayer.BelongsToMe())
                {
                    Debug.Log(Debug.Category.Multiplayer, "Passing controls to client");
                    this.stateMachine.ApplyTransition(MPGameTransitions.UserActionMode);
                    GameManager.Instance.ContinueGame();
                }
                else if (currentPlayer.Controller == UnitControllerType.AI && SHModel.Instance.AiId == int.Parse(Combat.NodeId))
                {
                    this.stateMachine.ApplyTransition(MPGameTransitions.UserActionMode);
                    GameManager.Instance.ContinueGame();
                }
				else
				{
					this.stateMachine.ApplyTransition(MPGameTransitions.RequestState);
					SendRequestState(false);
				}				
			}
			else if (Combat.State == CombatState.Finished || Combat.State == CombatState.Draw)
			{
				Debug.Log(Debug.Category.Multiplayer, "Game is finished. Passing controls to client");
				stateMachine.ApplyTransition(MPGameTransitions.FinishGame);
				GameManager.Instance.ContinueGame();
			}
		}
	}
}
