/*
 * Plays a unit's prescience power from a coroutine started by HandleEvent on the EventManager. It
 * starts the Psi animation, the attack effect and the incantation sound together, then waits
 * preFXDelay. Next it spawns the prescience prefab at the unit's tile and waits out the rest of
 * the clip before posting EventProcessingFinished.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class PrescienceEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected PrescienceEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }
		
		#endregion

		public PrescienceEvent(Model.SHUnit unit)
		{
			Unit = unit;
		}

		public Model.SHUnit Unit { get; private set; }

		private IEnumerator ProcessCoroutine()
		{
			const float preFXDelay = 1.1f;

			UnitManager unitManager = UnitManager.GetInstance(Unit);
			var animationClip = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f, 1);
			unitManager.PlayLibrarianAttackFX(1.06f);
			if (AudioHandler.Instance != null)
				AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, unitManager.transform.position);
			
			yield return new WaitForSeconds(preFXDelay);
			// The spawned effect has no parent and is destroyed after 6 seconds, regardless of
			// when the event finishes.
			GameObject fx = InstantiateHelper.InstantiatePrefab(ViewManager.Instance.presciencePrefab, null, Unit.SafeTile.View.GetObjectPosition(), Quaternion.identity);
			UnityEngine.Object.Destroy(fx, 6);

			// The remaining wait is the clip length minus the 1.1 s already spent, clamped to 0–10
			// s: a 3.0 s clip waits 1.9 s more, and a 0.8 s clip waits 0.
			float length = Mathf.Clamp(animationClip.length - preFXDelay, 0f, 10f);
			yield return new WaitForSeconds(length);
			
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
		}

		public override bool HandleEvent(IAction action)
		{
			EventManager.Instance.StartCoroutine(ProcessCoroutine());
			
			return true;
		}
	}
}
