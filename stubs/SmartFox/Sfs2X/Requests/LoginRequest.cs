// Stands in for the SmartFox client's LoginRequest: logs a user into a zone.
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class LoginRequest : IRequest
	{
		public LoginRequest(string userName, string password = "", string zoneName = null, ISFSObject parameters = null)
		{
			UserName = userName;
			Password = password;
			ZoneName = zoneName;
			Params = parameters;
		}

		public string UserName { get; private set; }
		public string Password { get; private set; }
		/// <summary>Null means the zone the client was configured with.</summary>
		public string ZoneName { get; private set; }
		public ISFSObject Params { get; private set; }
	}
}
