/*
 * Applies a change of the deploying squad. Handling first tells the in-game GUI about SquadId,
 * then posts EventProcessingFinished in the same call, so the GUI is updated before the finish
 * message goes out.
 */
using System;
using GarroTix.Core;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class SquadChangedEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected SquadChangedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public SquadChangedEvent(int squadId)
		{
			SquadId = squadId;
		}

		public int SquadId { get; private set; }

		public override bool HandleEvent(IAction action)
		{
			IngameGUIManager.Instance.SquadChangedOnDeployment(SquadId);
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
			
			return true;
		}
	}
}
