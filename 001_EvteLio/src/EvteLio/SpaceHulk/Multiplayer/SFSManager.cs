using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.Core;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace EvteLio.SpaceHulk.Multiplayer
{
	/// <summary>
	/// Holds the game's one SmartFox connection. JoinRoom connects, logs in to the zone and joins
	/// the room; every server event is posted to CombatViewQueues.NetworkViewQueue as a
	/// NetworkViewMessages message for MultiplayerManager. SendAssured sends an extension request
	/// and hands the server's reply, which comes back under the same command name, to its
	/// callback; extension messages no request waits for are posted as MessageReceived.
	/// It also runs the per-frame update of the multiplayer game.
	/// </summary>
	public class SFSManager : MonoBehaviour
	{
		/// <summary>
		/// Seconds an assured request waits for its reply before it counts as a network error.
		/// </summary>
		public static readonly float AssuredTimeOut = 30.0f;

		private static SFSManager instance;
		private static SmartFox smartFox;

		private string zone = string.Empty;
		private string roomToJoin = string.Empty;
		private string userName = string.Empty;
		private string password = string.Empty;
		private string joinedRoomName = string.Empty;
		private bool loggedIn;
		private Dictionary<string, AssuredMessage> assuredMessages = new Dictionary<string, AssuredMessage>();

		public static SFSManager Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject go = new GameObject("SFSManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<SFSManager>();
				}
				return instance;
			}
		}

		/// <summary>
		/// The client of the last JoinRoom; null before the first one.
		/// </summary>
		public static SmartFox SmartFoxClient
		{
			get { return smartFox; }
		}

		/// <summary>
		/// Connected and logged in to a zone.
		/// </summary>
		public bool ReadySimple
		{
			get { return smartFox != null && smartFox.IsConnected && loggedIn; }
		}

		/// <summary>
		/// The server's id of this client's user, or -1 while not logged in.
		/// </summary>
		public int UserID
		{
			get { return (smartFox != null && smartFox.MySelf != null) ? smartFox.MySelf.Id : -1; }
		}

		#region Connection
		/// <summary>
		/// Drops any current connection, then connects to host:port, logs in to the zone with the
		/// given user and password and joins the room. Ends in JoinedRoom, or in NetworkError,
		/// LoginError or JoinRoomFailed.
		/// </summary>
		public void JoinRoom(string host, int port, string zone, string room, string user, string pass)
		{
			Disconnect();

			this.zone = zone;
			this.roomToJoin = room;
			this.userName = user;
			this.password = pass;

			smartFox = new SmartFox();
			AddListeners();
			smartFox.Connect(host, port);
		}

		/// <summary>
		/// Joins another room of the zone this client is logged in to.
		/// </summary>
		public void JoinRoom(string roomName)
		{
			smartFox.Send(new JoinRoomRequest(roomName));
		}

		public void JoinRoom(Room room)
		{
			JoinRoom(room.Name);
		}

		/// <summary>
		/// Leaves the room; requests without a room go to roomToSelect from then on.
		/// </summary>
		public void LeaveRoom(Room room, string roomToSelect)
		{
			smartFox.Send(new LeaveRoomRequest(room));
			SetJoinedRoomName(roomToSelect);
		}

		/// <summary>
		/// Names the room that Send and SendAssured without a room argument go to.
		/// </summary>
		public void SetJoinedRoomName(string roomName)
		{
			joinedRoomName = roomName;
		}

		/// <summary>
		/// Closes the connection without reporting ConnectionLost; requests still waiting for a
		/// reply are dropped.
		/// </summary>
		public void Disconnect()
		{
			assuredMessages.Clear();
			loggedIn = false;
			joinedRoomName = string.Empty;

			if (smartFox != null)
			{
				smartFox.RemoveAllEventListeners();
				if (smartFox.IsConnected)
				{
					smartFox.Disconnect();
				}
			}
		}

		/// <summary>
		/// Disconnect for the error path: the failed request's callbacks must not run afterwards.
		/// </summary>
		public void DisconnectOnError()
		{
			Debug.LW("Disconnecting from the server after an error");
			Disconnect();
		}
		#endregion

		#region Sending
		public void Send(string cmd)
		{
			Send(cmd, new SFSObject());
		}

		public void Send(string cmd, ISFSObject data)
		{
			Send(cmd, data, GetJoinedRoom());
		}

		public void Send(string cmd, ISFSObject data, Room room)
		{
			if (!ReadySimple)
			{
				Debug.LW("Not connected, dropping request: " + cmd);
				return;
			}
			smartFox.Send(new ExtensionRequest(cmd, data, room));
		}

		public void SendAssured(string cmd, AssuredMessageDelegate callback)
		{
			SendAssured(cmd, new SFSObject(), callback);
		}

		public void SendAssured(string cmd, ISFSObject data, AssuredMessageDelegate callback)
		{
			SendAssured(cmd, data, GetJoinedRoom(), callback);
		}

		/// <summary>
		/// Sends the request and waits AssuredTimeOut seconds for the reply with the same command
		/// name; a missing reply becomes a NetworkError.
		/// </summary>
		public void SendAssured(string cmd, ISFSObject data, Room room, AssuredMessageDelegate callback)
		{
			AssuredMessage message = new AssuredMessage(callback);
			message.TimeOut = AssuredTimeOut;
			assuredMessages[cmd] = message;
			Send(cmd, data, room);
		}

		public void SendPublicMessage(string message, ISFSObject data, Room room)
		{
			smartFox.Send(new PublicMessageRequest(message, data, room));
		}
		#endregion

		#region Lookups
		public User GetUserById(int userId)
		{
			if (smartFox == null)
			{
				return null;
			}
			if (smartFox.MySelf != null && smartFox.MySelf.Id == userId)
			{
				return smartFox.MySelf;
			}
			foreach (Room room in smartFox.RoomList)
			{
				foreach (User user in room.UserList)
				{
					if (user.Id == userId)
					{
						return user;
					}
				}
			}
			return null;
		}

		public Room GetRoom(int roomId)
		{
			if (smartFox == null)
			{
				return null;
			}
			foreach (Room room in smartFox.RoomList)
			{
				if (room.Id == roomId)
				{
					return room;
				}
			}
			return null;
		}

		private Room GetJoinedRoom()
		{
			Room room = null;
			if (!string.IsNullOrEmpty(joinedRoomName))
			{
				room = smartFox.GetRoomByName(joinedRoomName);
			}
			return room != null ? room : smartFox.LastJoinedRoom;
		}
		#endregion

		#region Frame update
		void Update()
		{
			if (smartFox != null)
			{
				smartFox.ProcessEvents();
			}

			UpdateAssuredTimeOuts();

			if (MultiplayerManager.Instance.State == NetworkStates.Game)
			{
				MPGameManager.Instance.Update();
			}
		}

		private void UpdateAssuredTimeOuts()
		{
			string expired = null;
			foreach (KeyValuePair<string, AssuredMessage> pair in assuredMessages)
			{
				pair.Value.TimeOut -= Time.deltaTime;
				if (pair.Value.TimeOut <= 0.0f)
				{
					expired = pair.Key;
				}
			}

			if (expired != null)
			{
				assuredMessages.Remove(expired);
				Post(NetworkViewMessages.NetworkError, "No response from the server: " + expired);
			}
		}
		#endregion

		#region Server events
		private void AddListeners()
		{
			smartFox.AddEventListener(SFSEvent.CONNECTION, OnConnection);
			smartFox.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
			smartFox.AddEventListener(SFSEvent.LOGIN, OnLogin);
			smartFox.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
			smartFox.AddEventListener(SFSEvent.ROOM_JOIN, OnRoomJoin);
			smartFox.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, OnRoomJoinError);
			smartFox.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
			smartFox.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
			smartFox.AddEventListener(SFSEvent.PRIVATE_MESSAGE, OnPrivateMessage);
			smartFox.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
			smartFox.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
			smartFox.AddEventListener(SFSEvent.USER_COUNT_CHANGE, OnUserCountChange);
			smartFox.AddEventListener(SFSEvent.ROOM_ADD, OnRoomAdd);
			smartFox.AddEventListener(SFSEvent.ROOM_CREATION_ERROR, OnRoomCreationError);
			smartFox.AddEventListener(SFSEvent.ROOM_REMOVE, OnRoomRemove);
			smartFox.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
			smartFox.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariablesUpdate);
			smartFox.AddEventListener(SFSEvent.ROOM_CAPACITY_CHANGE, OnRoomCapacityChange);
		}

		private void OnConnection(BaseEvent evt)
		{
			if ((bool)evt.Params["success"])
			{
				smartFox.Send(new LoginRequest(userName, password, zone));
			}
			else
			{
				Post(NetworkViewMessages.NetworkError, Localizer.GetText("MENU_TEXT_MP_MANAGER_CONNECTIONERROR"));
			}
		}

		private void OnConnectionLost(BaseEvent evt)
		{
			loggedIn = false;
			Post(NetworkViewMessages.ConnectionLost, evt.Params["reason"]);
		}

		private void OnLogin(BaseEvent evt)
		{
			loggedIn = true;
			smartFox.Send(new JoinRoomRequest(roomToJoin));
		}

		private void OnLoginError(BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["code"] = (short)evt.Params["errorCode"];
			data["message"] = evt.Params["errorMessage"];
			Post(NetworkViewMessages.LoginError, data);
		}

		private void OnRoomJoin(BaseEvent evt)
		{
			Room room = (Room)evt.Params["room"];
			joinedRoomName = room.Name;
			Post(NetworkViewMessages.JoinedRoom, room);
		}

		private void OnRoomJoinError(BaseEvent evt)
		{
			Post(NetworkViewMessages.JoinRoomFailed, evt.Params["errorMessage"]);
		}

		private void OnExtensionResponse(BaseEvent evt)
		{
			string cmd = (string)evt.Params["cmd"];
			SFSObject data = evt.Params["params"] as SFSObject;

			AssuredMessage assured;
			if (assuredMessages.TryGetValue(cmd, out assured))
			{
				assuredMessages.Remove(cmd);
				assured.Callback(data);
				return;
			}

			Hashtable hash = new Hashtable();
			hash["cmd"] = cmd;
			hash["params"] = data;
			hash["sourceRoom"] = evt.Params["sourceRoom"];
			Post(NetworkViewMessages.MessageReceived, hash);
		}

		private void OnPublicMessage(BaseEvent evt)
		{
			PostLobbyMessage(false, evt);
		}

		private void OnPrivateMessage(BaseEvent evt)
		{
			PostLobbyMessage(true, evt);
		}

		private void PostLobbyMessage(bool isPrivate, BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["private"] = isPrivate;
			data["room"] = evt.Params["room"];
			data["sender"] = evt.Params["sender"];
			data["msg"] = evt.Params["message"];
			Post(NetworkViewMessages.LobbyMessage, data);
		}

		private void OnUserEnterRoom(BaseEvent evt)
		{
			PostRoomUserChange(true, evt);
		}

		private void OnUserExitRoom(BaseEvent evt)
		{
			PostRoomUserChange(false, evt);
		}

		private void PostRoomUserChange(bool enterRoom, BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["enterRoom"] = enterRoom;
			data["user"] = evt.Params["user"];
			data["room"] = evt.Params["room"];
			Post(NetworkViewMessages.RoomUserChange, data);
		}

		private void OnUserCountChange(BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["room"] = evt.Params["room"];
			data["nCount"] = evt.Params["uCount"];
			Post(NetworkViewMessages.RoomUserCountChange, data);
		}

		private void OnRoomAdd(BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["success"] = true;
			data["room"] = evt.Params["room"];
			data["msg"] = string.Empty;
			data["code"] = 0;
			Post(NetworkViewMessages.RoomCreateResult, data);
		}

		private void OnRoomCreationError(BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["success"] = false;
			data["room"] = null;
			data["msg"] = evt.Params["errorMessage"];
			data["code"] = evt.Params["errorCode"];
			Post(NetworkViewMessages.RoomCreateResult, data);
		}

		private void OnRoomRemove(BaseEvent evt)
		{
			Post(NetworkViewMessages.RoomRemove, evt.Params["room"]);
		}

		private void OnRoomVariablesUpdate(BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["room"] = evt.Params["room"];
			data["changedVars"] = evt.Params["changedVars"];
			Post(NetworkViewMessages.RoomVariablesUpdate, data);
		}

		private void OnUserVariablesUpdate(BaseEvent evt)
		{
			Hashtable data = new Hashtable();
			data["user"] = evt.Params["user"];
			data["changedVars"] = evt.Params["changedVars"];
			Post(NetworkViewMessages.UserVariablesUpdate, data);
		}

		private void OnRoomCapacityChange(BaseEvent evt)
		{
			Post(NetworkViewMessages.RoomCapacityChange, evt.Params["room"]);
		}

		private void Post(NetworkViewMessages message, object data)
		{
			MessageBroker.Instance.SendMessage(CombatViewQueues.NetworkViewQueue, this, message, data);
		}
		#endregion
	}
}
