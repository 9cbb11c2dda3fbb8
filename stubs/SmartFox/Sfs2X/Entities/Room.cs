// Stands in for the SmartFox client's Room: a room as the client sees it.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	/// <summary>
	/// Declares fewer members than the SmartFox client's Room, which also has ones such as
	/// IsHidden, IsPasswordProtected and SpectatorCount.
	/// </summary>
	public interface Room
	{
		int Id { get; }
		string Name { get; }
		string GroupId { get; }
		bool IsGame { get; set; }
		bool IsJoined { get; set; }
		int UserCount { get; set; }
		int MaxUsers { get; set; }
		int MaxSpectators { get; set; }
		int Capacity { get; }
		List<User> UserList { get; }

		RoomVariable GetVariable(string name);
		List<RoomVariable> GetVariables();
		void SetVariable(RoomVariable roomVariable);
		bool ContainsVariable(string name);

		void AddUser(User user);
		void RemoveUser(User user);
		bool ContainsUser(User user);
		User GetUserById(int id);
		User GetUserByName(string name);
	}
}
