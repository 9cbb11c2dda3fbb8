// Stands in for the SmartFox client's CreateRoomRequest: asks the server to create (and maybe join) a room.
using Sfs2X.Entities;

namespace Sfs2X.Requests
{
	public class CreateRoomRequest : IRequest
	{
		public CreateRoomRequest(RoomSettings settings, bool autoJoin = false, Room roomToLeave = null)
		{
			Settings = settings;
			AutoJoin = autoJoin;
			RoomToLeave = roomToLeave;
		}

		public RoomSettings Settings { get; private set; }
		public bool AutoJoin { get; private set; }
		public Room RoomToLeave { get; private set; }
	}
}
