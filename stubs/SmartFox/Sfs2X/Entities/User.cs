// Stands in for the SmartFox client's User: a connected user as the client sees it.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Entities
{
	public interface User
	{
		int Id { get; }
		string Name { get; }
		bool IsItMe { get; }

		UserVariable GetVariable(string name);
		List<UserVariable> GetVariables();
		void SetVariable(UserVariable userVariable);
		bool ContainsVariable(string name);
	}
}
