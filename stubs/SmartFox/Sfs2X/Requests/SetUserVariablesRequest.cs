// Stands in for the SmartFox client's SetUserVariablesRequest: sets variables of the own user.
using System.Collections.Generic;
using Sfs2X.Entities.Variables;

namespace Sfs2X.Requests
{
	public class SetUserVariablesRequest : IRequest
	{
		public SetUserVariablesRequest(List<UserVariable> userVariables)
		{
			Variables = userVariables;
		}

		public List<UserVariable> Variables { get; private set; }
	}
}
