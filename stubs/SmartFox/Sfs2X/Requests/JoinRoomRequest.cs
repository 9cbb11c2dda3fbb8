// Stands in for the SmartFox client's JoinRoomRequest: joins a room given by id, name or Room.
using Sfs2X.Entities;

namespace Sfs2X.Requests
{
	public class JoinRoomRequest : IRequest
	{
		/// <param name="id">Room id (int), room name (string) or a Room.</param>
		/// <param name="roomIdToLeave">Room to leave on joining; null leaves the last joined room, a negative id leaves none.</param>
		public JoinRoomRequest(object id, string pass = null, int? roomIdToLeave = null, bool asSpect = false)
		{
			Room room = id as Room;
			if (room != null)
			{
				RoomId = room.Id;
				RoomName = room.Name;
			}
			else if (id is int)
			{
				RoomId = (int)id;
			}
			else
			{
				RoomId = -1;
				RoomName = id as string;
			}
			Password = pass;
			RoomIdToLeave = roomIdToLeave;
			AsSpectator = asSpect;
		}

		/// <summary>-1 when the room was given by name.</summary>
		public int RoomId { get; private set; }
		public string RoomName { get; private set; }
		public string Password { get; private set; }
		public int? RoomIdToLeave { get; private set; }
		public bool AsSpectator { get; private set; }
	}
}
