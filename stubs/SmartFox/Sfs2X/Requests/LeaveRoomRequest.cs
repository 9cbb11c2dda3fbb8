// Stands in for the SmartFox client's LeaveRoomRequest: leaves a joined room.
using Sfs2X.Entities;

namespace Sfs2X.Requests
{
	public class LeaveRoomRequest : IRequest
	{
		/// <param name="theRoom">Null leaves the last joined room.</param>
		public LeaveRoomRequest(Room theRoom = null)
		{
			Room = theRoom;
		}

		public Room Room { get; private set; }
	}
}
