/*
 * Entity value fixed at construction; writes to Value only log a warning and change nothing.
 */
namespace EvteLio.MissionControlSystem
{
	using UnityEngine;

	public class Constant : EntityValue
	{
		public Constant(string name, float value) : base(name)  {
			_value = value;
		}

		public override float Value
		{
			get
			{
				return _value;
			}
			set
			{
				Debug.LogWarning("Trying to set a value to a constant entity!");
			}
		}
	}
}
