// Stands in for the SmartFox client's RoomSettings: what CreateRoomRequest asks the server to create.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
	public class RoomSettings
	{
		public RoomSettings(string name)
		{
			Name = name;
			GroupId = "default";
			MaxUsers = 10;
			Password = string.Empty;
			Variables = new List<RoomVariable>();
		}

		public string Name { get; set; }
		public string GroupId { get; set; }
		public string Password { get; set; }
		public bool IsGame { get; set; }
		public int MaxUsers { get; set; }
		public int MaxSpectators { get; set; }
		public List<RoomVariable> Variables { get; set; }
	}
}
