/*
 * Plays the attack for this weapon item. Overwatch attacks are handed to the attacker's overwatch
 * handler; other attacks run AnimateUsualAttack on the EventManager. The usual path starts the
 * attacker's weapon animation and effect and waits a fifth of the clip. It then launches one
 * ProcessTarget coroutine per target, counted in targetsSync, and each coroutine decrements the
 * count when done. Once the count reaches zero it clears the effect's target and reports
 * AttackFinished. ProcessMalfunction plays the weapon explosion and the deaths of exploded
 * targets, and ConfirmationTileChanged highlights the tiles the weapon would affect.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class ACWeaponEventSubview : ActivateItemEventSubview
{
	/// <summary>
	/// Number of ProcessTarget coroutines still running for the current attack. It is reset to zero
	/// before targets are launched, incremented per launch and decremented by each coroutine at its
	/// end.
	/// </summary>
	private int targetsSync;

	public override IEnumerator AnimateAttack(AttackEvent attackEvent)
	{
		if (!attackEvent.Overwatch)
		{
			// AnimateAttack ends at once without waiting; this path reports its end through
			// AttackEventView.AttackFinished inside AnimateUsualAttack.
			EventManager.Instance.StartCoroutine(AnimateUsualAttack(attackEvent));
		}
		else
		{
			OverwatchHandler overwatchHandler = UnitManager.GetInstance(attackEvent.Attacker).OverwatchHandler;
			overwatchHandler.StartCoroutine(overwatchHandler.AnimateOverwatchAttack(attackEvent));
		}
		yield break;
	}

	private IEnumerator AnimateUsualAttack(AttackEvent attackEvent)
	{
		AttackTarget mainTarget = attackEvent.MainTarget;
		UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);

		um.AutoFire.Interrupt();

		// Prepare main unit animation
		float length = um.Animator.CrossFadeWeapon(AnimationActions.Attack, 0, 0.2f, 1f, attackEvent.Weapon).length;
		float beforeLength = 0;

		float effectLength = 1.7f;

		ACWeaponFX fx = um.WeaponManager.GetWeaponFX<ACWeaponFX>(attackEvent.Weapon);
		fx.SetTarget(mainTarget);
		fx.Activate(1f, effectLength);

		// No target specified
		if (mainTarget == null)
		{
			// With no main target there are no per-target coroutines: the whole clip plays, then
			// idle, and AttackFinished is reported before any malfunction runs, so the 4 second
			// wait comes after it.
			yield return new WaitForSeconds(length);
			um.Animator.AnimateIdle();
			um.Animator.SkipDefaultIdle();
			AttackEventView.AttackFinished(attackEvent);
			if (attackEvent.Exploded)
			{
				ProcessMalfunction(attackEvent);
				yield return new WaitForSeconds(4f);
			}
			yield break;
		}

		// For example, a 2.5 s clip gives 0.5 s before targets react and 2.0 s after; without an
		// explosion the attacker then waits 1.5 s before idle is queued.
		beforeLength = length * 0.20f;
		float afterLength = length - beforeLength;

		yield return new WaitForSeconds(beforeLength);
		// Target animation
		targetsSync = 0;

		int targetsKilled = 0;
		foreach (AttackTarget target in attackEvent.Targets)
		{
			// Really dormant units get no coroutine and no hit or miss effect, and are not
			// counted, so the sync loop never waits for them.
			if (target.IsUnit() && target.Unit.ReallyDormant)
				continue;

			targetsSync++;
			// Only Faction2 kills count toward the voice-over.
			if (target.Killed && target.IsUnit() && target.Unit.Faction == UnitFaction.Faction2)
				targetsKilled++;
			EventManager.Instance.StartCoroutine(ProcessTarget(attackEvent.Attacker, attackEvent.Weapon, length, target, false));

			// Execute the effect
			if (target.IsUnit() && !target.Killed)
			{
				if (target.Wounded)
					fx.Hit(target.Unit.SafeTile);
				else
					fx.Miss(target.Unit.SafeTile);
			}
		}

		if (targetsKilled > 0)
		{
			VoiceOverAudioManager.Instance.PlayRandomVoiceOver(VoiceOverAudioManager.VoiceOverType.GenestealerKilled);
		}

		// And now - ACWeapon KILLS itself sometimes
		if (attackEvent.Exploded)
		{
			// wait a moment
			yield return new WaitForSeconds(1f);

			ProcessMalfunction(attackEvent);

			// and another..
			yield return new WaitForSeconds(3f);
		}
		else
		{
			// Wait a bit and return to idle
			yield return new WaitForSeconds(afterLength - 0.5f);
			um.Animator.AnimateIdleQueued(0.4f, QueueMode.PlayNow);
		}

		// Synchronize all targets
		while (targetsSync > 0)
			yield return 1;

		// Clear the target
		fx.ClearTarget();

		AttackEventView.AttackFinished(attackEvent);
	}

	/// <summary>
	/// Unit targets react at once: a killed Faction1 unit plays its death and stops animating, and
	/// other killed units get Hit. A surviving non-Faction1 unit reacts only if its visibility is
	/// Noted. A killed door is destroyed after a delay of a fifth of the attack clip. Every path
	/// ends by decrementing targetsSync.
	/// </summary>
	public IEnumerator ProcessTarget(SHUnit attacker, SHWeapon weapon, float length,
									 AttackTarget target, bool explosion)
	{
		if (target.IsUnit())
		{
			bool targetFaction1 = target.Unit.Faction == UnitFaction.Faction1;
			UnitManager targetUM = UnitManager.GetInstance(target.Unit);

			if (target.Killed)
			{
				if (targetFaction1)
				{
					targetUM.Animator.CrossFade(AnimationActions.Death, 0, 0.2f, 1f);
					targetUM.Animator.Animate = false;
					targetUM.OnDeathAnimation();
				}
				else
				{
					targetUM.Hit(attacker, weapon);
				}
			}
			else
			{
				if (!targetFaction1 && target.Unit.Visibility == UnitVisibility.Noted)
				{
					AnimationActions animation = target.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
					targetUM.Animator.CrossFadeQueued(animation, 0.2f, QueueMode.PlayNow);
					targetUM.Animator.CrossFadeQueued(AnimationActions.Los_Idle, 0.4f, QueueMode.CompleteOthers);
					targetUM.Animator.SkipDefaultIdle();
				}
			}
		}
		else
		{
			if (target.Killed)
			{
				// Let it fly..
				yield return new WaitForSeconds(length * 0.2f);

				DoorComp doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;

				doorView.PlayDestroy();
			}
		}

		targetsSync--;

		yield break;
	}

	/// <summary>
	/// Static and without waits, so both attack paths can call it. Each exploded unit, of any
	/// faction, plays the full death sequence, and each exploded door is destroyed.
	/// </summary>
	public static void ProcessMalfunction(AttackEvent attackEvent)
	{
		UnitManager um = UnitManager.GetInstance(attackEvent.Attacker);
		ACWeaponFX weaponFX = um.WeaponManager.GetWeaponFX<ACWeaponFX>(attackEvent.Weapon);
		weaponFX.Explode();

		foreach (AttackTarget target in attackEvent.ExplodedTargets)
		{
			if (target.IsUnit())
			{
				UnitManager targetManager = UnitManager.GetInstance(target.Unit);
				targetManager.Animator.CrossFade(AnimationActions.Death, 0, 0.2f, 1f);
				targetManager.Animator.Animate = false;
				targetManager.OnDeathAnimation();
			}
			else
			{
				DoorComp doorView = SceneManager.Instance.IDManager.GetObject(target.Door.ClientID) as DoorComp;
				doorView.PlayDestroy();
			}
		}
	}
	/// <summary>
	/// Reads the weapon's affected tiles for the hovered tile and shows them as a flame range from
	/// the unit's tile and facing. The selected item must be an SHWeapon.
	/// </summary>
	public override void ConfirmationTileChanged(SHUnitItem selectedUnitItem, System.Collections.ArrayList usableTiles, SHTileModel targetTile)
	{
		SHWeapon weapon = selectedUnitItem as SHWeapon;
		System.Collections.ArrayList affectedTiles = weapon.GetAffectedTiles(targetTile);
		ViewManager.Instance.SelectFlameRange(weapon.GetUnit().SafeTile, affectedTiles, weapon.GetTemplateId(), weapon.GetUnit().Angle);
	}
}
