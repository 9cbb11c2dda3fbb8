// Stands in for the SmartFox client object: connection, requests, queued events, zone/room/user view. It reaches a
// server stand-in registered in process, else the server stand-in program on a loopback socket (ServerLink.cs).
using System.Collections;
using System.Collections.Generic;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using Sfs2X.Entities.Managers;
using Sfs2X.Requests;

namespace Sfs2X
{
	public class SmartFox
	{
		public const int DefaultPort = 9933;

		private readonly Dictionary<string, EventListenerDelegate> listeners = new Dictionary<string, EventListenerDelegate>();
		private readonly Queue<BaseEvent> pendingEvents = new Queue<BaseEvent>();
		private readonly Queue<ISFSObject> wireEvents = new Queue<ISFSObject>();
		private readonly SFSRoomManager roomManager = new SFSRoomManager();
		private readonly SFSUserManager userManager = new SFSUserManager();
		private IServerStandIn server;
		private User mySelf;
		private Room lastJoinedRoom;
		private string currentZone;

		public SmartFox() : this(false)
		{
		}

		public SmartFox(bool debug)
		{
			Debug = debug;
			ThreadSafeMode = true;
		}

		public bool Debug { get; set; }

		/// <summary>
		/// True (the default): events wait in a queue until ProcessEvents, which the game calls once per
		/// frame. False: listeners run as soon as an event arrives.
		/// </summary>
		public bool ThreadSafeMode { get; set; }

		public bool IsConnected
		{
			get { return server != null; }
		}

		public string CurrentIp { get; private set; }
		public int CurrentPort { get; private set; }

		public string CurrentZone
		{
			get { return currentZone; }
		}

		public User MySelf
		{
			get { return mySelf; }
		}

		public Room LastJoinedRoom
		{
			get { return lastJoinedRoom; }
		}

		public List<Room> RoomList
		{
			get { return roomManager.GetRoomList(); }
		}

		public List<Room> JoinedRooms
		{
			get { return roomManager.GetJoinedRooms(); }
		}

		public SFSRoomManager RoomManager
		{
			get { return roomManager; }
		}

		public SFSUserManager UserManager
		{
			get { return userManager; }
		}

		public Room GetRoomById(int id)
		{
			return roomManager.GetRoomById(id);
		}

		public Room GetRoomByName(string name)
		{
			return roomManager.GetRoomByName(name);
		}

		public List<Room> GetRoomListFromGroup(string groupId)
		{
			return roomManager.GetRoomListFromGroup(groupId);
		}

		// ------------------------------------------------------------------ connection

		public void Connect(string host)
		{
			Connect(host, DefaultPort);
		}

		/// <summary>
		/// Reaches a server stand-in registered for host and port, else the server stand-in program
		/// listening there; otherwise a CONNECTION event with success false follows.
		/// </summary>
		public void Connect(string host, int port)
		{
			if (IsConnected)
			{
				return;
			}
			CurrentIp = host;
			CurrentPort = port;
			IServerStandIn found = ServerStandIns.Find(host, port) ?? RemoteServer.TryConnect(host, port);
			if (found == null)
			{
				Hashtable failure = new Hashtable();
				failure["success"] = false;
				failure["errorMessage"] = "Connection to " + host + ":" + port + " failed: no server there";
				Deliver(new SFSEvent(SFSEvent.CONNECTION, failure));
				return;
			}
			server = found;
			Hashtable args = new Hashtable();
			args["success"] = true;
			Deliver(new SFSEvent(SFSEvent.CONNECTION, args));
			found.ClientConnected(this);
		}

		public void Disconnect()
		{
			IServerStandIn connected = server;
			if (connected == null)
			{
				return;
			}
			connected.ClientDisconnected(this);
			Hashtable args = new Hashtable();
			args["reason"] = "manual";
			Deliver(new SFSEvent(SFSEvent.CONNECTION_LOST, args));
		}

		/// <summary>Hands the request to the connected server; without a connection it goes nowhere.</summary>
		public void Send(IRequest request)
		{
			IServerStandIn connected = server;
			if (connected == null)
			{
				return;
			}
			connected.RequestReceived(this, request);
		}

		// ------------------------------------------------------------------ events

		public void AddEventListener(string eventType, EventListenerDelegate listener)
		{
			EventListenerDelegate existing;
			listeners.TryGetValue(eventType, out existing);
			listeners[eventType] = existing + listener;
		}

