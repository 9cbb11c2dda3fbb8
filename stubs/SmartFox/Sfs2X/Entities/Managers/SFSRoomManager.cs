// Stands in for the SmartFox client's room manager: the rooms the client knows of and which are joined.
using System.Collections.Generic;

namespace Sfs2X.Entities.Managers
{
	public class SFSRoomManager
	{
		private readonly List<Room> rooms = new List<Room>();

		public int RoomCount
		{
			get { return rooms.Count; }
		}

		/// <summary>Takes a room id (int) or a room name (string).</summary>
		public bool ContainsRoom(object idOrName)
		{
			if (idOrName is int)
			{
				return GetRoomById((int)idOrName) != null;
			}
			return GetRoomByName(idOrName as string) != null;
		}

		public Room GetRoomById(int id)
		{
			return rooms.Find(r => r.Id == id);
		}

		public Room GetRoomByName(string name)
		{
			return rooms.Find(r => r.Name == name);
		}

		public List<Room> GetRoomList()
		{
			return new List<Room>(rooms);
		}

		public List<Room> GetJoinedRooms()
		{
			return rooms.FindAll(r => r.IsJoined);
		}

		public List<Room> GetRoomListFromGroup(string groupId)
		{
			return rooms.FindAll(r => r.GroupId == groupId);
		}

		/// <summary>A room with the id of a known room replaces it.</summary>
		public void AddRoom(Room room)
		{
			int index = rooms.FindIndex(r => r.Id == room.Id);
			if (index >= 0)
			{
				rooms[index] = room;
			}
			else
			{
				rooms.Add(room);
			}
		}

		public void RemoveRoom(Room room)
		{
			rooms.RemoveAll(r => r.Id == room.Id);
		}

		public void Clear()
		{
			rooms.Clear();
		}
	}
}
