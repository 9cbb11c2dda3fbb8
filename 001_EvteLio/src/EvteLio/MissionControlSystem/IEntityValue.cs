/*
 * Adds a float value and a change callback to the entity node.
 */
using static EvteLio.TXEditor.Events;

namespace EvteLio.MissionControlSystem
{
	public interface IEntityValue : IEntity
	{
		float Value
		{
			get;
			set;
		}

		OneParam OnValueChanged
		{
			get;
			set;
		}
	}
}
