/*
 * Shows a librarian's magic shield in the combat view the same way a force barrier is shown.
 * HandleEvent starts a coroutine on EventManager that plays the psi animation, librarian effect
 * and large incantation sound, waits for the clip's length, then posts EventProcessingFinished on
 * the default combat view queue.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// A librarian shielded the marines in range (AffectedUnits, possibly none).
	/// </summary>
	[Serializable]
	public class MagicShieldEvent : BaseEvent, IResultEvent
	{
		#region Serialization

		protected MagicShieldEvent(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion

		public MagicShieldEvent(Model.SHUnit unit, List<Model.SHUnit> affectedUnits)
		{
			Unit = unit;
			AffectedUnits = affectedUnits;
		}

		public Model.SHUnit Unit { get; private set; }
		/// <summary>
		/// The coroutine does not read this list, so an empty one still plays the whole animation
		/// and sound.
		/// </summary>
		public List<Model.SHUnit> AffectedUnits { get; private set; }

		/// <summary>
		/// Plays the psi animation and sound, then completes when the clip ends.
		/// </summary>
		private IEnumerator ProcessCoroutine()
		{
			UnitManager unitManager = UnitManager.GetInstance(Unit);
			var animationClip = unitManager.Animator.CrossFade(AnimationActions.Psi, 0, 0.2f, 1);
			unitManager.PlayLibrarianAttackFX(1.06f);
			if (AudioHandler.Instance != null)
				AudioHandler.Instance.PlayAudio(EffectsManager.Instance.psychicLargeIncantationSfx, unitManager.transform.position);

			yield return new WaitForSeconds(animationClip.length);

			// Posted only after the wait, with this event as both sender and payload.
			MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EventProcessingFinished, this);
		}

		public override bool HandleEvent(IAction action)
		{
			EventManager.Instance.StartCoroutine(ProcessCoroutine());

			return true;
		}
	}
}
