/*
 * Records that one unit activated another unit treated as an object. Unit is the actor and
 * ObjectUnit the target; both are fixed at construction, and this class defines no handling.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class ObjectUnitActivatedEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected ObjectUnitActivatedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public ObjectUnitActivatedEvent(Model.SHUnit unit, Model.SHUnit objectUnit)
		{
			Unit = unit;
            ObjectUnit = objectUnit;
		}

		public Model.SHUnit Unit { get; private set; }

        public Model.SHUnit ObjectUnit { get; private set; }
	}
}
