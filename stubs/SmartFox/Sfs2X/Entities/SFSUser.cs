// Stands in for the SmartFox client's SFSUser: id, name and variables of one user.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	/// <summary>
	/// Lacks members that the SmartFox client's SFSUser has, such as PlayerId and the privilege
	/// checks.
	/// </summary>
	public class SFSUser : User
	{
		private readonly int id;
		private readonly string name;
		private readonly bool isItMe;
		private readonly Dictionary<string, UserVariable> variables = new Dictionary<string, UserVariable>();

		public SFSUser(int id, string name) : this(id, name, false)
		{
		}

		public SFSUser(int id, string name, bool isItMe)
		{
			this.id = id;
			this.name = name;
			this.isItMe = isItMe;
		}

		public int Id { get { return id; } }
		public string Name { get { return name; } }
		public bool IsItMe { get { return isItMe; } }

		public UserVariable GetVariable(string name)
		{
			UserVariable variable;
			variables.TryGetValue(name, out variable);
			return variable;
		}

		public List<UserVariable> GetVariables()
		{
			return new List<UserVariable>(variables.Values);
		}

		/// <summary>A variable with a null value removes the variable.</summary>
		public void SetVariable(UserVariable userVariable)
		{
			if (userVariable.IsNull())
			{
				variables.Remove(userVariable.Name);
			}
			else
			{
				variables[userVariable.Name] = userVariable;
			}
		}

		public bool ContainsVariable(string name)
		{
			return variables.ContainsKey(name);
		}

		public override string ToString()
		{
			return "[User: " + name + ", Id: " + id + ", isMe: " + isItMe + "]";
		}
	}
}
