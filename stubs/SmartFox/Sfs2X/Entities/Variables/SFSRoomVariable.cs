// Stands in for the SmartFox client's SFSRoomVariable: holds a room variable's name, value and flags.
namespace Sfs2X.Entities.Variables
{
	public class SFSRoomVariable : SFSUserVariable, RoomVariable
	{
		public SFSRoomVariable(string name, object val) : base(name, val)
		{
		}

		public SFSRoomVariable(string name, object val, bool isPrivate, bool isPersistent) : base(name, val)
		{
			IsPrivate = isPrivate;
			IsPersistent = isPersistent;
		}

		public bool IsPrivate { get; set; }
		public bool IsPersistent { get; set; }
	}
}
