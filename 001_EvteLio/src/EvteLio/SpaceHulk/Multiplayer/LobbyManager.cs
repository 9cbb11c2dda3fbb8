/*
 * Relays lobby-server outcomes to game code through C# events and starts the lobby connection.
 * JoinRoom passes the lobby's host, port, zone and room name to SFSManager, together with the
 * player's credentials. Those four settings are read from ConnectionData for ServerType.Lobby on
 * every access. Room joins, messages, account results and cloud results come back through the
 * Handle methods, which mostly forward their arguments unchanged to the matching event. The shared
 * instance is not held here but taken from MultiplayerManager.
 */
using System;

using dk.evtelio.sh.data;

using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public class LobbyManager
	{
		/// <summary>
		/// Resolved on every access, so it always returns whatever Lobby object MultiplayerManager
		/// holds at that moment; nothing is cached in this class.
		/// </summary>
		public static LobbyManager Instance { get { return MultiplayerManager.Instance.Lobby; } }

		public static string Host { get { return ConnectionData.Instance.GetHost(ServerType.Lobby); } }
		public static int Port { get { return ConnectionData.Instance.GetPort(ServerType.Lobby); } }
		public static string Zone { get { return ConnectionData.Instance.GetZone(ServerType.Lobby); } }
		public static string LobbyRoom { get { return ConnectionData.Instance.GetRoom(ServerType.Lobby); } }

		/// <summary>
		/// Set by HandleJoinedRoom when the joined room's name equals LobbyRoom; it stays null
		/// until that happens.
		/// </summary>
		public Room LobbyMainRoom { get; set; }

		public LobbyManager()
		{
		}

		#region Events, not Unity, Sorry

		public event LobbyMessageDelegate LobbyMessage;
		public delegate void LobbyMessageDelegate(
			bool isPrivate,
			User sender,
			Room room,
			string msg
		);

		public event RoomUserChangeDelegate RoomUserChange;
		public delegate void RoomUserChangeDelegate(
			bool enterRoom,
			User user,
			Room room
		);

		public event RoomUserCountChangeDelegate RoomUserCountChange;
		public delegate void RoomUserCountChangeDelegate(
			Room room,
			int nCount
		);

		public event RoomCreateResultDelegate RoomCreateResult;
		public delegate void RoomCreateResultDelegate(
			bool success,
			Room room,
			string errorMsg,
			int errorCode
		);

		public event RoomJoinResultDelegate RoomJoinResult;
		public delegate void RoomJoinResultDelegate(
			bool success,
			Room room,
			string errorMsg
		);

		public event ConnectionLostDelegate ConnectionLost;
		public delegate void ConnectionLostDelegate(
			string errorMsg
		);

		public event RoomRemoveDelegate RoomRemove;
		public delegate void RoomRemoveDelegate(Room room);

		public event MatchRoomUpdateDelegate MatchRoomUpdate;
		public delegate void MatchRoomUpdateDelegate(int sourceRoom, MatchRoomInfo matchRoomInfo);

		public event KickedMatchRoomDelegate KickedMatchRoom;
		public delegate void KickedMatchRoomDelegate(int sourceRoom, int roomId, int userId);

		/// <summary>
		/// Raised from LobbyManagerUtils.GetUserSlots after a successful server reply, before
		/// MultiplayerManager.Instance.Data is replaced with the same object.
		/// </summary>
		public event GetUserSlotsDelegate GetUserSlots;

		public delegate void GetUserSlotsDelegate(MultiplayerData mpData);

		public event IdRequestSuccessDelegate IdRequestSuccess;

		public delegate void IdRequestSuccessDelegate(string name, string pass, int accountId);

		/// <summary>
		/// Raised from LobbyManagerUtils.CreateAccount with the account id from the server reply,
		/// plus the nickname, user name and password the caller submitted.
		/// </summary>
		public event AccountSuccessDelegate CreateAccountSuccess;
		public delegate void AccountSuccessDelegate(int id, string nickName, string userName, string password);

		public event LoginSuccessDelegate LoginSuccess;
		/// <summary>
		/// Raised from LobbyManagerUtils.Login: the id and nickname come from the reply, while the
		/// user name and password are the ones passed to Login.
		/// </summary>
		public delegate void LoginSuccessDelegate(int id, string nickName, string userName, string password);

		public event SyncFromCloudDelegate SyncFromCloud;
		/// <summary>
		/// receivedData is null when the server reports that no cloud data is stored.
		/// </summary>
		public delegate void SyncFromCloudDelegate(CloudData receivedData);

		public event SyncToCloudDelegate SyncToCloud;
		public delegate void SyncToCloudDelegate();

		#endregion

		public void JoinRoom()
		{
			// The combined user name is lowercased with the invariant culture, so the login string
			// does not change with the device locale; the password is passed as stored in the
			// profile.
			SFSManager.Instance.JoinRoom(
				Host, Port, Zone, LobbyRoom,
				PlayerProfile.Instance.NetworkData.CombinedUserName.ToLowerInvariant(),
				PlayerProfile.Instance.NetworkData.UserPassword
				);
		}

		public void HandleJoinedRoom(Room room)
		{
			// Joins are accepted only while the lobby is starting or already active; in any other
			// state the join is logged and ignored, and neither LobbyMainRoom nor any event is
			// touched.
			if((MultiplayerManager.Instance.State != NetworkStates.StartingLobby) && (MultiplayerManager.Instance.State != NetworkStates.Lobby)) {
				Debug.LogError("LobbyManager: joined room: " + room.Name + " but the state is: " + MultiplayerManager.Instance.State + ". Check the room names configured properly");
				return;
			}
			// Joining the configured lobby room completes lobby startup through
			// MultiplayerManager. Any other room, such as a match room, is reported to
			// RoomJoinResult listeners as a success.
			if(room.Name == LobbyRoom) {
				LobbyMainRoom = room;
				MultiplayerManager.Instance.LobbyRoomJoined();
			} else {
				// Raising an event with no subscriber throws NullReferenceException; only
				// MatchRoomUpdate, failed joins and ConnectionLost are null-checked, so the other
				// handlers need a listener attached.
				RoomJoinResult.Invoke(true, room, null);
			}
		}

		public void HandleJoinRoomFailed(string errorMessage)
		{
			// A failed join has no room, so listeners receive null for it together with the error
			// text.
			if(RoomJoinResult != null) {
				RoomJoinResult.Invoke(false, null, errorMessage);
			}
		}

		public void HandleLobbyMessage(bool isPrivate, User sender, Room room, string msg)
		{
			LobbyMessage.Invoke(isPrivate, sender, room, msg);
		}

		public void HandleRoomUserChange(bool enterRoom, User user, Room room)
		{
			RoomUserChange.Invoke(enterRoom, user, room);
		}

		public void HandleRoomUserCountChange(Room room, int nCount)
		{
			RoomUserCountChange.Invoke(room, nCount);
		}

		public void HandleRoomCreateResult(bool success, Room room, string errorMsg, int errorCode)
		{
			RoomCreateResult.Invoke(success, room, errorMsg, errorCode);
		}

		public void HandleRoomRemove(Room room)
		{
			RoomRemove.Invoke(room);
		}

		public void HandleConnectionLost(string errorMsg)
		{
			if(ConnectionLost != null) {
				ConnectionLost.Invoke(errorMsg);
			}
		}

		public void HandleRoomVariablesUpdate(Room room, System.Collections.ArrayList changedVars)
		{

		}

		public void HandleUserVariablesUpdate(User user, System.Collections.ArrayList changedVars)
		{

		}

		public void HandleUpdateMatchRoom(int sourceRoom, MatchRoomInfo matchRoomInfo)
		{
			if(MatchRoomUpdate != null) {
				MatchRoomUpdate.Invoke(sourceRoom, matchRoomInfo);
			}
		}

		public void HandleKickedMatchRoom(int sourceRoom, int roomId, int userId)
		{
			KickedMatchRoom.Invoke(sourceRoom, roomId, userId);
		}

		public void HandleGetUserSlots(MultiplayerData mpData)
		{
			GetUserSlots.Invoke(mpData);
		}

		public void HandleIdRequestSuccess(string name, string pass, int accountId)
		{
			IdRequestSuccess.Invoke(name, pass, accountId);
		}

		public void HandleCreateAccountSuccess(int id, string nickName, string userName, string password)
		{
			CreateAccountSuccess.Invoke(id, nickName, userName, password);
		}

		public void HandleLoginSuccess(int id, string nickName, string userName, string password)
		{
			LoginSuccess.Invoke(id, nickName, userName, password);
		}

		public void HandleSyncToCloud()
		{
			SyncToCloud.Invoke();
		}

		public void HandleSyncFromCloud(CloudData receivedData)
		{
			SyncFromCloud.Invoke(receivedData);
		}

		/// <summary>
		/// Drops every subscriber at once, so after this call any handler except
		/// HandleUpdateMatchRoom, HandleJoinRoomFailed and HandleConnectionLost throws until
		/// listeners are attached again.
		/// </summary>
		public void RemoveCallbacks()
		{
			LobbyMessage = null;
			RoomUserChange = null;
			RoomUserCountChange = null;
			RoomCreateResult = null;
			RoomJoinResult = null;
			ConnectionLost = null;
			RoomRemove = null;
			MatchRoomUpdate = null;
			KickedMatchRoom = null;
			GetUserSlots = null;
			IdRequestSuccess = null;
			CreateAccountSuccess = null;
			LoginSuccess = null;
			SyncFromCloud = null;
			SyncToCloud = null;
		}
	}
}
