/*
 * Turns a unit after an attack, as a DirectionChangedEvent. HandleEvent looks up the unit's
 * UnitManager and starts Process. Process waits for SmoothTurnAfterAttack to run as a nested
 * coroutine on the EventManager, then reports the event finished to the EventManager.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class SimpleTurnUnitEvent : DirectionChangedEvent, IResultEvent
	{
		#region Serialization

		protected SimpleTurnUnitEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public SimpleTurnUnitEvent(Model.SHUnit unit) : base(unit)
		{ }

		public override bool HandleEvent(IAction action)
		{
			UnitManager unitManager = UnitManager.GetInstance(Unit as Model.SHUnit);

			EventManager.Instance.StartCoroutine(Process(unitManager));
			
			return true;
		}

		private IEnumerator Process(UnitManager unitManager)
		{
			yield return EventManager.Instance.StartCoroutine(unitManager.SmoothTurnAfterAttack());

			EventManager.Instance.EventFinished(this);
		}
	}
}
