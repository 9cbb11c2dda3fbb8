// Stands in for the SmartFox client's ExtensionRequest: a command with parameters for the server extension.
using Sfs2X.Entities;
using Sfs2X.Entities.Data;

namespace Sfs2X.Requests
{
	public class ExtensionRequest : IRequest
	{
		/// <param name="room">Null sends the command to the zone extension, else to the room's.</param>
		public ExtensionRequest(string extCmd, ISFSObject parameters = null, Room room = null, bool useUDP = false)
		{
			Command = extCmd;
			Params = parameters ?? new SFSObject();
			Room = room;
			UseUDP = useUDP;
		}

		public string Command { get; private set; }
		public ISFSObject Params { get; private set; }
		public Room Room { get; private set; }
		public bool UseUDP { get; private set; }
	}
}
