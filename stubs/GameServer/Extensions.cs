// The zone extensions' commands of the server stand-in (no part of the project): accounts, slots, match rooms, and the
// web service's notifications and news.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Sfs2X;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class Server
	{
		HttpListener web;

		void Extension(Session s, string cmd, ISFSObject p, SRoom room)
		{
			ISFSObject r = new SFSObject();
			if (cmd == "RequestId")
			{
				Account a = NewAccount("anon" + nextId, Guid.NewGuid().ToString("N").Substring(0, 12), "");
				r.PutUtfString("userName", a.UserName);
				r.PutUtfString("userPassword", a.Password);
				r.PutInt("accountId", a.Id);
			}
			else if (cmd == "Login")
			{
				Account a = accounts.Find(x => x.UserName.ToLowerInvariant() == p.GetUtfString("userName").ToLowerInvariant() && x.Password == p.GetUtfString("password"));
				if (a == null) { Reply(s, cmd, Failed("Unknown user or wrong password"), room); return; }
				r.PutInt("accountId", a.Id);
				r.PutUtfString("nickName", a.NickName);
			}
			else if (cmd == "CreateAccount")
			{
				if (accounts.Any(x => x.UserName.ToLowerInvariant() == p.GetUtfString("userName").ToLowerInvariant())) { Reply(s, cmd, Failed("The user name is taken"), room); return; }
				r.PutInt("accountId", NewAccount(p.GetUtfString("userName"), p.GetUtfString("password"), p.GetUtfString("nickName")).Id);
			}
			else if (cmd == "CreateMatchRoom")
			{
				string name = "game_" + s.Id + "_" + (p.GetBool("open") ? "o" : "x") + "_" + (p.GetBool("vs") ? "v" : "x") + "_" + p.GetInt("chapter");
				SRoom match = rooms.Find(x => x.Name == name && x.Zone == s.Zone) ?? AddRoom(s.Zone, name, "games", p.GetBool("vs") ? 2 : 4, true);
				if (match.Match == null) match.Match = new Match { Vs = p.GetBool("vs"), Chapter = p.GetInt("chapter"), Revoke = p.GetInt("autoRevokeMinutes") };
				foreach (Session u in InZone(s.Zone)) u.Send(Event("roomAdd", "room", RoomObj(match, u, false)));
				return;
			}
			else if (cmd == "SetMatchRoomMissionKey")
			{
				room.Vars["missionKey"] = p.GetUtfString("missionKey");
				room.Vars["squadCount"] = p.GetInt("squadCount");
				foreach (Session u in InZone(s.Zone))
					u.Send(Event("roomVariablesUpdate", "roomId", room.Id, "vars", Vars(room.Vars), "changedVars", new[] { "missionKey", "squadCount" }));
				Reply(s, cmd, r, room);
				MatchUpdate(room);
				return;
			}
			else if (cmd == "SetUserSquad" || cmd == "SetUserReady")
			{
				int seat = Array.IndexOf(room.Match.Ids, s.Id);
				if (seat < 0) { Reply(s, cmd, Failed("Not seated in the room"), room); return; }
				if (cmd == "SetUserSquad") room.Match.Squads[seat] = p.GetInt("squad");
				else
				{
					room.Match.Ready[seat] = p.GetBool("ready");
					room.Match.Banners[seat] = p.GetUtfString("banner");
					room.Match.Missions[seat] = p.GetUtfStringArray("missionList");
					if (seat == 0 && room.Match.Ready[0]) room.Match.Game = NewGame(room);
					MatchUpdate(room);
					return;
				}
				Reply(s, cmd, r, room);
				MatchUpdate(room);
				return;
			}
			else if (cmd == "KickUser")
			{
				Session kicked = room.Users.Find(u => u.Id == p.GetInt("userId"));
				if (kicked == null) return;
				foreach (Session u in room.Users.ToList()) u.Send(Event("extensionResponse", "cmd", "KickedMatchRoom", "params", Obj("roomId", room.Id, "userId", kicked.Id), "sourceRoom", room.Id));
				Leave(kicked, room);
				return;
			}
			else if (cmd == "RequestGameServer")
			{
				r.PutUtfString("host", "127.0.0.1");
				r.PutInt("port", port);
			}
			else if (cmd == "RequestGameRoom") r.PutUtfString("roomName", "g_" + p.GetUtfString("gameUUID"));
			else if (cmd == "SendInitialState" || cmd == "SendState" || cmd == "RequestState" || cmd == "ConfirmState" || cmd == "SendFinish" || cmd == "SendFinishOnline")
			{
				Game g;
				if (!games.TryGetValue(p.GetUtfString("gameUUID") ?? "", out g)) { Reply(s, cmd, Failed("No such game"), room); return; }
				int me = s.Account == null ? -1 : s.Account.Id;
				ISFSObject fields = g.Data.GetSFSObject("$F");
				if (p.ContainsKey("currentTurnId")) fields.PutInt("currentTurnId", p.GetInt("currentTurnId"));
				if (cmd.StartsWith("SendFinish")) fields.PutInt("state", 3);
				else if (cmd != "RequestState" && cmd != "ConfirmState") fields.PutInt("state", 2);
				if (cmd == "SendState" || (cmd == "SendInitialState" && g.States.Count == 0))
					g.States.Add(new GameState { Id = g.States.Count + 1, From = me, Initial = p.GetByteArray("i_state"), Actions = p.GetByteArray("a_state") });
				if (cmd == "ConfirmState") g.Confirmed.Add(me + ":" + p.GetInt("stateId"));
				if (cmd == "SendFinishOnline") g.Revoked = Participants(g.Data).Select(x => x.GetSFSObject("$F").GetInt("id")).First(x => x != me);
				if (cmd == "RequestState" && g.Revoked >= 0) r.PutInt("playerRevoked", g.Revoked);
				GameState next = g.States.Find(x => x.From != me && x.Actions != null && !g.Confirmed.Contains(me + ":" + x.Id));
				// a player who opens the game again (first) gets it as it stands: its last state, with no action to replay
				GameState last = cmd == "RequestState" && next == null && p.GetBool("first") ? g.States.LastOrDefault() : null;
				if (last != null)
				{
					r.PutBool("innocent", true);
					r.PutByteArray("i_state", last.Actions ?? last.Initial);
				}
				else if (cmd == "RequestState" && next == null) r.PutBool("emptyStateUpdate", true);
				else if (cmd == "RequestState")
				{
					r.PutByteArray("i_state", next.Initial);
					r.PutByteArray("a_state", next.Actions);
					r.PutInt("id", next.Id);
				}
				else r.PutBool("silent", true);
				r.PutSFSObject("game", g.Data);
			}
			else if (cmd == "SendToCloud" && s.Account != null) s.Account.Cloud = p.GetSFSObject("data");
			else if (cmd == "ReceiveFromCloud")
			{
				r.PutBool("exist", s.Account != null && s.Account.Cloud != null);
				if (r.GetBool("exist")) r.PutSFSObject("data", s.Account.Cloud);
			}
			else if (cmd == "GetUserSlots" || cmd == "RequestSlots") r = Slots(s.Account);
			else if (cmd == "CreateInvitation")
			{
				Account to = accounts.Find(x => x.UserName == p.GetUtfString("friendName"));
				if (to == null || room == null || room.Match == null) { Reply(s, cmd, Failed("No such player"), room); return; }
				Request inv = Invite(s.Account, to, room.Id, room.Vars.ContainsKey("missionKey") ? (string)room.Vars["missionKey"] : "", room.Match.Revoke);
				room.Match.Invites[p.GetInt("playerIndex")] = inv.Id;
				MatchUpdate(room);
				return;
			}
			else if (cmd == "DeclineInvitation" || cmd == "AcceptFriendRequest" || cmd == "DeclineFriendRequest")
			{
				Request inv = invites.Find(x => x.To == s.Account && (cmd == "DeclineInvitation" ? x.Id == p.GetInt("requestId") : x.RoomId < 0 && x.From.Id == p.GetInt("buddyId")));
				if (inv == null) { Reply(s, cmd, Failed("No such request"), room); return; }
				Drop(inv);
				if (cmd == "AcceptFriendRequest") { inv.From.Buddies.Add(s.Account.Id); s.Account.Buddies.Add(inv.From.Id); }
				if (cmd == "DeclineInvitation") Notify(inv.From, "InviteDeclined", inv.Id + "," + s.Account.NickName + ",false");
			}
			else if (cmd == "CreateFriendRequest")
			{
				Session u = sessions.Find(x => x.Id == p.GetInt("friendId"));
				Account to = u != null ? u.Account : accounts.Find(x => x.UserName == p.GetUtfString("friendName"));
				if (to == null || to == s.Account) { Reply(s, cmd, Failed("No such player"), room); return; }
				Invite(s.Account, to, -1, "", 0);
			}
			else if (cmd == "RemoveBuddy")
			{
				s.Account.Buddies.Remove(p.GetInt("buddyId"));
				Account other = accounts.Find(x => x.Id == p.GetInt("buddyId"));
				if (other != null) other.Buddies.Remove(s.Account.Id);
				r = Slots(s.Account);
			}
			else if (cmd == "DeleteGame" && games.ContainsKey(p.GetUtfString("gameUUID"))) games[p.GetUtfString("gameUUID")].Deleted.Add(s.Account.Id);
			else if (cmd == "ChatMessage" || cmd == "AddBuddyIngame")
			{
				SRoom game = rooms.Find(x => x.Name == "g_" + p.GetUtfString("gameUUID") && x.Zone == s.Zone);
				if (game == null || s.Account == null) return;
				if (cmd == "ChatMessage")
				{
					ISFSObject line = Class("dk.evtelio.sh.data.ChatMessage", "message", p.GetUtfString("message"), "senderId", s.Account.Id, "sender", Player(s.Account, 0));
					foreach (Session u in game.Users) if (u != s) Reply(u, "ChatMessageReceived", Obj("message", line), game);
					return;
				}
				Account other = accounts.Find(x => x.UserName == p.GetUtfString("buddyName"));
				if (other == null) return;
				if (!s.Account.Buddies.Contains(other.Id)) { s.Account.Buddies.Add(other.Id); other.Buddies.Add(s.Account.Id); }
				foreach (Session u in game.Users) if (u.Account != null) Reply(u, "AddBuddyIngameConfirmed", Obj("buddies", Slots(u.Account).GetSFSArray("buddies")), game);
				return;
			}
			else if (cmd == "KeepAlive" || cmd == "UserAcknowledge")
			{
				return;
			}
			Reply(s, cmd, r, room);
		}

		// ------------------------------------------------------------------ games

		/// <summary>A game (its GameData object), the states its players sent, each forwarded once to every other player, and
		/// the player who lost it by a forfeit (SendFinishOnline: the one left offline), told to whoever asks for a state next.</summary>
		class Game { public ISFSObject Data; public int Revoked = -1; public HashSet<int> Deleted = new HashSet<int>(); public List<GameState> States = new List<GameState>(); public HashSet<string> Confirmed = new HashSet<string>(); }
		class GameState { public int Id, From; public Sfs2X.Util.ByteArray Initial, Actions; }

		readonly Dictionary<string, Game> games = new Dictionary<string, Game>();

		// ------------------------------------------------------------------ slots: games, invitations, friends

		/// <summary>An invitation to a lobby match room (RoomId), else (-1) a friend request, from one account to another.</summary>
		class Request { public int Id, RoomId, Revoke; public Account From, To; public string Mission; public long Time; }

		readonly List<Request> invites = new List<Request>();

		/// <summary>Stores an invitation and tells its receiver through a web notification (the lobby then fetches its slots).</summary>
		Request Invite(Account from, Account to, int roomId, string mission, int revoke)
		{
			Request inv = new Request { Id = nextId++, From = from, To = to, RoomId = roomId, Mission = mission, Revoke = revoke, Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
			invites.Add(inv);
			Notify(to, "InviteReceived", inv.Id + "," + from.NickName);
			return inv;
		}

		void Drop(Request inv)
		{
			invites.Remove(inv);
			SRoom room = rooms.Find(x => x.Id == inv.RoomId && x.Match != null);
			if (room == null) return;
			int seat = Array.IndexOf(room.Match.Invites, inv.Id);
			if (seat >= 0) room.Match.Invites[seat] = -1;
			MatchUpdate(room);
		}

		void Notify(Account to, string type, string args)
		{
			to.Notifications.Add("#not:" + nextId++ + ":" + type + ":" + args);
		}

		/// <summary>The account's slots as MultiplayerData reads them: its games, the invitations sent to it and its friends.</summary>
		ISFSObject Slots(Account a)
		{
			SFSArray list = new SFSArray(), inv = new SFSArray(), buddies = new SFSArray();
			int id = a == null ? -1 : a.Id;
			foreach (Game g in games.Values)
				if (!g.Deleted.Contains(id) && Participants(g.Data).Any(x => x.GetSFSObject("$F").GetInt("id") == id)) list.AddSFSObject(g.Data);
			foreach (Request i in invites.Where(x => x.To == a))
				inv.AddSFSObject(Class("dk.evtelio.sh.data.GameRequest", "id", i.Id, "player", Player(i.From, 0), "friend", true, "friendData", Player(a, 0), "desiredMission", i.Mission,
					"online", false, "autoRevokeMinutes", i.Revoke, "timestamp", i.Time, "roomId", i.RoomId));
			foreach (Account b in accounts.Where(x => a != null && a.Buddies.Contains(x.Id))) buddies.AddSFSObject(Player(b, 0));
			return Obj("games", list, "requests", new SFSArray(), "invites", inv, "buddies", buddies);
		}

		static IEnumerable<ISFSObject> Participants(ISFSObject game)
		{
			ISFSArray a = game.GetSFSObject("$F").GetSFSArray("participants");
			for (int i = 0; i < a.Size(); i++) yield return a.GetSFSObject(i);
		}

		static ISFSObject Player(Account a, int faction, int chapter = 0, string banner = "")
		{
			return Class("dk.evtelio.sh.data.PlayerData", "id", a == null ? -1 : a.Id, "userName", a == null ? "" : a.UserName, "nickName", a == null ? "" : a.NickName,
				"anonymous", a == null || a.UserName.StartsWith("anon"), "faction", faction, "chapter", chapter, "banner", banner, "state", 0, "touched", false);
		}

		// ------------------------------------------------------------------ match rooms

		/// <summary>A lobby match room's seats (0: the owner), as the game's MatchRoomInfo holds them, and the game made once the owner is ready.</summary>
		class Match { public int[] Ids = { -1, -1, -1, -1 }, Squads = new int[4], Invites = { -1, -1, -1, -1 }; public bool[] Ready = new bool[4]; public string[] Banners = new string[4]; public string[][] Missions = new string[4][]; public bool Vs; public int Chapter, Revoke; public ISFSObject Game; }

		void Seat(SRoom room, Session s, bool enter)
		{
			Match m = room.Match;
			int seat = Array.IndexOf(m.Ids, enter ? -1 : s.Id);
			if (enter && room.Name.Split('_')[1] == s.Id.ToString()) seat = 0;
			else if (enter && seat == 0) seat = Array.IndexOf(m.Ids, -1, 1);
			Request inv = enter && s.Account != null ? invites.Find(x => x.RoomId == room.Id && x.To == s.Account) : null;
			if (inv != null)
			{
				invites.Remove(inv);
				int invited = Array.IndexOf(m.Invites, inv.Id);
				if (invited >= 0) { m.Invites[invited] = -1; if (m.Ids[invited] < 0) seat = invited; }
			}
			if (seat < 0) return;
			m.Ids[seat] = enter ? s.Id : -1;
			m.Squads[seat] = 0;
			m.Ready[seat] = false;
			MatchUpdate(room);
		}

		/// <summary>Sends the room's seats (and its game once made) to the users in it: the "UpdateMatchRoom" push.</summary>
		void MatchUpdate(SRoom room)
		{
			Match m = room.Match;
			ISFSObject info = Class("dk.evtelio.sh.data.MatchRoomInfo", "gameData", m.Game, "playerID", m.Ids, "playerSquad", m.Squads, "playerReady", m.Ready, "playerInvitations", m.Invites);
			foreach (Session u in room.Users) u.Send(Event("extensionResponse", "cmd", "UpdateMatchRoom", "params", Obj("matchRoomInfo", info), "sourceRoom", room.Id));
		}

		/// <summary>The game of a match room whose owner is ready: its seated players as participants (the one on squad 1, else
		/// in versus the last seated, plays the genestealers), the room's mission or, for a random one, the first mission every
		/// player has.</summary>
		ISFSObject NewGame(SRoom room)
		{
			Match m = room.Match;
			List<int> seats = Enumerable.Range(0, 4).Where(i => m.Ids[i] >= 0).ToList();
			int aliens = seats.Find(i => m.Squads[i] == 1);
			if (aliens == 0 && m.Squads[0] != 1) aliens = m.Vs ? seats.Last() : -1;
			string mission = room.Vars.ContainsKey("missionKey") ? (string)room.Vars["missionKey"] : "";
			if (mission.StartsWith("?")) mission = (m.Missions[0] ?? new string[0]).FirstOrDefault(k => seats.All(i => m.Missions[i] != null && m.Missions[i].Contains(k))) ?? "";
			SFSArray players = new SFSArray();
			foreach (int i in seats)
			{
				Session u = room.Users.Find(x => x.Id == m.Ids[i]);
				players.AddSFSObject(Player(u == null ? null : u.Account, i == aliens ? 2 : 1, m.Chapter, m.Banners[i] ?? ""));
			}
			string uuid = Guid.NewGuid().ToString();
			return (games[uuid] = new Game { Data = Class("dk.evtelio.sh.data.GameData", "id", nextId++, "uuid", uuid, "state", 1, "mission", mission, "chapter", m.Chapter, "coop", !m.Vs,
				"ai", aliens < 0, "online", true, "autoRevokeMinutes", m.Revoke, "timestamp", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), "currentTurnId", -1, "participants", players) }).Data;
		}

		/// <summary>A class object of the game's own data (as the client's serializer writes one): its class name and fields.</summary>
		static ISFSObject Class(string name, params object[] fields)
		{
			SFSObject o = new SFSObject();
			o.PutUtfString("$C", name);
			o.PutSFSObject("$F", Obj(fields));
			return o;
		}

		static ISFSObject Obj(params object[] pairs)
		{
			SFSObject o = new SFSObject();
			for (int i = 0; i < pairs.Length; i += 2) o.Put((string)pairs[i], pairs[i + 1] is long ? new SFSDataWrapper(SFSDataType.LONG, pairs[i + 1]) : Wire.Wrap(pairs[i + 1]));
			return o;
		}

		Account NewAccount(string userName, string password, string nickName)
		{
			Account a = new Account { Id = nextId++, UserName = userName, Password = password, NickName = nickName };
			accounts.Add(a);
			return a;
		}

		// ------------------------------------------------------------------ web service

		/// <summary>GET /notifications.jsp?userName=U (lines "#not:id:type:args" and "#news:text"), /confirmNotifications.jsp?userName=U&amp;ids=1,2;
		/// /putNotification.jsp?userName=U&amp;type=T&amp;args=A puts a notification for U (as the game's services would).</summary>
		public void ListenWeb(int port)
		{
			web = new HttpListener();
			web.Prefixes.Add("http://127.0.0.1:" + port + "/");
			web.Start();
			Thread serve = new Thread(() =>
			{
				while (true)
				{
					HttpListenerContext c;
					try { c = web.GetContext(); } catch (Exception) { return; }
					StringBuilder text = new StringBuilder();
					lock (gate)
					{
						string user = (c.Request.QueryString["userName"] ?? "").ToLowerInvariant();
						Account a = accounts.Find(x => x.UserName.ToLowerInvariant() == user);
						if (c.Request.Url.AbsolutePath.EndsWith("putNotification.jsp"))
						{
							if (a != null) Notify(a, c.Request.QueryString["type"], c.Request.QueryString["args"] ?? "");
						}
						else if (c.Request.Url.AbsolutePath.EndsWith("confirmNotifications.jsp"))
						{
							foreach (string id in (c.Request.QueryString["ids"] ?? "").Split(','))
								if (a != null) a.Notifications.RemoveAll(n => n.StartsWith("#not:" + id + ":"));
						}
						else
						{
							if (a != null) foreach (string n in a.Notifications) text.Append(n).Append('\n');
							foreach (string n in news) text.Append("#news:").Append(n).Append('\n');
						}
					}
					byte[] body = Encoding.UTF8.GetBytes(text.ToString());
					c.Response.ContentType = "text/plain";
					c.Response.OutputStream.Write(body, 0, body.Length);
					c.Response.Close();
				}
			});
			serve.IsBackground = true;
			serve.Start();
		}

		void StopWeb()
		{
			if (web != null) web.Close();
		}
	}
}
