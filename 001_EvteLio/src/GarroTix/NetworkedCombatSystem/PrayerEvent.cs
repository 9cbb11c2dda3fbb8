/*
 * Plays a unit's prayer. HandleEvent starts ProcessCoroutine on the EventManager and returns true.
 * The coroutine cross-fades the unit's Pray animation and plays the incantation sound at the
 * unit's position, but only when an AudioHandler exists. After the clip it posts
 * EventProcessingFinished.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class PrayerEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected PrayerEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public PrayerEvent(Model.SHUnit unit)
		{
			Unit = unit;
		}

		public Model.SHUnit Unit { get; private set; }

		private IEnumerator ProcessCoroutine()
		{
			UnitManager unitManager = UnitManager.GetInstance(Unit);

			var animationClip = unitManager.Animator.CrossFade(AnimationActions.Pray, 0, 0.2f, 1);
			if(AudioHandler.Instance != null)
				AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, unitManager.transform.position);
			
			// Completion is reported 0.3 s before the clip ends: a 2.0 s clip waits 1.7 s.
			yield return new WaitForSeconds(animationClip.length - 0.3f);

			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
		}

		public override bool HandleEvent(IAction action)
		{
			EventManager.Instance.StartCoroutine(ProcessCoroutine());
			
			return true;
		}
	}
}
