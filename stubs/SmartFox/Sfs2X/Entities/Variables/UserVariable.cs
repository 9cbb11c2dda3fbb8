// Stands in for the SmartFox client's UserVariable: a named value attached to a user.
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
	public interface UserVariable
	{
		string Name { get; }
		VariableType Type { get; }
		object Value { get; }

		bool IsNull();
		bool GetBoolValue();
		int GetIntValue();
		double GetDoubleValue();
		string GetStringValue();
		ISFSObject GetSFSObjectValue();
		ISFSArray GetSFSArrayValue();
	}
}
