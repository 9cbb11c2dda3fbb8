// The zone extensions' commands of the server stand-in (no part of the project): accounts, slots, match rooms, and the
// web service's notifications and news.
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Sfs2X.Entities.Data;

namespace GameServerStandIn
{
	public partial class Server
	{
		HttpListener web;

		void Extension(Session s, string cmd, ISFSObject p, SRoom room)
		{
			SFSObject r = new SFSObject();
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
				foreach (Session u in InZone(s.Zone)) u.Send(Event("roomAdd", "room", RoomObj(match, u, false)));
				return;
			}
			else if (cmd == "SetMatchRoomMissionKey")
			{
				room.Vars["missionKey"] = p.GetUtfString("missionKey");
				room.Vars["squadCount"] = p.GetInt("squadCount");
				foreach (Session u in InZone(s.Zone))
					u.Send(Event("roomVariablesUpdate", "roomId", room.Id, "vars", Vars(room.Vars), "changedVars", new[] { "missionKey", "squadCount" }));
			}
			else if (cmd == "KeepAlive" || cmd == "SetUserReady" || cmd == "KickUser" || cmd == "CreateInvitation")
			{
				return;
			}
			Reply(s, cmd, r, room);
		}

		Account NewAccount(string userName, string password, string nickName)
		{
			Account a = new Account { Id = nextId++, UserName = userName, Password = password, NickName = nickName };
			accounts.Add(a);
			return a;
		}

		// ------------------------------------------------------------------ web service

		/// <summary>GET /notifications.jsp?userName=U (lines "#not:id:type:args" and "#news:text"), /confirmNotifications.jsp.</summary>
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
						if (c.Request.Url.AbsolutePath.EndsWith("confirmNotifications.jsp"))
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
