using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.View
{
	/// <summary>
	/// Plays a unit's animation actions on its legacy Animation component. The clip of an action comes
	/// from the weapon kit that plays it (its Animation entries) or else from AnimationsTable; a
	/// descriptor with AutoRandom n picks one of the variants 1..n, remembered in ChoosenVariant.
	/// While Animate is true, the idle clip is played whenever nothing else is; SkipDefaultIdle
	/// suppresses that once, for a caller that has queued its own idle.
	/// </summary>
	public class Animator
	{
		private readonly UnitManager unitManager;
		private readonly Animation anim;

		public Animator(UnitManager unitManager, Animation anim)
		{
			this.unitManager = unitManager;
			this.anim = anim;
			Animate = true;
		}

		/// <summary>
		/// The unit's Animation component.
		/// </summary>
		public Animation animation
		{
			get { return anim; }
		}

		/// <summary>
		/// False freezes the unit in its last pose (dead units): no idle is played any more.
		/// </summary>
		public bool Animate { get; set; }

		/// <summary>
		/// True after SkipDefaultIdle until the next action is played.
		/// </summary>
		public bool SkipIdle { get; private set; }

		/// <summary>
		/// The variant picked by the last action played (0 when the clip has no variants).
		/// </summary>
		public int ChoosenVariant { get; private set; }

		/// <summary>
		/// Called each frame by the unit: plays the idle clip when nothing plays.
		/// </summary>
		public void Update()
		{
			if (!Animate || SkipIdle || anim == null)
				return;
			if (!anim.isPlaying)
				AnimateIdle();
		}

		public AnimationState CrossFade(AnimationActions action)
		{
			return CrossFade(action, 0, 0.3f, 1f);
		}

		public AnimationState CrossFade(AnimationActions action, int variation, float fadeLength)
		{
			return CrossFade(action, variation, fadeLength, 1f);
		}

		/// <summary>
		/// Fades to the action's clip at the given speed. variation 0 lets the descriptor pick one.
		/// </summary>
		public AnimationState CrossFade(AnimationActions action, int variation, float fadeLength, float speed)
		{
			return CrossFadeDescriptor(GetDescriptor(action, null), variation, fadeLength, speed);
		}

		/// <summary>
		/// As CrossFade, with the clip the weapon kit names for the action.
		/// </summary>
		public AnimationState CrossFadeWeapon(AnimationActions action, int variation, float fadeLength, float speed, SHWeapon weapon)
		{
			return CrossFadeDescriptor(GetDescriptor(action, weapon), variation, fadeLength, speed);
		}

		/// <summary>
		/// Queues the action's clip: PlayNow starts it at once, CompleteOthers after the others end.
		/// </summary>
		public AnimationState CrossFadeQueued(AnimationActions action, float fadeLength, QueueMode mode)
		{
			SkipIdle = false;
			string name = PickName(GetDescriptor(action, null), 0);
			return anim.CrossFadeQueued(name, fadeLength, mode);
		}

		public AnimationState Play(AnimationActions action)
		{
			return CrossFadeDescriptor(GetDescriptor(action, null), 0, 0f, 1f);
		}

		public AnimationState PlayWeapon(AnimationActions action, SHWeapon weapon)
		{
			return CrossFadeDescriptor(GetDescriptor(action, weapon), 0, 0f, 1f);
		}

		public void AnimateIdle()
		{
			AnimateIdle(0.4f, false);
		}

		public void AnimateIdle(float fadeLength)
		{
			AnimateIdle(fadeLength, false);
		}

		/// <summary>
		/// Plays the idle that fits the unit's state (overwatch, guard or plain). Without force nothing
		/// happens while Animate is false.
		/// </summary>
		public void AnimateIdle(float fadeLength, bool force)
		{
			if (!Animate && !force)
				return;
			CrossFadeDescriptor(GetDescriptor(IdleAction(), null), 0, fadeLength, 1f);
		}

		public void AnimateIdleQueued()
		{
			AnimateIdleQueued(0.4f, QueueMode.CompleteOthers);
		}

		public void AnimateIdleQueued(float fadeLength, QueueMode mode)
		{
			CrossFadeQueued(IdleAction(), fadeLength, mode);
		}

		/// <summary>
		/// The next frame does not start the default idle.
		/// </summary>
		public void SkipDefaultIdle()
		{
			SkipIdle = true;
		}

		public void Stop()
		{
			anim.Stop();
		}

		/// <summary>
		/// A revived unit moves again and stands in its idle.
		/// </summary>
		public void Revive()
		{
			Animate = true;
			SkipIdle = false;
			AnimateIdle(0f, true);
		}

		/// <summary>
		/// The descriptor of the action for the unit's first ranged weapon (or its table entry).
		/// </summary>
		public AnimationDescriptor GetRangedWeaponAnimation(SHUnit unit, AnimationActions action)
		{
			SHWeapon weapon = unit.GetWeapon(0);
			return AnimationsTable.Instance.GetDescriptor(action, unit, weapon);
		}

		private AnimationActions IdleAction()
		{
			SHUnit unit = unitManager.Unit;
			if (unit != null)
			{
				if (unit.OverwatchMode)
					return AnimationActions.Overwatch_Idle;
				if (unit.GuardMode)
					return AnimationActions.Guard_Idle;
			}
			return AnimationActions.Idle;
		}

		private AnimationDescriptor GetDescriptor(AnimationActions action, SHWeapon weapon)
		{
			return AnimationsTable.Instance.GetDescriptor(action, unitManager.Unit, weapon);
		}

		private string PickName(AnimationDescriptor descriptor, int variation)
		{
			if (variation <= 0 && descriptor.AutoRandom > 0)
				variation = Random.Range(1, descriptor.AutoRandom + 1);
			ChoosenVariant = variation;
			return descriptor.GetName(variation);
		}

		private AnimationState CrossFadeDescriptor(AnimationDescriptor descriptor, int variation, float fadeLength, float speed)
		{
			SkipIdle = false;
			string name = PickName(descriptor, variation);
			AnimationState state = anim[name];
			if (state == null)
			{
				anim.Play(name);
				state = anim[name];
			}
			// the descriptor's wrap mode (idles loop) is set on the clip it names
			if (ChoosenVariant <= 0)
				descriptor.GetAnimationState(anim, AnimationDirection.NONE);
			state.speed = speed;
			if (fadeLength > 0f)
				anim.CrossFade(name, fadeLength);
			else
				anim.Play(name);
			return state;
		}
	}
}
