/*
 * Static helpers for the lobby that read match-room state from the SmartFox client's room list and
 * send requests to server extension handlers through SFSManager. Match rooms are recognised by
 * name, which is split on '_' into at least five parts: the match key, the owner's user id, an "o"
 * flag for open, a "v" flag for versus and the chapter number. Requests sent with SendAssured get
 * a reply callback that reports failures through MultiplayerManager and, on success, often calls
 * GetUserSlots to refresh slot data, which then reaches LobbyManager listeners. The kicked-room
 * list and the keep-alive timer are static state shared by all callers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using dk.evtelio.sh.data;

using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

namespace EvteLio.SpaceHulk.Multiplayer
{
	public static class LobbyManagerUtils
	{
		/// <summary>
		/// Looked up by the configured lobby room name on every access rather than cached.
		/// </summary>
		public static Room MainLobbyRoom { get { return SFSManager.SmartFoxClient.GetRoomByName(LobbyManager.LobbyRoom); } }
		public static List<PendingGame> PendingGameList {
			get {
				// A new list is built on every read. A room is listed only when it belongs to the
				// "games" group, has a capacity above one, is not full, has not been marked as
				// kicked, and its name parses through GetPendingGame. For example, capacity 2 with
				// 1 user qualifies, while 2 of 2 does not.
				List<PendingGame> result = new List<PendingGame>();
				foreach(Room r in SFSManager.SmartFoxClient.RoomList) {
					if(r.GroupId == MatchRoomGroupID && r.Capacity > 1 && r.UserCount != r.Capacity && !kickedRoomIDs.Contains(r.Id)) {
						PendingGame pg = GetPendingGame(r);
						if(pg != null) {
							result.Add(pg);
						}
					}
				}
				return result;
			}
		}
		/// <summary>
		/// MatchRoomGroupID is the room group that PendingGameList filters on. MatchRoomKey is the
		/// first name part that every match-room check requires.
		/// </summary>
		private static readonly string MatchRoomGroupID = "games";
		private static readonly string MatchRoomKey = "game";
		private static readonly string NoNickname = "Anonymous";
		private static readonly string NicknameKey = "nickName";
		private static readonly string MissionKey = "missionKey";
		private static readonly string SquadCountKey = "squadCount";
		//
		private static readonly string CreateMatchRoomHandler = "CreateMatchRoom";
		private static readonly string SetUserSquadHandler = "SetUserSquad";
		private static readonly string SetMatchRoomMissionKeyHandler = "SetMatchRoomMissionKey";
		private static readonly string KickUserHandler = "KickUser";
		private static readonly string SetUserReadyHandler = "SetUserReady";	
		private static readonly string GetUserSlotsHandler = "GetUserSlots";
		private static readonly string DeclineInvitationHandler = "DeclineInvitation";
		private static readonly string CreateInvitationHandler = "CreateInvitation";
		private static readonly string DeleteGameHandler = "DeleteGame";
		private static readonly string RemoveBuddyHandler = "RemoveBuddy";
		private static readonly string SendToCloudHandler = "SendToCloud";
		private static readonly string ReceiveFromCloudHandler = "ReceiveFromCloud";
		private static readonly string AcceptFriendRequestHandler = "AcceptFriendRequest";
		private static readonly string DeclineFriendRequestHandler = "DeclineFriendRequest";
		private static readonly string CreateFriendRequestHandler = "CreateFriendRequest";

		/// <summary>
		/// Ids of rooms the player was kicked from; PendingGameList hides these rooms. Ids can
		/// repeat, because AddKickedMatchRoomID adds without checking for an existing entry.
		/// </summary>
		private static List<int> kickedRoomIDs = new List<int>();

		/// <summary>
		/// Seconds accumulated since the last keep-alive check or reset.
		/// </summary>
		private static float keepAliveTimer = 0.0f;

		public static void KeepAliveTimerReset()
		{
			keepAliveTimer = 0.0f;
		}

		public static void KeepAliveUpdate()
		{
			// Adds UnityEngine.Time.deltaTime on each call, so it measures real seconds only when
			// called once per frame. After 30 seconds have built up, a "KeepAlive" request is sent
			// if the connection reports ReadySimple. The timer restarts either way, so a
			// connection that is not ready waits another 30 seconds instead of retrying on the
			// next frame.
			if(keepAliveTimer >= 30.0f) {
				if(SFSManager.Instance.ReadySimple) {
					SFSManager.Instance.Send("KeepAlive");
				}
				keepAliveTimer = 0.0f;
			} else {
				keepAliveTimer += UnityEngine.Time.deltaTime;
			}
		}

		public static void SendPublicMessage(string message, ISFSObject data, Room room)
		{
			SFSManager.Instance.SendPublicMessage(message, data, room);
		}

		public static string GetUserNickname(User user)
		{
			// A null user gets the anonymous name with an empty suffix. Otherwise the suffix is
			// the user id modulo 1000, so id 12345 gives "#345". It is appended to the nickname
			// user variable, or to the anonymous name when that variable is missing.
			if(user == null) {
				return NoNickname + "#";
			}
			int id = user.Id % 1000;
			UserVariable val = user.GetVariable(NicknameKey);
			if(val == null) {
				return NoNickname + "#" + id;
			}
			string result = val.GetStringValue() + "#" + id;
			if(string.IsNullOrEmpty(result)) {
				return NoNickname + "#" + id;
			}
			return result;
		}

		public static string GetUserNickname(int userId)
		{
			return GetUserNickname(SFSManager.Instance.GetUserById(userId));
		}

		public static string GetUserName(int userId)
		{
			User user = SFSManager.Instance.GetUserById(userId);
			if(user == null) {
				return null;
			}
			// Drops the first three characters of the server-side user name. Substring throws for
			// a name shorter than three characters.
			return user.Name.Substring(3);
		}

		public static bool IsItMe(int userId)
		{
			return SFSManager.Instance.UserID == userId;
		}

		public static int GetMatchRoomOwnerID(Room room)
		{
			// Returns -1 for names that are not match rooms. For a match room whose second part is
			// not a number, TryParse leaves 0 instead.
			int result = -1;
			string[] nameParts = room.Name.Split(new char[] { '_' });
			if(nameParts.Length >= 5 && nameParts[0] == MatchRoomKey) {
				int.TryParse(nameParts[1], NumberStyles.Any, CultureInfo.InvariantCulture, out result);
			}
			return result;
		}

		public static bool IsMatchRoomOwner(Room room)
		{
			string[] nameParts = room.Name.Split(new char[] { '_' });
			// Compares the owner part as text against the local user id, so no parsing is needed;
			// rooms that are not match rooms are never reported as owned.
			if(nameParts.Length >= 5 && nameParts[0] == MatchRoomKey && nameParts[1] == SFSManager.Instance.UserID.ToString()) {
				return true;
			}
			return false;
		}

		public static bool IsMatchRoomVS(Room room)
		{
			// Defaults to true: only a recognised match-room name whose fourth part is not "v"
			// returns false, so rooms with any other name count as versus.
			string[] nameParts = room.Name.Split(new char[] { '_' });
			if(nameParts.Length >= 5 && nameParts[0] == MatchRoomKey && nameParts[3] != "v") {
				return false;
			}
			return true;
		}

		public static bool IsMatchRoomOpen(Room room)
		{
			// Defaults to true in the same way: only a recognised match-room name whose third part
			// is not "o" returns false.
			string[] nameParts = room.Name.Split(new char[] { '_' });
			if(nameParts.Length >= 5 && nameParts[0] == MatchRoomKey && nameParts[2] != "o") {
				return false;
			}
			return true;
		}

		public static PendingGame GetPendingGame(Room room)
		{
			// For example, "game_42_o_v_3" gives owner 42, open, versus and chapter 3, along with
			// the room's current and maximum user counts.
			string[] nameParts = room.Name.Split(new char[] { '_' });
			if(nameParts.Length >= 5 && nameParts[0] == MatchRoomKey) {
				// A parse failure in the owner id or the chapter is caught and logged, and null is
				// returned, which PendingGameList skips. If the owner is not known to the client,
				// GetUserNickname falls back to the anonymous name.
				try {
					string missionKey = GetMatchRoomMissionKey(room);
					User user = SFSManager.Instance.GetUserById(Int32.Parse(nameParts[1]));
					string ownerName = GetUserNickname(user);
					int ownerId = Int32.Parse(nameParts[1]);
					bool userIsOwner = (nameParts[1] == SFSManager.Instance.UserID.ToString()),
						openGame = (nameParts[2] == "o"),
						vsGame = (nameParts[3] == "v");
					int chapter = Int32.Parse(nameParts[4]);
					return new PendingGame(missionKey, ownerName, ownerId, userIsOwner, openGame, vsGame, chapter, room.UserCount, room.MaxUsers, room.Id);
				} catch(Exception e) {
					Debug.LogError("LobbyManager:GetPendingGame => " + e);
					return null;
				}
			} else {
				return null;
			}
		}

		public static bool IsMissionRandom(string missionKey)
		{
			if(string.IsNullOrEmpty(missionKey)) {
				return false;
			}
			// A leading "?" marks a random-mission key; null or empty keys are never random.
			return (missionKey.StartsWith("?", StringComparison.InvariantCulture));
		}

		public static int GetMissionRandomSquadCount(string missionKey)
		{

			// Parses the characters after the first one, so "?3" gives 3. When the rest is not a
			// number, TryParse stores 0 and the result is 0. A null key throws.
			int squads = 1;
			int.TryParse(missionKey.Substring(1), NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out squads);
			return squads;
		}

		public static void AddKickedMatchRoomID(int roomId)
		{
			kickedRoomIDs.Add(roomId);
		}

		public static void RemoveKickedInvitedRooms(List<GameRequest> invites)
		{
			// Each invite takes its room id off the kicked list, so an invitation makes that room
			// visible in PendingGameList again. List.Remove takes out only one occurrence per
			// invite.
			foreach(GameRequest gameRequest in invites) {
				if(kickedRoomIDs.Contains(gameRequest.RoomId)) {
					kickedRoomIDs.Remove(gameRequest.RoomId);
				}
			}
		}

		/// <summary>
		/// Each non-zero unit is appended after the previous ones, separated by a space, e.g.
		/// 1500 minutes (1 day, 1 hour) gives the day text followed by the hour text. Zero gives
		/// an empty string.
		/// </summary>
		public static string ConvertRevokeTime(int revokeMinutes)
		{
			// Minutes, hours within the day and whole days are derived separately. For example, 61
			// gives min 1, hno 1, hours 1 and days 0, so the result is the hour text followed by
			// the minute text. Each piece comes from a localized format string, chosen as singular
			// or plural and filled with the count.
			string res = string.Empty;
			int min = revokeMinutes % 60;
			int hno = revokeMinutes / 60;
			int hours = hno % 24;
			int days = revokeMinutes / 60 / 24;

			if(days > 0) {
				res = String.Format(days == 1 ? Localizer.GetText("MENU_TEXT_MP_DAY") : Localizer.GetText("MENU_TEXT_MP_DAYS"), days);
			} if(hours > 0) {
				res += (res.Length > 0 ? " " : string.Empty) + String.Format(hours == 1 ? Localizer.GetText("MENU_TEXT_MP_HOUR") : Localizer.GetText("MENU_TEXT_MP_HOURS"), hours);
			} if(min > 0) {
				res += (res.Length > 0 ? " " : string.Empty) + String.Format(min == 1 ? Localizer.GetText("MENU_TEXT_MP_MINUTE") : Localizer.GetText("MENU_TEXT_MP_MINUTES"), min);
			}

			return res;
		}

		public static void JoinMatchRoom(Room room)
		{
			SFSManager.Instance.JoinRoom(room);
		}

		public static void JoinMatchRoom(int roomId)
		{
			// An unknown room id is ignored without any message.
			Room room = SFSManager.Instance.GetRoom(roomId);
			if(room != null) {
				LobbyManagerUtils.JoinMatchRoom(room);
			}
		}

		public static void LeaveMatchRoom(Room room)
		{
			SFSManager.Instance.LeaveRoom(room, LobbyManager.LobbyRoom);
		}

		public static void SetLobbyJoined()
		{
			SFSManager.Instance.SetJoinedRoomName(LobbyManager.LobbyRoom);
		}

		public static void CreateMatchGame(bool open, bool vs, int chapter, int autoRevokeMinutes)
		{
			// Sent with Send rather than SendAssured, so no reply callback runs here.
			ISFSObject param = new SFSObject();
			param.PutBool("open", open);
			param.PutBool("vs", vs);
			param.PutInt("chapter", chapter);
			param.PutInt("autoRevokeMinutes", autoRevokeMinutes);
			SFSManager.Instance.Send(CreateMatchRoomHandler, param);
		}

		public static void SetUserSquad(Room room, int squad)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("roomName", room.Name);
			toSend.PutInt("squad", squad);
			// The reply callback only reports failures; a successful squad change leads to no
			// local action here.
			SFSManager.Instance.SendAssured(SetUserSquadHandler, toSend, room, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
			});
		}

		public static void SetMatchRoomMissionKey(Room room, string missionKey, int terminatorSquads)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("roomName", room.Name);
			// Uses the same MissionKey and SquadCountKey names that GetMatchRoomMissionKey and
			// GetMatchRoomSquadCount later read from room variables.
			toSend.PutUtfString(MissionKey, missionKey);
			toSend.PutInt(SquadCountKey, terminatorSquads);
			SFSManager.Instance.SendAssured(SetMatchRoomMissionKeyHandler, toSend, room, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
			});
		}

		public static string GetMatchRoomMissionKey(Room room)
		{
			RoomVariable var = room.GetVariable(MissionKey);
			return (var == null ? null : var.GetStringValue());
		}

		public static int GetMatchRoomSquadCount(Room room)
		{
			RoomVariable var = room.GetVariable(SquadCountKey);
			// Returns 0 when the room has no squad-count variable.
			return (var == null ? 0 : var.GetIntValue());
		}

		public static void KickUserId(Room room, int kickUserId)
		{
			// Negative ids are ignored, so a -1 from GetMatchRoomOwnerID never reaches the server.
			if(kickUserId < 0) {
				return;
			}
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("roomName", room.Name);
			toSend.PutInt("userId", kickUserId);
			SFSManager.Instance.Send(KickUserHandler, toSend, room);
		}

		public static void SetUserReady(Room room, bool ready, string banner, string[] missionList)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("roomName", room.Name);
			toSend.PutBool("ready", ready);
			toSend.PutUtfString("banner", banner);
			toSend.PutUtfStringArray("missionList", missionList);
			SFSManager.Instance.Send(SetUserReadyHandler, toSend, room);
		}

		public static void GetUserSlots()
		{
			ISFSObject toSend = new SFSObject();
			// On success the reply is wrapped once in MultiplayerData. LobbyManager listeners
			// receive it before MultiplayerManager.Instance.Data is replaced, so a listener that
			// reads Data still sees the previous value.
			SFSManager.Instance.SendAssured(GetUserSlotsHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				MultiplayerData mpData = new MultiplayerData(data);
				LobbyManager.Instance.HandleGetUserSlots(mpData);
				MultiplayerManager.Instance.Data = mpData;
			});
		}

		public static void CreateMatchGameInvitation(Room room, string friendName, int selectedPlayerIndex)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("friendName", friendName);
			toSend.PutInt("playerIndex", selectedPlayerIndex);
			SFSManager.Instance.Send(CreateInvitationHandler, toSend, room);
		}

		public static void DeclineInvitationRequest(GameRequest gameRequest)
		{
			if(gameRequest == null) {
				Debug.LogError("DeclineInvitationRequest => GameRequest is null !");
				return;
			}
			ISFSObject toSend = new SFSObject();
			toSend.PutInt("requestId", gameRequest.Id);
			// On success, slot data is refreshed through GetUserSlots, which then raises
			// LobbyManager's GetUserSlots event. RemoveFriend, DeleteGame and the friend-request
			// replies follow the same pattern.
			SFSManager.Instance.SendAssured(DeclineInvitationHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				GetUserSlots();
			});
		}

		public static void DeleteGame(GameData gameData)
		{
			if(gameData == null) {
				Debug.LogError("DeleteGame => gameData is null !");
				return;
			}
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("gameUUID", gameData.UUID);
			SFSManager.Instance.SendAssured(DeleteGameHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				GetUserSlots();
			});
		}

		public static void RemoveFriend(int friendId)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutInt("buddyId", friendId);
			SFSManager.Instance.SendAssured(RemoveBuddyHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				GetUserSlots();
			});
		}

		public static void AcceptFriendRequest(int friendId)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutInt("buddyId", friendId);
			SFSManager.Instance.SendAssured(AcceptFriendRequestHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					// The friend and account requests report failures with ShowNetworkError, while
					// the room, slot, game, buddy-removal and cloud requests use SendNetworkError.
					MultiplayerManager.ShowNetworkError(data);
					return;
				}
				GetUserSlots();
			});
		}

		public static void DeclineFriendRequest(int friendId)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutInt("buddyId", friendId);
			SFSManager.Instance.SendAssured(DeclineFriendRequestHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.ShowNetworkError(data);
					return;
				}
				GetUserSlots();
			});
		}

		public static void CreateFriendRequest(string friendName, int friendId)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("friendName", friendName);
			toSend.PutInt("friendId", friendId);
			SFSManager.Instance.SendAssured(CreateFriendRequestHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.ShowNetworkError(data);
					return;
				}
			});
		}

		public static void Login(string userName, string password)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("userName", userName);
			toSend.PutUtfString("password", password);
			// Only the account id and nickname come from the reply; the success event also gets
			// the userName and password captured from this call.
			SFSManager.Instance.SendAssured(AccountManager.Login, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.ShowNetworkError(data);
					return;
				}
				int accountId = data.GetInt("accountId");
				string nickName = data.GetUtfString("nickName");
				LobbyManager.Instance.HandleLoginSuccess(accountId, nickName, userName, password);
			});
		}

		public static void CreateAccount(string userName, string nickName, string password, string repeatPassword)
		{
			ISFSObject toSend = new SFSObject();
			toSend.PutUtfString("language", Localizer.Language);
			toSend.PutUtfString("userName", userName);
			toSend.PutUtfString("nickName", nickName);
			toSend.PutUtfString("password", password);
			SFSManager.Instance.SendAssured(AccountManager.CreateAccount, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.ShowNetworkError(data);
					return;
				}
				// The success event combines the account id from the reply with the nickname, user
				// name and password the caller submitted. The request also carries the current
				// Localizer language.
				int accountId = data.GetInt("accountId");
				LobbyManager.Instance.HandleCreateAccountSuccess(accountId, nickName, userName, password);
			});
		}

		public static void SendToCloud(CloudData cloud)
		{
			if(cloud == null) {
				Debug.LogError("CloudData is null !");
				return;
			}
			ISFSObject toSend = new SFSObject();

			// The whole CloudData object is stored as a class under "data", which ReceiveFromCloud
			// reads back with GetClass.
			toSend.PutClass("data", cloud);
			SFSManager.Instance.SendAssured(SendToCloudHandler, toSend, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				LobbyManager.Instance.HandleSyncToCloud();
			});
		}

		public static void ReceiveFromCloud()
		{
			SFSManager.Instance.SendAssured(ReceiveFromCloudHandler, (data) =>
			{
				if(MultiplayerManager.Instance.CheckFailure(data)) {
					MultiplayerManager.SendNetworkError(data);
					return;
				}
				// The "exist" flag separates the case where nothing is stored, reported to
				// listeners as null, from stored data. The as-cast also yields null if the stored
				// class is not CloudData.
				bool exist = data.GetBool("exist");
				if(!exist) {
					LobbyManager.Instance.HandleSyncFromCloud(null);
				} else {
					CloudData cloud = data.GetClass("data") as CloudData;
					LobbyManager.Instance.HandleSyncFromCloud(cloud);
				}
			});
		}
	}
}
