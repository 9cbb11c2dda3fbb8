// Stands in for the SmartFox client's SFSDataType: the type tags of values held in SFSObject/SFSArray.
namespace Sfs2X.Entities.Data
{
	public enum SFSDataType
	{
		NULL,
		BOOL,
		BYTE,
		SHORT,
		INT,
		LONG,
		FLOAT,
		DOUBLE,
		UTF_STRING,
		BOOL_ARRAY,
		BYTE_ARRAY,
		SHORT_ARRAY,
		INT_ARRAY,
		LONG_ARRAY,
		FLOAT_ARRAY,
		DOUBLE_ARRAY,
		UTF_STRING_ARRAY,
		SFS_ARRAY,
		SFS_OBJECT,
		CLASS
	}
}
