/*
 * Shared helper built around one AttackEvent. Process launches a coroutine per destroyed door and
 * per eligible unit target and counts them. PlayVO chooses a voice-over from the totals Process
 * collected, and WaitForAll yields until every launched coroutine has finished. Process must
 * therefore run before PlayVO and WaitForAll.
 */
using System.Collections;
using EvteLio.SpaceHulk.CameraSystem;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class AttackTargetsProcessor
{
	/// <summary>
	/// Number of ProcessTarget and ProcessDoor coroutines still running; each decrements it once
	/// when done.
	/// </summary>
	private int targetsSync;

	private readonly AttackEvent attackEvent;

	public AttackTargetsProcessor(AttackEvent attackEvent)
	{
		this.attackEvent = attackEvent;
	}

	public int TargetsKilled { get; private set; }
	/// <summary>
	/// Process only ever sets this to true and never clears it, unlike TargetsKilled.
	/// </summary>
	public bool DoorDestroyed { get; private set; }

	public void Process(bool visibleMainTarget)
	{
		targetsSync = 0;
		TargetsKilled = 0;

		// Make sure the main target is set to visible.
		if (visibleMainTarget && attackEvent.MainTarget != null)
		{
			SHUnit targetUnit = attackEvent.MainTarget.Unit;
			if (targetUnit != null && targetUnit.Faction == UnitFaction.Faction2)
			{
				UnitManager mainTargetUM = UnitManager.GetInstance(targetUnit);

				targetUnit.Visibility = UnitVisibility.Visible;
				mainTargetUM.SetGenestealerVisibility(UnitVisibility.Visible, true);
			}
		}

		foreach (AttackTarget target in attackEvent.Targets)
		{
			// Surviving doors are ignored; only destroyed doors get a coroutine.
			if (target.IsDoor() && target.Killed)
			{
				targetsSync++;
				DoorDestroyed = true;
				EventManager.Instance.StartCoroutine(ProcessDoor(attackEvent.Attacker, target));
			}
			else if (target.IsUnit())
			{
				// Blips and really dormant units get no coroutine and are not counted.
				if (target.Unit.ClassID == UnitClassID.Blip || target.Unit.ReallyDormant)
					continue;

				targetsSync++;
				if (target.Killed && target.Unit.Faction == UnitFaction.Faction2)
					TargetsKilled++;
				EventManager.Instance.StartCoroutine(ProcessTarget(attackEvent.Attacker, target, attackEvent.Weapon.Id));
			}
		}
	}

	public void PlayVO()
	{
		if (!attackEvent.Jammed && !attackEvent.Attacker.IsDead())
		{
			if (TargetsKilled > 0)
			{
				VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
			}
			else if (DoorDestroyed)
			{
				VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.DoorDestroyed);
			}
		}
	}

	public IEnumerator WaitForAll()
	{
		while (targetsSync > 0)
		{
			yield return 1;
		}
	}

	private IEnumerator ProcessTarget(SHUnit attacker, AttackTarget target, string weaponId)
	{
		UnitManager targetUM = UnitManager.GetInstance(target.Unit);
		bool targetFaction2 = target.Unit.Faction == UnitFaction.Faction2;

		float length = 0f;

		// Death is decided by the unit's own IsDead state, not by target.Killed.
		if (target.Unit.IsDead())
		{
			// Faction2 units killed by the assault cannon variants or the plasma cannon get no
			// death clip here, so length stays 0; they still get Hit and StopEffects below.
			if (attackEvent.Weapon != null
				&& (targetFaction2 && (attackEvent.Weapon.Id == WeaponKitID.AssaultCannon.ToString()
									   || attackEvent.Weapon.Id == WeaponKitID.AssaultCannonMod1.ToString()
									   || attackEvent.Weapon.Id == WeaponKitID.AssaultCannonMod2.ToString()
									   || attackEvent.Weapon.Id == WeaponKitID.PlasmaCannon.ToString())))
			{
			}
			else
			{
				AnimationActions deathAnimation = AnimationActions.Death;
				if (targetFaction2)
				{
					deathAnimation = AnimationActions.DeathBySB;
				}
				length = targetUM.Animator.CrossFade(deathAnimation, 0, 0.4f, 1f).length;
				targetUM.Animator.Animate = false;
				targetUM.OnDeathAnimation();
			}

			// A kill within box distance 2 of the attacker triggers the short-range kill camera.
			if (target.Unit.SafeTile.GetBoxDistance(attacker.SafeTile) <= 2)
			{
				POVCamera.Instance.ShowShortRangeKill();
			}

			if (targetFaction2)
			{
				targetUM.Hit(attacker, attackEvent.Weapon);
				targetUM.StopEffects();
			}
		}
		else
		{
			// The target is not dead
			if (targetFaction2 && target.Unit.Visibility == UnitVisibility.Noted)
			{
				AnimationActions animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
				length = targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow).length;
				targetUM.Animator.AnimateIdleQueued(0.4f, QueueMode.CompleteOthers);
				targetUM.Animator.SkipDefaultIdle();
			}
		}

		// For example, a 1.2 s clip releases the counter after 0.8 s. With no clip, length is 0
		// and the wait is negative, so the counter drops almost at once.
		yield return new WaitForSeconds(length - 0.4f);

		targetsSync--;
		yield break;
	}

	private IEnumerator ProcessDoor(SHUnit attacker, AttackTarget target)
	{
		if (target.IsDoor() && target.Killed)
		{
			DoorComp doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
			doorView.PlayDestroy();
			// A destroyed door holds the sync counter for 1 s after its destruction starts.
			yield return new WaitForSeconds(1f);
		}

		targetsSync--;
		yield break;
	}
}
