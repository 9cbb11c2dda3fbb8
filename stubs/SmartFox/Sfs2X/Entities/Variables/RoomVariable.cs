// Stands in for the SmartFox client's RoomVariable: a named value attached to a room.
namespace Sfs2X.Entities.Variables
{
	public interface RoomVariable : UserVariable
	{
		bool IsPrivate { get; set; }
		bool IsPersistent { get; set; }
	}
}
