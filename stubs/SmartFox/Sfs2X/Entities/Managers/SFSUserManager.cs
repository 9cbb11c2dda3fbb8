// Stands in for the SmartFox client's user manager: the users the client knows of.
using System.Collections.Generic;

namespace Sfs2X.Entities.Managers
{
	public class SFSUserManager
	{
		private readonly List<User> users = new List<User>();

		public int UserCount
		{
			get { return users.Count; }
		}

		public User GetUserById(int id)
		{
			return users.Find(u => u.Id == id);
		}

		public User GetUserByName(string name)
		{
			return users.Find(u => u.Name == name);
		}

		public bool ContainsUser(User user)
		{
			return GetUserById(user.Id) != null;
		}

		public List<User> GetUserList()
		{
			return new List<User>(users);
		}

		/// <summary>A user with the id of a known user replaces it.</summary>
		public void AddUser(User user)
		{
			int index = users.FindIndex(u => u.Id == user.Id);
			if (index >= 0)
			{
				users[index] = user;
			}
			else
			{
				users.Add(user);
			}
		}

		public void RemoveUser(User user)
		{
			users.RemoveAll(u => u.Id == user.Id);
		}

		public void Clear()
		{
			users.Clear();
		}
	}
}
