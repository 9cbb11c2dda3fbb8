// Stands in for the game's SmartFox server and its zone extensions (no part of the project): zones, rooms, users and
// the extension commands the game's multiplayer code sends, with accounts, friends and notifications kept in memory.
// Clients reach it over a loopback socket (Listen) or in process (as an IServerStandIn); both speak Wire's objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

namespace GameServerStandIn
{
	public partial class Server : IServerStandIn
	{
		class Session { public int Id; public string Name = "", Zone = ""; public bool LoggedIn; public Account Account; public Action<ISFSObject> Send; public Dictionary<string, object> Vars = new Dictionary<string, object>(); public SRoom Last; }
		class SRoom { public int Id, Max; public string Name, Group, Zone; public bool IsGame; public Match Match; public Dictionary<string, object> Vars = new Dictionary<string, object>(); public List<Session> Users = new List<Session>(); }
		class Account { public int Id; public string UserName, Password, NickName; public List<int> Buddies = new List<int>(), FriendRequests = new List<int>(); public List<string> Notifications = new List<string>(); public int NextNote = 1; public ISFSObject Cloud; }

		readonly object gate = new object();
		readonly List<Session> sessions = new List<Session>();
		readonly List<SRoom> rooms = new List<SRoom>();
		readonly List<Account> accounts = new List<Account>();
		readonly Dictionary<SmartFox, Session> local = new Dictionary<SmartFox, Session>();
		readonly List<string> news = new List<string> { "Welcome to the online games" };
		int nextId = 1;
		TcpListener listener;
		int port;

		// ------------------------------------------------------------------ transports

		/// <summary>Accepts game clients on 127.0.0.1:port (0: a free port); returns the port.</summary>
		public int Listen(int port)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Thread accept = new Thread(() =>
			{
				while (true)
				{
					TcpClient socket;
					try { socket = listener.AcceptTcpClient(); } catch (Exception) { return; }
					socket.NoDelay = true;
					NetworkStream stream = socket.GetStream();
					Session s = Connect(o => { try { Wire.Write(stream, o); } catch (Exception) { } });
					Thread reader = new Thread(() =>
					{
						ISFSObject o;
						while ((o = Wire.Read(stream)) != null) { Handle(s, o); s.Send(Event("ack")); }
						Disconnect(s);
						socket.Dispose();
					});
					reader.IsBackground = true;
					reader.Start();
				}
			});
			accept.IsBackground = true;
			accept.Start();
			return this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		public void Stop()
		{
			if (listener != null) listener.Stop();
			StopWeb();
		}

		public void ClientConnected(SmartFox client) { lock (gate) local[client] = Connect(client.ReceiveWire); }
		public void RequestReceived(SmartFox client, IRequest request) { Handle(local[client], SFSObject.NewFromBinaryData(Wire.Encode(request).ToBinary())); }
		public void ClientDisconnected(SmartFox client) { Disconnect(local[client]); }

		Session Connect(Action<ISFSObject> send)
		{
			lock (gate)
			{
				Session s = new Session { Id = nextId++, Send = send };
				sessions.Add(s);
				return s;
			}
		}

		void Disconnect(Session s)
		{
			lock (gate)
			{
				foreach (SRoom room in rooms.Where(r => r.Users.Contains(s)).ToList()) Leave(s, room);
				sessions.Remove(s);
			}
		}

		// ------------------------------------------------------------------ requests

		void Handle(Session s, ISFSObject q)
		{
			lock (gate)
			{
				string kind = q.GetUtfString("r");
				if (kind == "login") Login(s, q.GetUtfString("user"), q.GetUtfString("pass"), q.GetUtfString("zone"));
				else if (!s.LoggedIn) return;
				else if (kind == "join") Join(s, q.GetInt("id"), q.GetUtfString("name"), q.GetInt("leave"));
				else if (kind == "leave") { SRoom room = Room(s, q.GetInt("room")); if (room != null) Leave(s, room); }
				else if (kind == "pub")
				{
					SRoom room = Room(s, q.GetInt("room"));
					if (room != null && room.Users.Contains(s)) foreach (Session u in room.Users) u.Send(Event("publicMessage", "roomId", room.Id, "sender", UserObj(s, u), "message", q.GetUtfString("msg")));
				}
				else if (kind == "priv")
				{
					Session to = sessions.Find(u => u.Id == q.GetInt("to"));
					if (to != null) foreach (Session u in new[] { to, s }) u.Send(Event("privateMessage", "sender", UserObj(s, u), "message", q.GetUtfString("msg")));
				}
				else if (kind == "ext") Extension(s, q.GetUtfString("cmd"), q.GetSFSObject("p"), Room(s, q.GetInt("room")));
			}
		}

		void Login(Session s, string user, string pass, string zone)
		{
			Account account = null;
			if (user.Length > 0)
			{
				string plain = user.StartsWith("sh_") ? user.Substring(3) : user;
				account = accounts.Find(a => a.UserName.ToLowerInvariant() == plain.ToLowerInvariant());
				if (account == null || account.Password != pass)
				{
					s.Send(Event("loginError", "errorMessage", "Unknown user or wrong password", "errorCode", 2));
					return;
				}
				if (account.NickName.Length > 0) s.Vars["nickName"] = account.NickName;
			}
			s.LoggedIn = true;
			s.Zone = zone;
			s.Account = account;
			s.Name = user.Length > 0 ? user : "Guest#" + s.Id;
			SFSArray list = new SFSArray();
			foreach (SRoom room in rooms.Where(r => r.Zone == zone)) list.AddSFSObject(RoomObj(room, null, false));
			s.Send(Event("login", "user", UserObj(s, s), "zone", zone, "rooms", list));
		}

