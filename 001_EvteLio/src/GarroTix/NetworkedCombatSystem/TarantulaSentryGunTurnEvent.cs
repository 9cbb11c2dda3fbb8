/*
 * Turns a unit's upper body to face its Direction. Process computes the target position first and
 * pauses 0.4 s. It then runs the upper-body turn on the unit's own UnitManager and waits for it,
 * pauses 0.4 s more, and reports completion to the EventManager, so the event lasts at least 0.8
 * s.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class TarantulaSentryGunTurnEvent : DirectionChangedEvent, IResultEvent
	{
		#region Serialization

		protected TarantulaSentryGunTurnEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public TarantulaSentryGunTurnEvent(Model.SHUnit unit) : base(unit)
		{ }

		public override bool HandleEvent(IAction action)
		{
			UnitManager unitManager = UnitManager.GetInstance(Unit as Model.SHUnit);

			EventManager.Instance.StartCoroutine(Process(unitManager));
			
			return true;
		}

		private IEnumerator Process(UnitManager unitManager)
		{
			Vector3 pos = unitManager.GetPosInDirection(Unit.Direction);

			yield return new WaitForSeconds(.4f);
			
			yield return unitManager.StartCoroutine(unitManager.SmoothUpperbodyTurnBeforeAttackSync(pos));
			
			yield return new WaitForSeconds(.4f);
			
			EventManager.Instance.EventFinished(this);
		}
	}
}
