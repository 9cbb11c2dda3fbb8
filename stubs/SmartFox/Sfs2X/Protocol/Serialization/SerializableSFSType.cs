// Stands in for the SmartFox client's SerializableSFSType: marks classes that PutClass/GetClass carry.
namespace Sfs2X.Protocol.Serialization
{
	public interface SerializableSFSType
	{
	}
}
