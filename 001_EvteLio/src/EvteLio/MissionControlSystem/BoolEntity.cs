/*
 * Entity value that holds only 0 or 1: any write larger in size than float.Epsilon is stored as 1,
 * anything else as 0, and BoolValue reads nonzero as true.
 */
namespace EvteLio.MissionControlSystem
{
	using UnityEngine;

	public class BoolEntity : EntityValue
	{
		public BoolEntity(string name) : base(name) {
		}

		public BoolEntity(string name, bool value) : base(name, value ? 1 : 0) {
		}

		public override float Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				if (Mathf.Abs(value) > float.Epsilon) base.Value = 1f;
				else  base.Value = 0f;
			}
		}

		public virtual bool BoolValue
		{
			get
			{
				if (Mathf.Abs(base.Value) > float.Epsilon) return true;
				else return false;
			}
			set
			{
				if (value) Value = 1f;
				else Value = 0f;
			}
		}
	}
}
