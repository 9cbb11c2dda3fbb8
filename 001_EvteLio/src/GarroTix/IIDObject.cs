/*
 * Contract for an object with a readable and writable string ID.
 */
namespace GarroTix
{
	public interface IIDObject
	{
		string ID { get; set; }
	}
}
