// Stands in for the SmartFox client's SetRoomVariablesRequest: sets variables of a room.
using System.Collections.Generic;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
	public class SetRoomVariablesRequest : IRequest
	{
		/// <param name="room">Null means the last joined room.</param>
		public SetRoomVariablesRequest(List<RoomVariable> roomVariables, Room room = null)
		{
			Variables = roomVariables;
			Room = room;
		}

		public List<RoomVariable> Variables { get; private set; }
		public Room Room { get; private set; }
	}
}
