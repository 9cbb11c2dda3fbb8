/*
 * Signals that mission objectives changed. Handling rebuilds the objectives list and reports
 * completion to the EventManager straight away, in the same call, with no coroutine or delay.
 */
using System;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class ObjectivesUpdatedEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected ObjectivesUpdatedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public ObjectivesUpdatedEvent()
		{ }

		public override bool HandleEvent(IAction action)
		{
			EvteLio.SpaceHulk.GUI.ObjectivesList.Instance.Reinit();
			EventManager.Instance.EventFinished(this);
			
			return true;
		}
	}
}
