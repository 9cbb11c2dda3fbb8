// Stands in for the SmartFox client's VariableType: the kinds of value a user or room variable holds.
namespace Sfs2X.Entities.Variables
{
	public enum VariableType
	{
		NULL,
		BOOL,
		INT,
		DOUBLE,
		STRING,
		OBJECT,
		ARRAY
	}
}
