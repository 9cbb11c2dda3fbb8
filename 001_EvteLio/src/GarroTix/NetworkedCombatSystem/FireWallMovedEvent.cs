/*
 * Reports that the fire wall moved away from the cell (OldI, OldJ). Handling passes the whole
 * event to the fire wall view held by the GameManager, so that view can read the old coordinates
 * while animating.
 */
using System;
using GarroTix.Core;
using System.Runtime.Serialization;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class FireWallMovedEvent : BaseEvent, IResultEvent 
	{
		#region Serialization

		protected FireWallMovedEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public FireWallMovedEvent(int oldI, int oldJ)
		{
			this.oldI = oldI;
			this.oldJ = oldJ;
		}

		private readonly int oldI;
		public int OldI { get { return oldI; } }

		private readonly int oldJ;
		public int OldJ { get { return oldJ; } }

		public override bool HandleEvent(IAction action)
		{
			FireWallView view = GameManager.Instance.FireWallView;
			view.AnimateMovement(this);

			return true;
		}
	}
}
