// Stand-in transport (no part of the SmartFox client): requests and server events as SFSObjects, one length-prefixed
// binary frame each over a loopback TCP socket to the server stand-in program (stubs/GameServer), or handed over in
// process. The client turns each event object back into an SFSEvent with its own Room and User objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;

namespace Sfs2X
{
	public static class Wire
	{
		/// <summary>A request as the server reads it: "r" names its kind.</summary>
		public static ISFSObject Encode(IRequest request)
		{
			SFSObject o = new SFSObject();
			LoginRequest login = request as LoginRequest;
			JoinRoomRequest join = request as JoinRoomRequest;
			ExtensionRequest ext = request as ExtensionRequest;
			PublicMessageRequest pub = request as PublicMessageRequest;
			PrivateMessageRequest priv = request as PrivateMessageRequest;
			LeaveRoomRequest leave = request as LeaveRoomRequest;
			SetUserVariablesRequest uvars = request as SetUserVariablesRequest;
			SetRoomVariablesRequest rvars = request as SetRoomVariablesRequest;
			CreateRoomRequest create = request as CreateRoomRequest;
			// Only the fields put into the object here reach the server. A join's password and
			// spectator flag, an extension's UDP flag, and the parameter objects of login and chat
			// requests are all dropped, whereas the SmartFox client sends them with the request.
			if (login != null) { o.PutUtfString("r", "login"); o.PutUtfString("user", login.UserName ?? ""); o.PutUtfString("pass", login.Password ?? ""); o.PutUtfString("zone", login.ZoneName ?? ""); }
			else if (join != null) { o.PutUtfString("r", "join"); o.PutInt("id", join.RoomId); o.PutUtfString("name", join.RoomName ?? ""); o.PutInt("leave", join.RoomIdToLeave ?? 0); }
			else if (ext != null) { o.PutUtfString("r", "ext"); o.PutUtfString("cmd", ext.Command); o.PutSFSObject("p", ext.Params); o.PutInt("room", ext.Room == null ? -1 : ext.Room.Id); }
			else if (pub != null) { o.PutUtfString("r", "pub"); o.PutUtfString("msg", pub.Message); o.PutInt("room", pub.Room == null ? -1 : pub.Room.Id); }
			else if (priv != null) { o.PutUtfString("r", "priv"); o.PutUtfString("msg", priv.Message); o.PutInt("to", priv.RecipientId); }
			else if (leave != null) { o.PutUtfString("r", "leave"); o.PutInt("room", leave.Room == null ? -1 : leave.Room.Id); }
			else if (uvars != null) { o.PutUtfString("r", "uvars"); o.PutSFSObject("vars", Vars(uvars.Variables)); }
			else if (rvars != null) { o.PutUtfString("r", "rvars"); o.PutInt("room", rvars.Room == null ? -1 : rvars.Room.Id); o.PutSFSObject("vars", Vars(rvars.Variables)); }
			else if (create != null)
			{
				// The room password, MaxSpectators and the room to leave are not encoded either,
				// whereas the SmartFox client sends them with the room settings.
				o.PutUtfString("r", "create"); o.PutUtfString("name", create.Settings.Name); o.PutUtfString("group", create.Settings.GroupId);
				o.PutInt("max", create.Settings.MaxUsers); o.PutBool("game", create.Settings.IsGame); o.PutBool("autoJoin", create.AutoJoin);
				o.PutSFSObject("vars", Vars(create.Settings.Variables));
			}
			else o.PutUtfString("r", "logout");
			return o;
		}

		public static SFSObject Vars<T>(IEnumerable<T> variables) where T : UserVariable
		{
			SFSObject o = new SFSObject();
			if (variables != null)
				foreach (T v in variables) o.Put(v.Name, Wrap(v.Value));
			return o;
		}