		public void RemoveEventListener(string eventType, EventListenerDelegate listener)
		{
			EventListenerDelegate existing;
			if (listeners.TryGetValue(eventType, out existing))
			{
				existing -= listener;
				if (existing == null)
				{
					listeners.Remove(eventType);
				}
				else
				{
					listeners[eventType] = existing;
				}
			}
		}

		public void RemoveAllEventListeners()
		{
			listeners.Clear();
		}

		/// <summary>Runs the listeners of the events that arrived before this call.</summary>
		public void ProcessEvents()
		{
			RemoteServer remote = server as RemoteServer;
			if (remote != null)
			{
				remote.AwaitReplies();
			}
			ISFSObject[] arrived;
			lock (wireEvents)
			{
				arrived = wireEvents.ToArray();
				wireEvents.Clear();
			}
			foreach (ISFSObject o in arrived)
			{
				if (server != null)
				{
					Deliver(Wire.Decode(this, o));
				}
			}
			BaseEvent[] events;
			lock (pendingEvents)
			{
				events = pendingEvents.ToArray();
				pendingEvents.Clear();
			}
			foreach (BaseEvent evt in events)
			{
				Dispatch(evt);
			}
		}

		/// <summary>
		/// An event arriving from the server (called by a server stand-in, and by the client itself for
		/// connection events). The client's view of zone, rooms and users changes at once; listeners run
		/// at the next ProcessEvents (or at once when ThreadSafeMode is off).
		/// </summary>
		public void Deliver(BaseEvent evt)
		{
			evt.Target = this;
			ApplyToState(evt);
			if (ThreadSafeMode)
			{
				lock (pendingEvents)
				{
					pendingEvents.Enqueue(evt);
				}
			}
			else
			{
				Dispatch(evt);
			}
		}

		/// <summary>An event object from the server (any thread); turned into its SFSEvent at the next ProcessEvents.</summary>
		public void ReceiveWire(ISFSObject evt)
		{
			lock (wireEvents)
			{
				wireEvents.Enqueue(evt);
			}
		}

		private void Dispatch(BaseEvent evt)
		{
			EventListenerDelegate listener;
			if (listeners.TryGetValue(evt.Type, out listener))
			{
				listener(evt);
			}
		}

		private void ApplyToState(BaseEvent evt)
		{
			Room room = evt.Params["room"] as Room;
			User user = evt.Params["user"] as User;
			switch (evt.Type)
			{
				case SFSEvent.LOGIN:
					mySelf = user;
					if (user != null)
					{
						userManager.AddUser(user);
					}
					currentZone = evt.Params["zone"] as string;
					foreach (Room listed in (evt.Params["rooms"] as List<Room>) ?? new List<Room>())
					{
						roomManager.AddRoom(listed);
					}
					break;
				case SFSEvent.LOGOUT:
					ClearSession();
					break;
				case SFSEvent.CONNECTION_LOST:
					server = null;
					ClearSession();
					break;
				case SFSEvent.ROOM_JOIN:
					room.IsJoined = true;
					roomManager.AddRoom(room);
					foreach (User member in room.UserList)
					{
						userManager.AddUser(member);
					}
					lastJoinedRoom = room;
					break;
				case SFSEvent.ROOM_ADD:
					roomManager.AddRoom(room);
					break;
				case SFSEvent.ROOM_REMOVE:
					roomManager.RemoveRoom(room);
					if (lastJoinedRoom != null && lastJoinedRoom.Id == room.Id)
					{
						lastJoinedRoom = LastOfJoinedRooms();
					}
					break;
				case SFSEvent.USER_ENTER_ROOM:
					room.AddUser(user);
					userManager.AddUser(user);
					break;
				case SFSEvent.USER_EXIT_ROOM:
					room.RemoveUser(user);
					if (user.IsItMe)
					{
						room.IsJoined = false;
						if (lastJoinedRoom != null && lastJoinedRoom.Id == room.Id)
						{
							lastJoinedRoom = LastOfJoinedRooms();
						}
					}
					break;
				case SFSEvent.USER_COUNT_CHANGE:
					if (room != null && evt.Params.Contains("uCount"))
					{
						room.UserCount = (int)evt.Params["uCount"];
					}
					break;
			}
		}

		private Room LastOfJoinedRooms()
		{
			List<Room> joined = roomManager.GetJoinedRooms();
			return joined.Count > 0 ? joined[joined.Count - 1] : null;
		}

		private void ClearSession()
		{
			mySelf = null;
			lastJoinedRoom = null;
			currentZone = null;
			roomManager.Clear();
			userManager.Clear();
		}
	}
}
