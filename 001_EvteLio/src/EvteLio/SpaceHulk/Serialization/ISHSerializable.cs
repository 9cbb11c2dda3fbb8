/*
 * Contract with one method, PrepareSerialization, that takes a bool flag.
 */
namespace EvteLio.SpaceHulk.Serialization
{
	public interface ISHSerializable
	{
		void PrepareSerialization(bool innocent);
	}
}
