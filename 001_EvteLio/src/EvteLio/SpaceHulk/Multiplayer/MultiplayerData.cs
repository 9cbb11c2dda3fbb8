using System.Collections.Generic;
using Sfs2X.Entities.Data;
using dk.evtelio.sh.data;

namespace EvteLio.SpaceHulk.Multiplayer
{
	/// <summary>
	/// The player's multiplayer slots as the match server lists them: running games, own pending
	/// requests, invitations from others and the buddy list. Built from a server reply that holds
	/// them as the class arrays "games", "requests", "invites" and "buddies"; a missing array
	/// leaves its list empty.
	/// </summary>
	public class MultiplayerData
	{
		private List<GameData> games = new List<GameData>();
		private List<GameRequest> requests = new List<GameRequest>();
		private List<GameRequest> invites = new List<GameRequest>();
		private List<PlayerData> buddies = new List<PlayerData>();

		public MultiplayerData()
		{
		}

		public MultiplayerData(ISFSObject data)
		{
			ReadClasses(data, "games", games);
			ReadClasses(data, "requests", requests);
			ReadClasses(data, "invites", invites);
			ReadClasses(data, "buddies", buddies);
		}

		public List<GameData> Games
		{
			get { return games; }
		}

		/// <summary>
		/// Own requests still waiting for an opponent.
		/// </summary>
		public List<GameRequest> Requests
		{
			get { return requests; }
		}

		/// <summary>
		/// Requests of other players addressed to this one; those with a RoomId point to a lobby
		/// match room, the others are friend requests or async game invitations.
		/// </summary>
		public List<GameRequest> Invites
		{
			get { return invites; }
		}

		public List<PlayerData> Buddies
		{
			get { return buddies; }
		}

		public GameData GetGame(int id)
		{
			return games.Find(game => game.Id == id);
		}

		public GameRequest GetRequest(int id)
		{
			return requests.Find(request => request.Id == id);
		}

		public GameRequest GetInvite(int id)
		{
			return invites.Find(invite => invite.Id == id);
		}

		public PlayerData GetFriend(int id)
		{
			return buddies.Find(buddy => buddy.Id == id);
		}

		public bool HasBuddy(int id)
		{
			return GetFriend(id) != null;
		}

		/// <summary>
		/// Requests and games share the MaxSlots slots, so no new request fits once they fill them.
		/// </summary>
		public bool HasMaxSlots()
		{
			return requests.Count + games.Count >= MultiplayerManager.MaxSlots;
		}

		/// <summary>
		/// Replaces the buddy list with the one the server sent.
		/// </summary>
		public void UpdateBuddies(ISFSArray buddyArray)
		{
			buddies.Clear();
			ReadClasses(buddyArray, buddies);
		}

		private static void ReadClasses<T>(ISFSObject data, string key, List<T> list) where T : class
		{
			if (data != null && data.ContainsKey(key))
			{
				ReadClasses(data.GetSFSArray(key), list);
			}
		}

		private static void ReadClasses<T>(ISFSArray array, List<T> list) where T : class
		{
			for (int i = 0; i < array.Size(); i++)
			{
				T item = array.GetClass(i) as T;
				if (item != null)
				{
					list.Add(item);
				}
			}
		}
	}
}
