/*
 * Carries a count of generated command points as a result event; CP is fixed at construction, and
 * this class defines no handling of its own.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class CommandPointsGeneratedEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected CommandPointsGeneratedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public CommandPointsGeneratedEvent(int cp)
		{
			CP = cp;
		}

		public int CP { get; private set; }
	}
}
