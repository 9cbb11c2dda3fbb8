/*
 * Records that the reinforcement squad with SquadId arrived. Handling does no view work and
 * immediately posts EventProcessingFinished to the default combat view queue, so the event
 * completes inside HandleEvent.
 */
using System;
using GarroTix.Core;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class ReinforcementArrivedEvent : BaseEvent, IResultEvent 
	{
		#region Serialization

		protected ReinforcementArrivedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public ReinforcementArrivedEvent(int squadId)
		{
			SquadId = squadId;
		}

		public int SquadId { get; private set; }

		public override bool HandleEvent(IAction action)
		{
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
			
			return true;
		}
	}
}
