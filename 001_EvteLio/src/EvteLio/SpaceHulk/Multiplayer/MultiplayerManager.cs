/*
 * Runs the client's multiplayer session as a singleton that is created on first use. Each public
 * request method checks the current state and applies a transition on a private state machine. It
 * then hands the work to the account, match-maker, game or lobby sub-manager by calling that
 * manager's JoinRoom. The sub-managers report back through the events wired in InitInstances;
 * those handlers store results, return the machine to Ready and often start the next step, such as
 * fetching slots once an anonymous id arrives. Network events arrive as broker messages, and
 * OnMessage routes them to room or lobby handlers, while any error drives the machine into Failure
 * until FinishError returns it to Ready. Every state change and every account, login or lobby
 * result is published on the multiplayer queue.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using dk.evtelio.sh.data;
using GarroTix.Core;
using System.Security.Cryptography;
using EvteLio.SpaceHulk.GUI;

namespace EvteLio.SpaceHulk.Multiplayer
{
	/// <summary>
	/// Receives network view messages through the IMessageSubscriber OnMessage callback once
	/// InitMessages has registered it. Most public methods log and return without acting when the
	/// machine is not in the state they require.
	/// </summary>
	public class MultiplayerManager : IMessageSubscriber
	{
		public static readonly int MaxSlots = 5;
		/// <summary>
		/// Read-only static values used as constants; OnMessage compares the code of a LoginError
		/// message against LOGIN_BAD_ZONENAME to choose its error path.
		/// </summary>
		public static readonly int LOGIN_BAD_ZONENAME = 28;

		public static readonly string FriendNotFoundError = "FriendNotFoundError";

		private static MultiplayerManager instance;
		/// <summary>
		/// Creates the manager on first access. The constructor is private, so this getter is the
		/// only way to obtain the manager, and the constructor's setup runs once, at that first
		/// access.
		/// </summary>
		public static MultiplayerManager Instance
		{
			get {
				if (instance == null)
					instance = new MultiplayerManager();
				return instance;
			}
		}

		// Multiplayer state machine
		private FiniteStateMachine stateMachine;

		// Sub-managers 
		AccountManager account;
		MatchMakerManager matchMaker;
		MPGameManager game;
		LobbyManager lobby;

		/// <summary>
		/// Replaced as a whole, not merged, by the slot, buddy, revoke and pending-game results.
		/// </summary>
		private MultiplayerData data = new MultiplayerData(); 	// All the belonging data about the multiplayer state
		private CloudData cloud;								// Cloud state synchronization
		/// <summary>
		/// FetchSlots sets this and RefreshSlots reads it, including the refresh that
		/// RequestIdSuccess starts after an anonymous id arrives, so the flag from the latest
		/// FetchSlots call carries through that whole chain.
		/// </summary>
		private bool onlineFetchSlots;          // Flag whether slot fetching is part of an "online" request or it is done in the background
		/// <summary>
		/// RequestId sets this from its argument and FetchSlots clears it; RequestIdSuccess reads
		/// it and resets it to choose between notifying the lobby and refreshing slots.
		/// </summary>
		private bool lobbyRequestId;			// Flag whether an anonymous ID is required for the purpose of joining the lobby

		/// <summary>
		/// Filled only by HandleNetworkError just before the failure transition. The code stays -1
		/// for errors raised without a server code, such as NetworkError and JoinRoomFailed
		/// messages.
		/// </summary>
		private string errorMessage = string.Empty;
		private int errorCode = -1;

		public MultiplayerData Data {
			get { return data; }
			set { data = value; }
		}

		public MPGameManager Game {
			get { return game; }
		}

		public LobbyManager Lobby {
			get { return lobby; }
		}

		public CloudData Cloud {
			get { return cloud; }
		}

		/// <summary>
		/// Casts the machine's current state back to the enum; InitStates registered the states
		/// from NetworkStates, so the values line up.
		/// </summary>
		public NetworkStates State {
			get { return (NetworkStates)stateMachine.GetCurrentState(); }
		}

		public string ErrorMessage {
			get { return errorMessage; }
		}

		public int ErrorCode {
			get { return errorCode; }
		}

		#region MPManager setup
		/// <summary>
		/// Setup runs in order: the sub-managers and their events first, then the state machine
		/// starting in Ready, and last the broker subscription, so OnMessage cannot be called
		/// before the machine exists.
		/// </summary>
		private MultiplayerManager()
		{
			InitInstances();
			InitStates();
			InitMessages();
		}

		/// <summary>
		/// Creates the four sub-managers and hooks their completion events. The handlers below
		/// advance the state machine, so these subscriptions are what move a request out of its
		/// in-progress state on success.
		/// </summary>
		private void InitInstances()
		{
			account = new AccountManager();
			matchMaker = new MatchMakerManager();
			game = new MPGameManager ();
			lobby = new LobbyManager ();

			account.IdRequestSuccess += RequestIdSuccess;
			account.CreateAccountSuccess += CreateAccountSuccess;
			account.LoginSuccess += LoginSuccess;
			matchMaker.RequestSlotsSuccess += RequestSlotsSuccess;
			matchMaker.RequestGameResult += RequestGameResult;
			matchMaker.AcceptInvitationResult += AcceptInvitationResult;
			matchMaker.DeclineInvitationSuccess += DeclineInvitationSuccess;
			matchMaker.RemoveBuddySuccess += RemoveBuddySuccess;
			matchMaker.RevokeGameSuccess += RevokeGameSuccess;
			// The match maker supplies the game server; the game manager takes over only once
			// ReceivedGameServer hands it the host and port.
			matchMaker.RequestGameServerSuccess += ReceivedGameServer;
			matchMaker.SendToCloudSuccess += SendToCloudSuccess;
			matchMaker.ReceiveFromCloudSuccess += ReceiveFromCloudSuccess;
			game.GameRoomJoined += GameRoomJoined;
		}

		private void InitStates()
		{
			stateMachine = new FiniteStateMachine ();
			
			stateMachine.AddStates(typeof(NetworkStates));
			
			// Add request-style transitions which:
			// - Go from Ready to the specific request state when any request is issued
			// - Go from the specific request state to the Ready state when request is successful
			// - Go from the specific request state to the Failure state if request fails
			AddRequestTransitions(NetworkStates.RequestingId, NetworkTransitions.RequestId, NetworkTransitions.RequestIdSuccess, NetworkTransitions.RequestIdFailure);
			AddRequestTransitions(NetworkStates.CreatingAccount, NetworkTransitions.CreateAccount, NetworkTransitions.CreateAccountSuccess, NetworkTransitions.CreateAccountFailure);
			AddRequestTransitions(NetworkStates.LoggingIn, NetworkTransitions.Login, NetworkTransitions.LoginSuccess, NetworkTransitions.LoginFailure);
			AddRequestTransitions(NetworkStates.RefreshingSlots, NetworkTransitions.RefreshSlots, NetworkTransitions.RefreshSlotsSuccess, NetworkTransitions.RefreshSlotsFailure);
			AddRequestTransitions(NetworkStates.DecliningInvitation, NetworkTransitions.DeclineInvitation, NetworkTransitions.DeclineInvitationSuccess, NetworkTransitions.DeclineInvitationFailure);
			AddRequestTransitions(NetworkStates.RemovingBuddy, NetworkTransitions.RemoveBuddy, NetworkTransitions.RemoveBuddySuccess, NetworkTransitions.RemoveBuddyFailure);
			AddRequestTransitions(NetworkStates.RevokingGame, NetworkTransitions.RevokeGame, NetworkTransitions.RevokeGameSuccess, NetworkTransitions.RevokeGameFailure);
			AddRequestTransitions(NetworkStates.AcceptingInvitation, NetworkTransitions.AcceptInvitation, NetworkTransitions.AcceptInvitationSuccess, NetworkTransitions.AcceptInvitationFailure);
			// The success transition for a game request is RequestGamePending, so the request
			// returns to Ready both when a match is found and when it is left pending.
			AddRequestTransitions(NetworkStates.RequestingGame, NetworkTransitions.RequestGame, NetworkTransitions.RequestGamePending, NetworkTransitions.RequestGameFailure);
			AddRequestTransitions(NetworkStates.SendingToCloud, NetworkTransitions.SendToCloud, NetworkTransitions.SendToCloudSuccess, NetworkTransitions.SendToCloudFailure);
			AddRequestTransitions(NetworkStates.UpdatingFromCloud, NetworkTransitions.ReceiveFromCloud, NetworkTransitions.ReceiveFromCloudSuccess, NetworkTransitions.ReceiveFromCloudFailure);

			// Add flow transitions
			stateMachine.AddStateTransition(NetworkStates.Ready, NetworkStates.StartingGame, NetworkTransitions.JoinGame);
			stateMachine.AddStateTransition(NetworkStates.StartingGame, NetworkStates.Game, NetworkTransitions.JoinGameSuccess);
			stateMachine.AddStateTransition(NetworkStates.StartingGame, NetworkStates.Failure, NetworkTransitions.JoinGameFailure);
			stateMachine.AddStateTransition(NetworkStates.Game, NetworkStates.Ready, NetworkTransitions.ExitGame);
			stateMachine.AddStateTransition(NetworkStates.Game, NetworkStates.Failure, NetworkTransitions.GameFailure);

			// Add flow transitions for lobby
			stateMachine.AddStateTransition(NetworkStates.Ready, NetworkStates.StartingLobby, NetworkTransitions.JoinLobby);
			stateMachine.AddStateTransition(NetworkStates.StartingLobby, NetworkStates.Lobby, NetworkTransitions.JoinLobbySuccess);
			stateMachine.AddStateTransition(NetworkStates.StartingLobby, NetworkStates.Failure, NetworkTransitions.JoinLobbyFailure);
			stateMachine.AddStateTransition(NetworkStates.Lobby, NetworkStates.Ready, NetworkTransitions.ExitLobby);
			stateMachine.AddStateTransition(NetworkStates.Lobby, NetworkStates.Failure, NetworkTransitions.LobbyFailure);
			
			// Allow applying the Failure handled command to come back to Ready state
			stateMachine.AddStateTransition(NetworkStates.Failure, NetworkStates.Ready, NetworkTransitions.FailureHandled);

			// Set the state machine in motion
			stateMachine.SetCurrentState(NetworkStates.Ready);
			// The callback is attached only after the initial Ready state is set, so it never sees
			// that first assignment.
			stateMachine.onStateChange = OnStateChange;
		}

		/// <summary>
		/// Subscribes to the network view queue for the listed ids; each of the fourteen ids has a
		/// matching branch in OnMessage.
		/// </summary>
		private void InitMessages()
		{
			var messageList = new List<int> {
				(int)NetworkViewMessages.JoinedRoom,
				(int)NetworkViewMessages.MessageReceived,
				(int)NetworkViewMessages.NetworkError,
				(int)NetworkViewMessages.JoinRoomFailed,
				(int)NetworkViewMessages.LobbyMessage,
				(int)NetworkViewMessages.ConnectionLost,
				(int)NetworkViewMessages.RoomUserChange,
				(int)NetworkViewMessages.RoomUserCountChange,
				(int)NetworkViewMessages.RoomCreateResult,
				(int)NetworkViewMessages.RoomRemove,
				(int)NetworkViewMessages.RoomVariablesUpdate,
				(int)NetworkViewMessages.UserVariablesUpdate,
				(int)NetworkViewMessages.LoginError,
				(int)NetworkViewMessages.RoomCapacityChange
			};
			
			MessageBroker.Instance.AddSubscriber(CombatViewQueues.NetworkViewQueue, this, messageList);
		}
		#endregion

		#region Common helper methods
		/// <summary>
		/// Logs an error and returns false when the machine is not in the expected state. Callers
		/// use it as a guard and return without doing anything when it fails.
		/// </summary>
		private bool AssertState(NetworkStates state)
		{
			if (State != state)
			{
				Debug.LogError("MP state assertion failed. Expected: "+state+". Is: "+State);
				return false;
			}

			return true;
		}
		#endregion

		#region Response from sub-managers
		/// <summary>
		/// Routes a joined room to the sub-manager that asked for it by comparing the room name
		/// with each manager's room constant. The checks run in order, so the account and
		/// match-maker rooms are matched even in the Lobby state. Any other room that arrives
		/// outside the Lobby state goes to the game manager.
		/// </summary>
		private void HandleJoinedRoom(Room room)
		{
			Debug.Log(LogFilter.Multiplayer, "Joined room: " + room.Name);
			if (room.Name == AccountManager.Room)
			{
				account.HandleJoinedRoom();
			}
			else if (room.Name == MatchMakerManager.Room)
			{
				matchMaker.HandleJoinedRoom();
			}
			else if (room.Name == LobbyManager.LobbyRoom || State == NetworkStates.Lobby)
			{
				lobby.HandleJoinedRoom(room);
			}
			else
			{
				game.HandleJoinedRoom(room);
			}
		}

		/// <summary>
		/// In the Lobby state the failure goes to the lobby manager and the machine stays in Lobby.
		/// Elsewhere the client disconnects and the failure becomes a general network error with
		/// code -1, which moves the current request into Failure.
		/// </summary>
		private void HandleJoinRoomFailed(string errorMessage)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleJoinRoomFailed(errorMessage);
			}
			else
			{
				// Disconnect sfsmanager on JoinRoomFailed
				SFSManager.Instance.DisconnectOnError();

				HandleNetworkError(errorMessage, -1);
			}
		}

		/// <summary>
		/// Dispatches server-pushed commands by their name string: chat commands go to the game's
		/// chat, and match-room commands go to the lobby along with the source room id. Unknown
		/// commands are logged and dropped.
		/// </summary>
		private void HandleAsyncMessage(int sourceRoom, string cmd, ISFSObject data)
		{
			if (cmd == "ChatMessageReceived")
			{
				game.Chat.ReceivedChatMessage(data.GetClass("message") as ChatMessage);
			}
			else if (cmd == "AddBuddyIngameConfirmed")
			{
				game.Chat.AddBuddyIngameConfirmed (data.GetSFSArray ("buddies"));
			}
			else if (cmd == "UpdateMatchRoom")
			{
				lobby.HandleUpdateMatchRoom(sourceRoom, data.GetClass ("matchRoomInfo") as MatchRoomInfo);
			}
			else if (cmd == "KickedMatchRoom")
			{
				lobby.HandleKickedMatchRoom(sourceRoom, data.GetInt("roomId"), data.GetInt("userId"));
			}
			else
			{
				Debug.LogError("Unhandled async message from server: " + cmd);
			}
		}

		/// <summary>
		/// Disconnects in every case, then ignores the error when nothing is in progress. In Ready
		/// the client is idle, and in Failure an earlier error is still waiting for FinishError, so
		/// that first error's message and code are kept.
		/// </summary>
		private void HandleNetworkError(string error, int code)
		{
			SFSManager.Instance.DisconnectOnError();

			if (State == NetworkStates.Failure || State == NetworkStates.Ready)
			{
				Debug.LW("Got network error in the Failure or Disconnected state: " + error + ". State: " + State);
				return;
			}

			// The text and code are stored before the callbacks run, so those callbacks and later
			// readers of ErrorMessage and ErrorCode see this error.
			errorMessage = error;
			errorCode = code;
			// The callbacks must run before the failure transitions, because they pick the result
			// message by the current in-progress state, which becomes Failure right after.
			HandleErrorCallbacks();

			ApplyFailureTransitions();
		}

		/// <summary>
		/// Only account creation, login and lobby joining send a failed result message here; other
		/// in-progress states report failure through the state-change broadcast alone.
		/// </summary>
		private void HandleErrorCallbacks()
		{
			if (State == NetworkStates.CreatingAccount)
			{
				// Send World command result with false to show the error
				CreateAccountCallback(false, errorMessage);
			}
			else if (State == NetworkStates.LoggingIn)
			{
				// Send World command result with false to show the error
				LoginCallback(false, errorMessage);
			}
			else if (State == NetworkStates.StartingLobby)
			{
				// Send World command result with false to show the error
				JoinLobbyCallback(false, errorMessage);
			}
		}
		
		/// <summary>
		/// These forwarders all drop the event unless the machine is in the Lobby state, so room
		/// events that arrive during StartingLobby or a game never reach the lobby manager.
		/// </summary>
		private void HandleLobbyMessage(bool isPrivate, User sender, Room room, string msg)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleLobbyMessage(isPrivate, sender, room, msg);
			}
		}
		
		/// <summary>
		/// A lost connection outside the Lobby state is not acted on here and does not move the
		/// machine to Failure.
		/// </summary>
		private void HandleConnectionLost(string errorMsg)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleConnectionLost(errorMsg);
			}
		}
		
		private void HandleRoomUserChange(bool enterRoom, User user, Room room)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleRoomUserChange(enterRoom, user, room);
			}
		}
		
		private void HandleRoomUserCountChange(Room room, int nCount)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleRoomUserCountChange(room, nCount);
			}
		}
		
		private void HandleRoomCreateResult(bool success, Room room, string errorMsg, int errorCode)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleRoomCreateResult(success, room, errorMsg, errorCode);
			}
		}
		
		private void HandleRoomRemove(Room room)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleRoomRemove(room);
			}
		}
		
		private void HandleRoomVariablesUpdate(Room room, ArrayList changedVars)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleRoomVariablesUpdate(room, changedVars);
			}
		}
		
		private void HandleUserVariablesUpdate(User user, ArrayList changedVars)
		{
			if (State == NetworkStates.Lobby)
			{
				lobby.HandleUserVariablesUpdate(user, changedVars);
			}
		}
		#endregion

		#region Request handling
		/// <summary>
		/// Registers the three edges every request uses: Ready to the request state on start, back
		/// to Ready on success, and to Failure on failure. Example: RequestId enters RequestingId
		/// from Ready, and RequestIdSuccess or RequestIdFailure leaves it.
		/// </summary>
		private void AddRequestTransitions(NetworkStates state, NetworkTransitions start, NetworkTransitions success, NetworkTransitions failure)
		{
			stateMachine.AddStateTransition(NetworkStates.Ready, state, start);
			stateMachine.AddStateTransition(state, NetworkStates.Ready, success);
			stateMachine.AddStateTransition(state, NetworkStates.Failure, failure);
		}

		/// <summary>
		/// Fires every failure transition instead of looking up the right one. Each is registered
		/// from a different state, and together they cover every state except Ready and Failure, so
		/// exactly one has an edge from the current state. Example: in LoggingIn only LoginFailure
		/// leads anywhere, to Failure, and the rest have no edge from Failure.
		/// </summary>
		private void ApplyFailureTransitions()
		{
			stateMachine.ApplyTransition(NetworkTransitions.RequestIdFailure);
			stateMachine.ApplyTransition(NetworkTransitions.CreateAccountFailure);
			stateMachine.ApplyTransition(NetworkTransitions.LoginFailure);
			stateMachine.ApplyTransition(NetworkTransitions.RefreshSlotsFailure);
			stateMachine.ApplyTransition(NetworkTransitions.AcceptInvitationFailure);
			stateMachine.ApplyTransition(NetworkTransitions.DeclineInvitationFailure);
			stateMachine.ApplyTransition(NetworkTransitions.RevokeGameFailure);
			stateMachine.ApplyTransition(NetworkTransitions.RequestGameFailure);
			stateMachine.ApplyTransition(NetworkTransitions.JoinGameFailure);
			stateMachine.ApplyTransition(NetworkTransitions.JoinLobbyFailure);
			stateMachine.ApplyTransition(NetworkTransitions.GameFailure);
			stateMachine.ApplyTransition(NetworkTransitions.RemoveBuddyFailure);
			stateMachine.ApplyTransition(NetworkTransitions.LobbyFailure);
			stateMachine.ApplyTransition(NetworkTransitions.SendToCloudFailure);
			stateMachine.ApplyTransition(NetworkTransitions.ReceiveFromCloudFailure);
		}

		/// <summary>
		/// Saves the anonymous credentials under the nickname Anonymous with the returned account
		/// id, then returns to Ready before the next step. This order matters because RefreshSlots
		/// applies a transition that is registered only from Ready.
		/// </summary>
		private void RequestIdSuccess(string name, string pass, int accountId)
		{
			PlayerProfile.Instance.NetworkData.SaveCredentials(name, pass, "Anonymous", true, accountId);
			stateMachine.ApplyTransition(NetworkTransitions.RequestIdSuccess);
			Debug.Log(LogFilter.Multiplayer, "Got anonymous user id and password from server: " + name);
			NotificationsReader.Instance.StartRead();
			
			// Either fetch the slots immediately,
			// or finish the lobby request
			if (lobbyRequestId)
			{
				// Resetting the flag before notifying the lobby ties it to the single request that
				// set it.
				lobbyRequestId = false;
				// notify the lobby manager about the request id success
				LobbyManager.Instance.HandleIdRequestSuccess(name, pass, accountId);
			}
			else
			{
				RefreshSlots();
			}
		}
		
		/// <summary>
		/// Starts the slot fetch from Ready. The match maker receives the online flag from the last
		/// FetchSlots call and reports back through RequestSlotsSuccess.
		/// </summary>
		private void RefreshSlots()
		{
			stateMachine.ApplyTransition(NetworkTransitions.RefreshSlots);
			matchMaker.SetOnlineFetchSlots(onlineFetchSlots);
			matchMaker.JoinRoom();
		}

		/// <summary>
		/// Replaces Data before returning to Ready, so listeners reacting to the state-change
		/// broadcast already see the new slots.
		/// </summary>
		private void RequestSlotsSuccess(MultiplayerData data)
		{
			this.data = data;
			stateMachine.ApplyTransition(NetworkTransitions.RefreshSlotsSuccess);
			Debug.Log(LogFilter.Multiplayer, "Slots request finished successfully !");
		}
		
		/// <summary>
		/// Same order as the slot result: the returned data replaces Data, then the machine leaves
		/// RemovingBuddy.
		/// </summary>
		private void RemoveBuddySuccess(MultiplayerData data)
		{
			this.data = data;
			stateMachine.ApplyTransition(NetworkTransitions.RemoveBuddySuccess);
			Debug.Log(LogFilter.Multiplayer, "Buddy removed successfully !");
		}
		
		/// <summary>
		/// Stores the match maker's data after a revoke of either a game or a request, since both
		/// share the RevokingGame state.
		/// </summary>
		private void RevokeGameSuccess(MultiplayerData data)
		{
			this.data = data;
			stateMachine.ApplyTransition(NetworkTransitions.RevokeGameSuccess);
			Debug.Log(LogFilter.Multiplayer, "Game revoked successfully !");
		}

		private void SendToCloudSuccess()
		{
			stateMachine.ApplyTransition(NetworkTransitions.SendToCloudSuccess);
			Debug.Log(LogFilter.Multiplayer, "Data synced to cloud successfully !");
		}

		/// <summary>
		/// Stores the received data in Cloud before leaving UpdatingFromCloud, in the same order as
		/// the slot result.
		/// </summary>
		private void ReceiveFromCloudSuccess(CloudData data)
		{
			this.cloud = data;
			stateMachine.ApplyTransition(NetworkTransitions.ReceiveFromCloudSuccess);
			Debug.Log(LogFilter.Multiplayer, "Data received from cloud successfully !");
		}
		#endregion
		
		#region Main menu responses
		/// <summary>
		/// Posts a hashtable with the keys success and error to the multiplayer queue; success
		/// calls pass an empty error string. LoginCallback and JoinLobbyCallback use the same
		/// layout with a different message id.
		/// </summary>
		private void CreateAccountCallback(bool success, string errorMessage)
		{
			Hashtable data = new Hashtable();
			data["success"] = success;
			data["error"] = errorMessage;

			MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.CreateAccountResult, data);
		}

		private void LoginCallback(bool success, string errorMessage)
		{
			Hashtable data = new Hashtable();
			data["success"] = success;
			data["error"] = errorMessage;
			
			MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.LoginResult, data);
		}
		
		private void JoinLobbyCallback(bool success, string errorMessage)
		{
			Hashtable data = new Hashtable();
			data["success"] = success;
			data["error"] = errorMessage;
			
			MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.JoinLobbyResult, data);
		}
		#endregion

		#region The API itself
		/// <summary>
		/// Broadcasts every transition as a hashtable of the from and to states on the multiplayer
		/// queue; the transition id is not passed on.
		/// </summary>
		private void OnStateChange(int f, int t, int transId)
		{
			//don't use GetStateName() because it would go one step further back
			NetworkStates from = (NetworkStates)f;
			NetworkStates to = (NetworkStates)t;

			Hashtable data = new Hashtable();
			data["from"] = from;
			data["to"] = to;
			
			MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.MultiplayerStateChanged, data);
		}

		/// <summary>
		/// Starts an anonymous id request from Ready or Lobby and records whether the lobby asked
		/// for it, so RequestIdSuccess knows whether to notify the lobby or refresh slots.
		/// </summary>
		public void RequestId(bool requestFromLobby)
		{
			if (!AssertState(NetworkStates.Ready) && !AssertState(NetworkStates.Lobby))
			{
				return;
			}
			
			lobbyRequestId = requestFromLobby;
			stateMachine.ApplyTransition(NetworkTransitions.RequestId);
			account.JoinRoom();
		}

		/// <summary>
		/// Works only in Ready. With a stored user name it refreshes slots right away. Without one
		/// it first requests an anonymous id with the lobby flag cleared, and RequestIdSuccess then
		/// calls RefreshSlots, so both paths end in RequestSlotsSuccess.
		/// </summary>
		public void FetchSlots(bool online)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}

			onlineFetchSlots = online;
			
			if (PlayerProfile.Instance.NetworkData.UserName != string.Empty)
			{
				Debug.Log(LogFilter.Multiplayer, Localizer.GetText("MP_TEXT_FETCHSLOTS_LOSTCREDENTIALS"));
				RefreshSlots();
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, Localizer.GetText("MP_TEXT_FETCHSLOTS_NOLOCALCREDENTIALS"));
			lobbyRequestId = false;
			stateMachine.ApplyTransition(NetworkTransitions.RequestId);
			account.JoinRoom();
		}

		/// <summary>
		/// Validation failures send a failed LoginResult without any transition, so the state is
		/// unchanged and the caller can retry. The checks run in order: empty user name, empty
		/// password, then email format, and only the first failure is reported.
		/// </summary>
		public void Login(string userName, string password)
		{
			if (!AssertState(NetworkStates.Ready) && !AssertState(NetworkStates.Lobby))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Trying to login with userName: " + userName);
			
			if (userName == string.Empty)
			{
				LoginCallback(false, Localizer.GetText("MP_TEXT_LOGIN_USERNAMEEMPTY"));
				return;
			}
			
			if (password == string.Empty)
			{
				LoginCallback(false, Localizer.GetText("MP_TEXT_LOGIN_PASSWORDEMPTY"));
				return;
			}

			if (!RegexUtilities.Instance.IsValidEmail(userName))
			{
				LoginCallback(false, Localizer.GetText("MP_TEXT_LOGIN_USERNAMEINVALID"));
				return;
			}

			// The credentials go to the account manager only after the transition; LoginSuccess
			// saves them to the profile, not this method.
			stateMachine.ApplyTransition(NetworkTransitions.Login);
			account.UserName = userName;
			account.Password = password;
			account.JoinRoom();
		}

		public void CreateAccount(string userName, string nickName, string password, string repeatPassword)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Trying to create account for userName: " + userName);
			
			// Stop the notification service.
			// It can be restarted when the user logs in with its new login.
			NotificationsReader.Instance.StopRead();
			// Credentials are cleared before validation, so even a rejected form leaves the player
			// with no stored credentials.
			PlayerProfile.Instance.NetworkData.ClearCredentials();
			
			// The checks run in order: empty user name, nickname and password, then the password
			// mismatch, then email format. Only the first failure is reported, and the state does
			// not change.
			if (userName == string.Empty)
			{
				CreateAccountCallback(false, Localizer.GetText("MP_TEXT_LOGIN_USERNAMEEMPTY"));
				return;
			}
			
			if (nickName == string.Empty)
			{
				CreateAccountCallback(false, Localizer.GetText("MP_TEXT_LOGIN_NICKEMPTY"));
				return;
			}
			
			if (password == string.Empty)
			{
				CreateAccountCallback(false, Localizer.GetText("MP_TEXT_LOGIN_PASSWORDEMPTY"));
				return;
			}
			
			if (password != repeatPassword)
			{
				CreateAccountCallback(false, Localizer.GetText("MP_TEXT_LOGIN_PASSWORDDONTMATCH"));
				return;
			}

			if (!RegexUtilities.Instance.IsValidEmail(userName))
			{
				CreateAccountCallback(false, Localizer.GetText("MP_TEXT_LOGIN_USERNAMEINVALID"));
				return;
			}
			
			stateMachine.ApplyTransition(NetworkTransitions.CreateAccount);
			account.UserName = userName;
			account.NickName = nickName;
			account.Password = password;
			account.JoinRoom();
		}

		/// <summary>
		/// Clears the stored credentials and then starts a background slot fetch with online false.
		/// FetchSlots takes the anonymous id path if the cleared profile reports an empty user
		/// name. Outside Ready the fetch is skipped, but the credentials are cleared anyway.
		/// </summary>
		public void Logout()
		{
			// stop the notification service.
			// a new login will restart it again.
			NotificationsReader.Instance.StopRead();
			PlayerProfile.Instance.NetworkData.ClearCredentials();
			FetchSlots(false);
		}

		/// <summary>
		/// Saves the credentials the account manager already holds, together with the
		/// server-assigned id, and restarts notifications before leaving CreatingAccount. The
		/// profile is therefore up to date when the success result is posted.
		/// </summary>
		private void CreateAccountSuccess(int id)
		{
			PlayerProfile.Instance.NetworkData.SaveCredentials(account.UserName, account.Password, account.NickName, false, id);
			NotificationsReader.Instance.StartRead();

			stateMachine.ApplyTransition(NetworkTransitions.CreateAccountSuccess);
			CreateAccountCallback(true, string.Empty);
		}

		/// <summary>
		/// Unlike account creation, the nickname that gets saved comes from the server reply rather
		/// than from the account manager.
		/// </summary>
		private void LoginSuccess(int id, string nickName)
		{
			PlayerProfile.Instance.NetworkData.SaveCredentials(account.UserName, account.Password, nickName, false, id);
			NotificationsReader.Instance.StartRead();
			
			stateMachine.ApplyTransition(NetworkTransitions.LoginSuccess);
			LoginCallback(true, string.Empty);
		}
		
		/// <summary>
		/// Builds a match request from the chosen faction plus the player's chapter and banner
		/// settings. A null or empty friend makes an open request, and any other value invites that
		/// user name. The machine stays in RequestingGame until RequestGameResult.
		/// </summary>
		public void RequestVSGame(GarroTix.NetworkedCombatSystem.UnitFaction faction, string friend, string desiredMission, ArrayList allMissions, int revokeMinutes, bool online)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}

			GameRequest request = new GameRequest();
			request.Player.Faction = faction;
			request.Player.Chapter = SystemSettings.Instance.Chapter;
			request.Player.Banner = PlayerProfile.Instance.PersonalBannerConfig;
			request.DesiredMission = desiredMission;
			request.AllMissions = allMissions;
			request.Online = online;
			request.AutoRevokeMinutes = revokeMinutes;
			
			if (friend != string.Empty && friend != null)
			{
				request.Friend = true;
				request.FriendData.UserName = friend;
			}

			stateMachine.ApplyTransition(NetworkTransitions.RequestGame);
			matchMaker.SetGameRequest(request);
			matchMaker.JoinRoom();
		}
		
		/// <summary>
		/// The match maker's answer comes back through DeclineInvitationSuccess, which then
		/// refreshes the slots.
		/// </summary>
		public void DeclineInvitation(GameRequest request)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Sending decline invitation request");
			stateMachine.ApplyTransition(NetworkTransitions.DeclineInvitation);
			matchMaker.SetGameRequest(request);
			matchMaker.JoinRoom();
		}
		
		/// <summary>
		/// The buddy is handed to the match maker, and its RemoveBuddySuccess result replaces Data.
		/// </summary>
		public void RemoveBuddy(PlayerData buddy)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Sending RemoveBuddy request");
			stateMachine.ApplyTransition(NetworkTransitions.RemoveBuddy);
			matchMaker.SetBuddy(buddy);
			matchMaker.JoinRoom();
		}

		/// <summary>
		/// The transition back to Ready must come before FetchSlots, because its Ready guard would
		/// otherwise refuse the refresh.
		/// </summary>
		private void DeclineInvitationSuccess()
		{
			stateMachine.ApplyTransition(NetworkTransitions.DeclineInvitationSuccess);

			// Fetch the remaining slot info
			FetchSlots(false);
		}
		
		/// <summary>
		/// Both outcomes apply RequestGamePending and return to Ready. When start is true, the
		/// StartGame message carries the game data and Data is left unchanged; otherwise the
		/// returned data replaces Data.
		/// </summary>
		private void RequestGameResult(bool start, MultiplayerData data, GameData startGame)
		{
			if (start)
			{
				Debug.Log(LogFilter.Multiplayer, "Found the other player ! The client can now enter game.");

				// Notify the UI to close all windows for MP state
				MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.StartGame, startGame);

				// Keep the request active
				stateMachine.ApplyTransition(NetworkTransitions.RequestGamePending);
			}
			else
			{
				Debug.Log(LogFilter.Multiplayer, "Other player not found yet. Request set as pending.");
				
				this.data = data;
				stateMachine.ApplyTransition(NetworkTransitions.RequestGamePending);
			}
		}
		
		/// <summary>
		/// The missions list is written into the caller's request object before that object is
		/// handed to the match maker.
		/// </summary>
		public void AcceptInvitation(GameRequest request, ArrayList allMissions)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Sending accept invitation request");
			stateMachine.ApplyTransition(NetworkTransitions.AcceptInvitation);
			
			request.AllMissions = allMissions;
			
			matchMaker.SetGameRequest(request);
			matchMaker.JoinRoom();
		}
		
		/// <summary>
		/// The StartGame message is posted before the machine leaves AcceptingInvitation for Ready.
		/// </summary>
		private void AcceptInvitationResult(GameData startGame)
		{
			Debug.Log(LogFilter.Multiplayer, "Invitation is accepted! The client can now enter game.");

			MessageBroker.Instance.SendMessage(CombatViewQueues.MultiplayerQueue, this, MultiplayerMessages.StartGame, startGame);
			
			stateMachine.ApplyTransition(NetworkTransitions.AcceptInvitationSuccess);
		}
		
		/// <summary>
		/// First step of entering a game: Ready moves to StartingGame, then EnterGame asks the
		/// match maker for a server. ReceivedGameServer and GameRoomJoined complete the flow.
		/// </summary>
		public void JoinGame(GameData data)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			stateMachine.ApplyTransition(NetworkTransitions.JoinGame);
			EnterGame(data);
		}
				
		/// <summary>
		/// RevokeGame and RevokeRequest share the RevokingGame state and its success result. They
		/// differ only in whether a started game or a pending request is handed to the match maker.
		/// </summary>
		public void RevokeGame(GameData data)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}

			Debug.Log(LogFilter.Multiplayer, "Sending RevokeGame request for the game");
			stateMachine.ApplyTransition(NetworkTransitions.RevokeGame);
			matchMaker.SetGame(data);
			matchMaker.JoinRoom();
		}

		public void RevokeRequest(GameRequest request)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Sending RevokeGame request for the GameRequest");
			stateMachine.ApplyTransition(NetworkTransitions.RevokeGame);
			matchMaker.SetGameRequest(request);
			matchMaker.JoinRoom();
		}

		/// <summary>
		/// The data goes to the match maker only after entering SendingToCloud; the success event
		/// carries no payload back.
		/// </summary>
		public void SendToCloud(CloudData data)
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Sending SendToCloud request");
			stateMachine.ApplyTransition(NetworkTransitions.SendToCloud);
			matchMaker.SetCloudData(data);
			matchMaker.JoinRoom();
		}

		/// <summary>
		/// No payload is set; the match maker's answer comes back through ReceiveFromCloudSuccess,
		/// which stores it in Cloud.
		/// </summary>
		public void ReceiveFromCloud()
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Sending ReceiveFromCloud request");
			stateMachine.ApplyTransition(NetworkTransitions.ReceiveFromCloud);
			matchMaker.JoinRoom();
		}

		/// <summary>
		/// Guarded on StartingGame, which JoinGame has just entered. It gives the match maker the
		/// game so the match maker can answer with a server through RequestGameServerSuccess.
		/// </summary>
		private void EnterGame(GameData gameData)
		{
			if (!AssertState(NetworkStates.StartingGame))
			{
				return;
			}
			
			matchMaker.SetGame(gameData);
			matchMaker.JoinRoom();
		}

		/// <summary>
		/// Ignored outside StartingGame. Points the game manager at the host and port returned for
		/// this game and joins its room; the join is reported back through GameRoomJoined.
		/// </summary>
		private void ReceivedGameServer(GameData gameData, string host, int port)
		{
			if (!AssertState(NetworkStates.StartingGame))
			{
				return;
			}
			
			Debug.Log(LogFilter.Multiplayer, "Entering the game: " + gameData.UUID + " " + host + " " + port);
			game.SetServer(host, port);
			
			game.JoinRoom(gameData);
		}
		
		
		/// <summary>
		/// Stops acknowledgements and drops the connection before leaving the Game state, then
		/// tears down the game manager, the selection and the game controller in that order. It has
		/// no state guard, which lets FinishError use it too.
		/// </summary>
		public void ExitGame()
		{
			MPGameManager.Instance.StopAcknowledge();
			SFSManager.Instance.Disconnect();
			stateMachine.ApplyTransition(NetworkTransitions.ExitGame);
			game.ExitGame();
			ViewManager.Instance.ClearSelection();
			GameController.Instance.ExitGame();
		}

		/// <summary>
		/// Moves StartingGame to Game before loading, so the state is already Game while LoadGame
		/// runs.
		/// </summary>
		private void GameRoomJoined()
		{
			Debug.Log(LogFilter.Multiplayer, "Joined the game room. Will now load the state.");
			stateMachine.ApplyTransition(NetworkTransitions.JoinGameSuccess);
			game.LoadGame();
		}

		/// <summary>
		/// Returns the machine from Failure to Ready first, then leaves the game if the game or
		/// loading scene is still loaded.
		/// </summary>
		public void FinishError()
		{
			stateMachine.ApplyTransition(NetworkTransitions.FailureHandled);

			if (Scenes.IsLoaded(Scenes.Game, Scenes.Loading))
			{
				ExitGame();
			}
		}
		
		/// <summary>
		/// Enters the lobby in two steps: Ready moves to StartingLobby, then the lobby manager
		/// joins its room. The state reaches Lobby only when LobbyRoomJoined is called.
		/// </summary>
		public void JoinLobby()
		{
			if (!AssertState(NetworkStates.Ready))
			{
				return;
			}
			
			stateMachine.ApplyTransition(NetworkTransitions.JoinLobby);
			EnterLobby();
		}
		
		private void EnterLobby()
		{
			if (!AssertState(NetworkStates.StartingLobby))
			{
				return;
			}
			
			lobby.JoinRoom();
		}

		public void LobbyRoomJoined()
		{
			Debug.Log(LogFilter.Multiplayer, "Joined the lobby room. Will now load the state.");
			stateMachine.ApplyTransition(NetworkTransitions.JoinLobbySuccess);
		}
		
		/// <summary>
		/// Clears the lobby's main room and disconnects before returning Lobby to Ready.
		/// </summary>
		public void ExitLobby()
		{
			LobbyManager.Instance.LobbyMainRoom = null;
			
			SFSManager.Instance.Disconnect();
			
			stateMachine.ApplyTransition(NetworkTransitions.ExitLobby);
		}

		/// <summary>
		/// Treats a response as failed only when it has a failed key set to true; a response
		/// without the key counts as success. The failure is only logged here, and the caller
		/// decides how to react.
		/// </summary>
		public bool CheckFailure(ISFSObject data)
		{
			if (!data.ContainsKey("failed"))
			{
				// Not a generic response, no failure
				return false;
			}
			
			if (data.GetBool("failed"))
			{
				Debug.LW("Request failed on state "+State+" : "+data.GetUtfString("failedMessage"));
				return true;
			}
			
			return false;
		}
		#endregion

		#region Helper methods
		/// <summary>
		/// Converts milliseconds since 1970-01-01 into a DateTime by multiplying by
		/// TimeSpan.TicksPerMillisecond, which is 10,000. Example: 1500 gives 15,000,000 ticks, or
		/// 1.5 seconds, so the result is 1970-01-01 00:00:01.5. The Kind of the result is
		/// Unspecified.
		/// </summary>
		public static DateTime DateFromJavaTimestamp(long timestamp)
		{
			DateTime dt = new DateTime(1970, 1, 1);
			long millisecondTicks = timestamp * TimeSpan.TicksPerMillisecond;
			TimeSpan ts = new TimeSpan(millisecondTicks);
			
			DateTime utc = dt + ts;
			return utc;
		}
		
		/// <summary>
		/// Posts the error to the network view queue that this manager subscribes to. It therefore
		/// comes back through OnMessage into HandleNetworkError and fails the current request. The
		/// server's failedMessage text replaces the default when present.
		/// </summary>
		public static void SendNetworkError(ISFSObject data)
		{
			// Custom error message
			string error = "Request failed";
			
			// Show exact message based on type 
			// as implemented in the server:
			if (data != null && data.ContainsKey("failedMessage"))
			{
				error = data.GetUtfString("failedMessage");
			}

			MessageBroker.Instance.SendMessage(CombatViewQueues.NetworkViewQueue, Instance, NetworkViewMessages.NetworkError, error);
		}

		/// <summary>
		/// Chooses the text the same way as SendNetworkError but only shows a notification; the
		/// state machine is not touched.
		/// </summary>
		public static void ShowNetworkError(ISFSObject data)
		{
			// Custom error message
			string error = "Request failed";
			
			// Show exact message based on type 
			// as implemented in the server:
			if (data != null && data.ContainsKey("failedMessage"))
			{
				error = data.GetUtfString("failedMessage");
			}

			GUI.NetworkNotification.Show (error, true, null);
		}
		#endregion
		
		/// <summary>
		/// Unpacks each network view message into typed values, using defaults for missing keys,
		/// and forwards it to the matching handler. Messages from other queues are ignored.
		/// </summary>
		public void OnMessage(string queueName, Message message)
		{
			if (queueName == CombatViewQueues.NetworkViewQueue)
			{
				if (message.Is(NetworkViewMessages.JoinedRoom))
				{
					Room room = message.MessageObject as Room;
					HandleJoinedRoom(room);
				}
				else if (message.Is(NetworkViewMessages.MessageReceived))
				{
					// Server commands arrive as a hashtable holding the command name, its
					// parameters and the source room id, which defaults to -1 when absent.
					Hashtable hash = message.MessageObject as Hashtable;
					string cmd = hash.Read<string>("cmd", string.Empty);
					SFSObject data = hash.Read<SFSObject>("params", null);
					int sourceRoom = hash.Read<int>("sourceRoom", -1);						
					HandleAsyncMessage(sourceRoom, cmd, data);
				}
				else if (message.Is(NetworkViewMessages.NetworkError))
				{
					string error = message.MessageObject.ToString();
					HandleNetworkError(error, -1);
				}
				else if (message.Is(NetworkViewMessages.JoinRoomFailed))
				{
					string errorMessage = message.MessageObject.ToString();
					HandleJoinRoomFailed(errorMessage);
				}
				else if (message.Is(NetworkViewMessages.LobbyMessage))
				{
					Hashtable data = message.MessageObject as Hashtable;
					bool isPrivate = data.Read<bool>("private", false);
					Room room = data.Read<Room>("room", null);
					User sender = data.Read<User>("sender", null);
					string msg = data.Read<string>("msg", string.Empty);
					HandleLobbyMessage(isPrivate, sender, room, msg);
				}
				else if (message.Is(NetworkViewMessages.ConnectionLost))
				{
					string errorMsg = message.MessageObject.ToString();
					HandleConnectionLost(errorMsg);
				}
				else if (message.Is(NetworkViewMessages.RoomUserChange))
				{
					Hashtable hash = message.MessageObject as Hashtable;
					bool enterRoom = hash.Read<bool>("enterRoom", true);
					User user = hash.Read<User>("user", null);
					Room room = hash.Read<Room>("room", null);
					
					HandleRoomUserChange(enterRoom, user, room);
				}
				else if (message.Is(NetworkViewMessages.RoomUserCountChange))
				{
					Hashtable hash = message.MessageObject as Hashtable;
					Room room = hash.Read<Room>("room", null);
					int nCount = hash.Read<int>("nCount", 0);
					
					HandleRoomUserCountChange(room, nCount);
				}
				else if (message.Is(NetworkViewMessages.RoomCapacityChange))
				{
					// A capacity change carries only the room, so it reuses the user-count handler
					// with the room's current user count, or 0 when the object is not a Room.
					Room room = message.MessageObject as Room;
					int nCount = room != null ? room.UserCount : 0;

					HandleRoomUserCountChange(room, nCount);
				}
				else if (message.Is(NetworkViewMessages.RoomCreateResult))
				{
					Hashtable data = message.MessageObject as Hashtable;
					// Missing keys default to success true, an empty message and code 0.
					bool success = data.Read<bool>("success", true);
					Room room = data.Read<Room>("room", null);
					string msg = data.Read<string>("msg", string.Empty);
					int errorCode = data.Read<int>("code", 0);
					HandleRoomCreateResult(success, room, msg, errorCode);
				}
				else if (message.Is(NetworkViewMessages.RoomRemove))
				{
					Room room = message.MessageObject as Room;
					HandleRoomRemove(room);
				}
				else if (message.Is(NetworkViewMessages.RoomVariablesUpdate))
				{
					Hashtable data = message.MessageObject as Hashtable;
					Room room = data.Read<Room>("room", null);
					ArrayList changedVars = data.Read<ArrayList>("changedVars", null);
					HandleRoomVariablesUpdate(room, changedVars);
				}
				else if (message.Is(NetworkViewMessages.UserVariablesUpdate))
				{
					Hashtable data = message.MessageObject as Hashtable;
					User user = data.Read<User>("user", null);
					ArrayList changedVars = data.Read<ArrayList>("changedVars", null);
					HandleUserVariablesUpdate(user, changedVars);
				}
				else if (message.Is(NetworkViewMessages.LoginError))
				{
					// Stops notifications on every login error. A code equal to LOGIN_BAD_ZONENAME
					// keeps the stored credentials and reports that the client is out of date; any
					// other code clears the credentials first. Both paths pass the code on, so
					// ErrorCode keeps it.
					NotificationsReader.Instance.StopRead();
					Hashtable data = message.MessageObject as Hashtable;
					short code = data.Read<short>("code", -1);
					if (code == LOGIN_BAD_ZONENAME)
					{
						Debug.LogWarning("Client requires update to match the server version !");
						HandleNetworkError(Localizer.GetText("MP_TEXT_CLIENTOLD"), code);
					}
					else
					{
						PlayerProfile.Instance.NetworkData.ClearCredentials();
						string msg = data.Read<string>("message", "unknown error");
						Debug.LogError("Login error: "+msg );
						HandleNetworkError(Localizer.GetText("MP_TEXT_LOGIN_ERROR"), code);
					}
				}
			}
		}
	}
}
