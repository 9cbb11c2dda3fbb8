/*
 * Holds a read-only snapshot of one joinable match room, built by LobbyManagerUtils.GetPendingGame
 * from the room's name, variables and user counts.
 */
namespace EvteLio.SpaceHulk.Multiplayer
{
	public class PendingGame
	{
		public readonly string MissionKey;
		public readonly string OwnerName;
		public readonly int OwnerId;
		public readonly bool Owner;
		public readonly bool Open;
		public readonly bool Vs;
		public readonly int Chapter;
		public readonly int PlayersNum;
		public readonly int PlayersMax;
		public readonly int RoomId;

		/// <summary>
		/// The last parameter is stored as RoomId; GetPendingGame passes the room's numeric id to
		/// it.
		/// </summary>
		public PendingGame(string missionKey, string ownerName, int ownerId, bool owner, bool open, bool vs, int chapter, int playersNum, int playersMax, int roomName)
		{
			MissionKey = missionKey;
			OwnerName = ownerName;
			Owner = owner;
			OwnerId = ownerId;
			Open = open;
			Vs = vs;
			Chapter = chapter;
			PlayersNum = playersNum;
			PlayersMax = playersMax;
			RoomId = roomName;
		}
	}
}