		SRoom Room(Session s, int id)
		{
			return id < 0 ? s.Last : rooms.Find(r => r.Id == id && r.Zone == s.Zone);
		}

		void Join(Session s, int id, string name, int leave)
		{
			SRoom room = id >= 0 ? rooms.Find(r => r.Id == id && r.Zone == s.Zone) : rooms.Find(r => r.Name == name && r.Zone == s.Zone);
			// A join by name of a room that does not exist creates it here, in group "default"
			// with room for 1000 users, whereas SmartFoxServer answers a join of an unknown room
			// with a roomJoinError.
			if (room == null && id < 0) room = AddRoom(s.Zone, name, "default", 1000, false);
			if (room == null || room.Users.Count >= room.Max)
			{
				s.Send(Event("roomJoinError", "errorMessage", room == null ? "No such room" : "The room is full", "errorCode", 20));
				return;
			}
			// Joining a room the user is already in is ignored without any reply here, whereas
			// SmartFoxServer answers it with a roomJoinError.
			if (room.Users.Contains(s)) return;
			SRoom old = leave == 0 ? s.Last : rooms.Find(r => r.Id == leave);
			if (old != null && old.Users.Contains(s)) Leave(s, old);
			room.Users.Add(s);
			s.Last = room;
			foreach (Session u in room.Users) if (u != s) u.Send(Event("userEnterRoom", "roomId", room.Id, "user", UserObj(s, u)));
			s.Send(Event("roomJoin", "room", RoomObj(room, s, true)));
			CountChanged(room);
			if (room.Match != null) Seat(room, s, true);
		}

		void Leave(Session s, SRoom room)
		{
			foreach (Session u in room.Users) u.Send(Event("userExitRoom", "roomId", room.Id, "user", UserObj(s, u)));
			room.Users.Remove(s);
			if (room.Match != null) Seat(room, s, false);
			if (s.Last == room) s.Last = rooms.LastOrDefault(r => r.Users.Contains(s));
			if (room.Group == "games" && room.Users.Count == 0)
			{
				rooms.Remove(room);
				foreach (Session u in InZone(room.Zone)) u.Send(Event("roomRemove", "roomId", room.Id));
			}
			else CountChanged(room);
		}

		void CountChanged(SRoom room)
		{
			// The spectator count is always sent as 0 because this stub keeps no spectators,
			// whereas in SmartFoxServer a game room's sCount counts its spectators.
			foreach (Session u in InZone(room.Zone)) if (!room.Users.Contains(u)) u.Send(Event("userCountChange", "roomId", room.Id, "uCount", room.Users.Count, "sCount", 0));
		}

		SRoom AddRoom(string zone, string name, string group, int max, bool isGame)
		{
			SRoom room = new SRoom { Id = nextId++, Name = name, Group = group, Zone = zone, Max = max, IsGame = isGame };
			rooms.Add(room);
			return room;
		}

		IEnumerable<Session> InZone(string zone) { return sessions.Where(u => u.LoggedIn && u.Zone == zone).ToList(); }

		// ------------------------------------------------------------------ event objects

		static ISFSObject Event(string type, params object[] pairs)
		{
			SFSObject o = new SFSObject();
			o.PutUtfString("e", type);
			for (int i = 0; i < pairs.Length; i += 2) o.Put((string)pairs[i], Wire.Wrap(pairs[i + 1]));
			return o;
		}

		static SFSObject Vars(Dictionary<string, object> vars)
		{
			SFSObject o = new SFSObject();
			foreach (KeyValuePair<string, object> v in vars) o.Put(v.Key, Wire.Wrap(v.Value));
			return o;
		}

		static ISFSObject UserObj(Session s, Session viewer)
		{
			SFSObject o = new SFSObject();
			o.PutInt("id", s.Id);
			o.PutUtfString("name", s.Name);
			o.PutBool("me", s == viewer);
			o.PutSFSObject("vars", Vars(s.Vars));
			return o;
		}

		static ISFSObject RoomObj(SRoom room, Session viewer, bool withUsers)
		{
			SFSObject o = new SFSObject();
			o.PutInt("id", room.Id);
			o.PutUtfString("name", room.Name);
			o.PutUtfString("group", room.Group);
			o.PutInt("max", room.Max);
			o.PutBool("game", room.IsGame);
			o.PutInt("count", room.Users.Count);
			o.PutSFSObject("vars", Vars(room.Vars));
			SFSArray users = new SFSArray();
			if (withUsers) foreach (Session u in room.Users) users.AddSFSObject(UserObj(u, viewer));
			o.PutSFSArray("users", users);
			return o;
		}

		static void Reply(Session s, string cmd, ISFSObject data, SRoom room)
		{
			s.Send(Event("extensionResponse", "cmd", cmd, "params", data, "sourceRoom", room == null ? -1 : room.Id));
		}

		static ISFSObject Failed(string message)
		{
			SFSObject o = new SFSObject();
			o.PutBool("failed", true);
			o.PutUtfString("failedMessage", message);
			return o;
		}
	}
}
