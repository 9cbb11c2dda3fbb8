// Stands in for the SmartFox client's PrivateMessageRequest: a chat line to one user.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class PrivateMessageRequest : IRequest
	{
		public PrivateMessageRequest(string message, int recipientId, ISFSObject parameters = null)
		{
			Message = message;
			RecipientId = recipientId;
			Params = parameters;
		}

		public string Message { get; private set; }
		public int RecipientId { get; private set; }
		public ISFSObject Params { get; private set; }
	}
}
