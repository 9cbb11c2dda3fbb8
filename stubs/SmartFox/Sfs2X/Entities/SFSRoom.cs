// Stands in for the SmartFox client's SFSRoom: name, group, capacity, users and variables of one room.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	public class SFSRoom : Room
	{
		private readonly int id;
		private readonly string name;
		private readonly string groupId;
		private readonly List<User> users = new List<User>();
		private readonly Dictionary<string, RoomVariable> variables = new Dictionary<string, RoomVariable>();
		private int userCount;

		public SFSRoom(int id, string name) : this(id, name, "default")
		{
		}

		public SFSRoom(int id, string name, string groupId)
		{
			this.id = id;
			this.name = name;
			this.groupId = groupId;
		}

		public int Id { get { return id; } }
		public string Name { get { return name; } }
		public string GroupId { get { return groupId; } }
		public bool IsGame { get; set; }
		public bool IsJoined { get; set; }
		public int MaxUsers { get; set; }
		public int MaxSpectators { get; set; }

		/// <summary>Users plus spectators the room can hold.</summary>
		public int Capacity
		{
			get { return MaxUsers + MaxSpectators; }
		}

		/// <summary>
		/// In a joined room the client knows every user, so the count is the list's; for other rooms
		/// it is the count the server last reported.
		/// </summary>
		public int UserCount
		{
			get { return IsJoined ? users.Count : userCount; }
			set { userCount = value; }
		}

		public List<User> UserList
		{
			get { return new List<User>(users); }
		}

		public RoomVariable GetVariable(string name)
		{
			RoomVariable variable;
			variables.TryGetValue(name, out variable);
			return variable;
		}

		public List<RoomVariable> GetVariables()
		{
			return new List<RoomVariable>(variables.Values);
		}

		/// <summary>A variable with a null value removes the variable.</summary>
		public void SetVariable(RoomVariable roomVariable)
		{
			if (roomVariable.IsNull())
			{
				variables.Remove(roomVariable.Name);
			}
			else
			{
				variables[roomVariable.Name] = roomVariable;
			}
		}

		public bool ContainsVariable(string name)
		{
			return variables.ContainsKey(name);
		}

		public void AddUser(User user)
		{
			if (GetUserById(user.Id) == null)
			{
				users.Add(user);
				userCount = users.Count;
			}
		}

		public void RemoveUser(User user)
		{
			User known = GetUserById(user.Id);
			if (known != null)
			{
				users.Remove(known);
				userCount = users.Count;
			}
		}

		public bool ContainsUser(User user)
		{
			return GetUserById(user.Id) != null;
		}

		public User GetUserById(int id)
		{
			return users.Find(u => u.Id == id);
		}

		public User GetUserByName(string name)
		{
			return users.Find(u => u.Name == name);
		}

		public override string ToString()
		{
			return "[Room: " + name + ", Id: " + id + ", GroupId: " + groupId + "]";
		}
	}
}