		public static SFSDataWrapper Wrap(object value)
		{
			if (value == null) return new SFSDataWrapper(SFSDataType.NULL, null);
			if (value is bool) return new SFSDataWrapper(SFSDataType.BOOL, value);
			if (value is int) return new SFSDataWrapper(SFSDataType.INT, value);
			if (value is double || value is float) return new SFSDataWrapper(SFSDataType.DOUBLE, Convert.ToDouble(value));
			if (value is ISFSObject) return new SFSDataWrapper(SFSDataType.SFS_OBJECT, value);
			if (value is ISFSArray) return new SFSDataWrapper(SFSDataType.SFS_ARRAY, value);
			if (value is int[]) return new SFSDataWrapper(SFSDataType.INT_ARRAY, value);
			if (value is bool[]) return new SFSDataWrapper(SFSDataType.BOOL_ARRAY, value);
			if (value is string[]) return new SFSDataWrapper(SFSDataType.UTF_STRING_ARRAY, value);
			return new SFSDataWrapper(SFSDataType.UTF_STRING, value.ToString());
		}

		public static void Write(Stream stream, ISFSObject o)
		{
			byte[] bytes = o.ToBinary().Bytes;
			byte[] frame = new byte[bytes.Length + 4];
			BitConverter.GetBytes(bytes.Length).CopyTo(frame, 0);
			bytes.CopyTo(frame, 4);
			lock (stream) stream.Write(frame, 0, frame.Length);
		}

		/// <summary>The next frame, or null when the stream ends.</summary>
		public static ISFSObject Read(Stream stream)
		{
			byte[] head = ReadExactly(stream, 4);
			if (head == null) return null;
			byte[] body = ReadExactly(stream, BitConverter.ToInt32(head, 0));
			return body == null ? null : SFSObject.NewFromBinaryData(new ByteArray(body));
		}

		private static byte[] ReadExactly(Stream stream, int count)
		{
			byte[] buffer = new byte[count];
			for (int done = 0; done < count;)
			{
				int n;
				try { n = stream.Read(buffer, done, count - done); }
				catch (IOException) { return null; }
				catch (ObjectDisposedException) { return null; }
				if (n <= 0) return null;
				done += n;
			}
			return buffer;
		}

		// ------------------------------------------------------------------ client side: event objects to SFSEvents

		/// <summary>The SFSEvent an event object stands for, with the client's own rooms and users.</summary>
		public static BaseEvent Decode(SmartFox client, ISFSObject o)
		{
			Hashtable p = new Hashtable();
			string type = o.GetUtfString("e");
			if (o.ContainsKey("user")) p["user"] = ToUser(client, o.GetSFSObject("user"));
			if (o.ContainsKey("sender")) p["sender"] = ToUser(client, o.GetSFSObject("sender"));
			if (o.ContainsKey("room")) p["room"] = ToRoom(client, o.GetSFSObject("room"));
			else if (o.ContainsKey("roomId")) p["room"] = client.GetRoomById(o.GetInt("roomId"));
			foreach (string key in o.GetKeys())
			{
				if (key == "e" || key == "user" || key == "sender" || key == "room" || key == "roomId") continue;
				object value = o.GetData(key).Data;
				if (key == "changedVars") value = new ArrayList((string[])value);
				if (key == "errorCode" && type != SFSEvent.ROOM_CREATION_ERROR) value = (short)(int)value;
				if (key == "rooms")
				{
					List<Room> rooms = new List<Room>();
					ISFSArray list = (ISFSArray)value;
					for (int i = 0; i < list.Size(); i++) rooms.Add(ToRoom(client, (ISFSObject)list.GetElementAt(i)));
					value = rooms;
				}
				p[key] = value;
			}
			if (type == SFSEvent.ROOM_VARIABLES_UPDATE) SetVars(o.GetSFSObject("vars"), v => ((Room)p["room"]).SetVariable(new SFSRoomVariable(v.Key, v.Value)));
			return new SFSEvent(type, p);
		}

