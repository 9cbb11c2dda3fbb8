// Stands in for the SmartFox client's PublicMessageRequest: a chat line to everyone in a room.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class PublicMessageRequest : IRequest
	{
		/// <param name="targetRoom">Null sends to the last joined room.</param>
		public PublicMessageRequest(string message, ISFSObject parameters = null, Room targetRoom = null)
		{
			Message = message;
			Params = parameters;
			Room = targetRoom;
		}

		public string Message { get; private set; }
		public ISFSObject Params { get; private set; }
		public Room Room { get; private set; }
	}
}