		private static void SetVars(ISFSObject vars, Action<KeyValuePair<string, object>> set)
		{
			if (vars == null) return;
			foreach (string key in vars.GetKeys()) set(new KeyValuePair<string, object>(key, vars.GetData(key).Data));
		}

		private static User ToUser(SmartFox client, ISFSObject u)
		{
			int id = u.GetInt("id");
			User user = client.MySelf != null && client.MySelf.Id == id ? client.MySelf : client.UserManager.GetUserById(id);
			if (user == null) user = new SFSUser(id, u.GetUtfString("name"), u.GetBool("me"));
			SetVars(u.GetSFSObject("vars"), v => user.SetVariable(new SFSUserVariable(v.Key, v.Value)));
			return user;
		}

		private static Room ToRoom(SmartFox client, ISFSObject r)
		{
			Room room = client.GetRoomById(r.GetInt("id")) ?? new SFSRoom(r.GetInt("id"), r.GetUtfString("name"), r.GetUtfString("group"));
			room.MaxUsers = r.GetInt("max");
			room.IsGame = r.GetBool("game");
			room.UserCount = r.GetInt("count");
			SetVars(r.GetSFSObject("vars"), v => room.SetVariable(new SFSRoomVariable(v.Key, v.Value)));
			ISFSArray users = r.GetSFSArray("users");
			for (int i = 0; users != null && i < users.Size(); i++) room.AddUser(ToUser(client, (ISFSObject)users.GetElementAt(i)));
			return room;
		}
	}

	/// <summary>
	/// The server stand-in program at the other end of a loopback socket. The server ends its answer to each request
	/// with an "ack" object, so a frame waits (a short real time at most) until the requests sent so far are answered.
	/// </summary>
	public class RemoteServer : IServerStandIn
	{
		private readonly TcpClient socket;
		private readonly NetworkStream stream;
		private int sent, acked;

		private RemoteServer(TcpClient socket)
		{
			this.socket = socket;
			stream = socket.GetStream();
		}

		/// <summary>A connection to host:port, or null when nothing listens there.</summary>
		public static RemoteServer TryConnect(string host, int port)
		{
			TcpClient socket = new TcpClient();
			try
			{
				if (!socket.ConnectAsync(host, port).Wait(2000)) { socket.Dispose(); return null; }
			}
			catch (Exception) { socket.Dispose(); return null; }
			socket.NoDelay = true;
			return new RemoteServer(socket);
		}

		public void ClientConnected(SmartFox client)
		{
			Thread reader = new Thread(() =>
			{
				ISFSObject o;
				while ((o = Wire.Read(stream)) != null)
				{
					if (o.GetUtfString("e") == "ack") lock (this) { acked++; Monitor.PulseAll(this); }
					else client.ReceiveWire(o);
				}
				lock (this) { acked = sent; Monitor.PulseAll(this); }
				SFSObject lost = new SFSObject();
				lost.PutUtfString("e", SFSEvent.CONNECTION_LOST);
				lost.PutUtfString("reason", "unknown");
				client.ReceiveWire(lost);
			});
			reader.IsBackground = true;
			reader.Start();
		}

		public void RequestReceived(SmartFox client, IRequest request)
		{
			lock (this) sent++;
			try { Wire.Write(stream, Wire.Encode(request)); }
			catch (Exception) { }
		}

		/// <summary>Waits until every request sent so far is answered (3 s of real time at most).</summary>
		public void AwaitReplies()
		{
			// ProcessEvents blocks here for up to 3 s of real time until the requests sent so far
			// are answered. The SmartFox client's ProcessEvents only runs events already received
			// and never waits on the network.
			lock (this)
			{
				DateTime end = DateTime.UtcNow.AddSeconds(3);
				while (acked < sent && DateTime.UtcNow < end) Monitor.Wait(this, 50);
			}
		}

		public void ClientDisconnected(SmartFox client)
		{
			socket.Dispose();
		}
	}
}
