/*
 * Plays the client-side effects of one unit's automatic fire. Process takes each AttackEvent in
 * turn, and a null event ends the burst. StartAutoFire aims the weapon FX, shows a hit or miss,
 * and triggers target reactions, door destruction and malfunction. StartAnimation turns the upper
 * body and activates the weapon's overwatch FX once per burst. Update counts the time since the
 * last event and calls StopAnimation once it passes fireTime, so a steady stream of events keeps
 * the effect running. Init must run first, because it sets unitManager, which nearly every method
 * reads.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Auto fire handler.
/// </summary>
public class AutoFireHandler : MonoBehaviour
{
	private UnitManager unitManager;
	/// <summary>
	/// The event currently being played. A repeated call with the same event is ignored, and
	/// StopAutoFire clears it.
	/// </summary>
	private AttackEvent processingEvent;
	private bool animating;
	/// <summary>
	/// Seconds since the last StartAnimation. Update stops the animation once this exceeds
	/// fireTime.
	/// </summary>
	private float stopCounter;
	/// <summary>
	/// Resolved lazily by InitFX from the auto-fire weapon's id. At most one of these two fields is
	/// ever set.
	/// </summary>
	private SBWeaponFX sbFX;
	private ACWeaponFX acFX;
	private readonly float autoFireAnimationTimeSB = 1.2f;
	private readonly float autoFireAnimationTimeAC = 1.2f;
	private float fireTime = 1.0f;

	private void InitFX()
	{
		// Once either FX is resolved, the lookup is skipped. If the weapon matches neither group,
		// both stay null and the error is logged again on every call.
		if (sbFX != null || acFX != null)
		{
			return;
		}

		SHWeapon weapon = GetWeapon();
		if (weapon.Id == WeaponKitID.StormBolter.ToString() || weapon.Id == WeaponKitID.StormBolterMod1.ToString() || weapon.Id == WeaponKitID.StormBolterMod2.ToString() ||
			weapon.Id == WeaponKitID.Bolter.ToString())
		{
			sbFX = unitManager.WeaponManager.GetWeaponFX<SBWeaponFX>(weapon);
			return;
		}

		if (weapon.Id == WeaponKitID.AssaultCannon.ToString() || weapon.Id == WeaponKitID.AssaultCannonMod1.ToString() || weapon.Id == WeaponKitID.AssaultCannonMod2.ToString())
		{
			acFX = unitManager.WeaponManager.GetWeaponFX<ACWeaponFX>(weapon);
			return;
		}

		Debug.LogError("This weapon cannot be used with auto-fire mode: " + weapon.Id);
	}

	private SHWeapon GetWeapon()
	{
		return unitManager.Unit.GetAutoFireWeapon();
	}

	private SHUnit GetUnit()
	{
		return unitManager.Unit;
	}

	private void StartAutoFire(AttackEvent attackEvent)
	{
		if (processingEvent == attackEvent)
		{
			return;
		}

		processingEvent = attackEvent;
		StartAnimation(attackEvent);
		AttackTarget mainTarget = attackEvent.MainTarget;

		if (acFX)
		{
			acFX.SetTarget(mainTarget);
		}
		if (sbFX)
		{
			sbFX.SetTarget(mainTarget);
		}

		if (mainTarget == null)
		{
			Debug.LogError("AutoFire target is null!");
		}
		else if (mainTarget.Killed)
		{
			// A killed unit is handed to AttackTargetsProcessor. A killed non-unit target is
			// treated as a door, looked up by its client id and destroyed after a 0.4 s delay.
			if (mainTarget.IsUnit())
			{
				AttackTargetsProcessor processor = new AttackTargetsProcessor(attackEvent);
				processor.Process(true);
			}
			else
			{
				DoorComp door = SceneManager.Instance.IDManager.GetObject(mainTarget.Door.ClientID) as DoorComp;
				StartCoroutine(ProcessDoorCrash(door));
			}
		}
		else if (mainTarget.IsUnit())
		{
			// A living unit target gets a hit or miss effect on the target tile. Only visible
			// units also play the wound or dodge reaction, followed by a queued return to idle.
			if (mainTarget.Wounded)
			{
				HitFX(attackEvent.TargetTile);
			}
			else
			{
				MissFX(attackEvent.TargetTile);
			}

			if (mainTarget.Unit.Visibility == UnitVisibility.Visible)
			{
				UnitManager unit = UnitManager.GetInstance(mainTarget.Unit);
				AnimationActions unitAnimation = mainTarget.Wounded ? AnimationActions.WoundBySB : AnimationActions.Dodge;
				unit.Animator.CrossFadeQueued(unitAnimation, 0.2f, QueueMode.PlayNow);
				unit.Animator.CrossFadeQueued(AnimationActions.Los_Idle, 0.4f, QueueMode.CompleteOthers);
				unit.Animator.SkipDefaultIdle();
			}
		}
		
		// The malfunction runs in addition to the target outcome, 0.3 s later, through
		// ACWeaponEventSubview.
		if (attackEvent.Exploded)
		{
			StartCoroutine(ProcessMalfunction(attackEvent));
		}
	}

	private void StopAutoFire()
	{
		processingEvent = null;
		StopAnimation();
	}

	private IEnumerator ProcessUnitDeath(AttackEvent attackEvent, UnitManager unitManager)
	{
		if (unitManager.Unit.ClassID != UnitClassID.Blip)
		{
			if (GetWeapon().Id == WeaponKitID.AssaultCannon.ToString() || GetWeapon().Id == WeaponKitID.AssaultCannonMod1.ToString() || GetWeapon().Id == WeaponKitID.AssaultCannonMod2.ToString() ||
				GetWeapon().Id == WeaponKitID.PlasmaCannon.ToString())
			{
				unitManager.Hit(GetUnit(), GetWeapon());
			}
			else
			{
				yield return new WaitForSeconds(0.3f);
				unitManager.Animator.Stop();
				unitManager.Animator.Play(AnimationActions.DeathBySB);
				unitManager.Animator.Animate = false;
				unitManager.Animator.SkipDefaultIdle();
				unitManager.OnDeathAnimation();
				unitManager.Hit(GetUnit(), GetWeapon());
			}
		}

		unitManager.Death();
	}

	private IEnumerator ProcessDoorCrash(DoorComp door)
	{
		yield return new WaitForSeconds(0.4f);
		door.PlayDestroy();
	}

	private IEnumerator ProcessMalfunction(AttackEvent attackEvent)
	{
		yield return new WaitForSeconds(0.3f);
		ACWeaponEventSubview.ProcessMalfunction(attackEvent);
	}

	private void StartAnimation(AttackEvent attackEvent)
	{
		// Reset on every event. With fireTime 1.2 and events at 0 s and 1.0 s, the animation stops
		// at about 2.2 s.
		stopCounter = 0.0f;

		fireTime = WeaponKitHelper.IsBolter(attackEvent.Weapon.Id) ? autoFireAnimationTimeSB : autoFireAnimationTimeAC;
		// The upper body turns toward every new target, but the overwatch FX below are activated
		// only when no burst is already running.
		StartCoroutine(unitManager.SmoothUpperbodyTurnBeforeAttack(attackEvent.TargetTile));

		if (animating)
		{
			return;
		}

		InitFX();
		if (sbFX != null)
		{
			sbFX.ActivateOverwatch();
		}
		if (acFX != null)
		{
			acFX.ActivateOverwatch();
		}

		animating = true;
	}

	private void StopAnimation()
	{
		if (!animating)
		{
			return;
		}
		stopCounter = 0.0f;
		
		if (!animating)
		{
			return;
		}

		if (sbFX != null)
		{
			sbFX.DeactivateOverwatch();
			sbFX.ClearTarget();
		}
		if (acFX != null)
		{
			acFX.DeactivateOverwatch();
			acFX.ClearTarget();
		}
		animating = false;
		// Turns the upper body back after the burst. The next StartAnimation then starts a fresh
		// burst.
		StartCoroutine(unitManager.SmoothUpperbodyTurnAfterAttack());
	}

	/// <summary>
	/// Clears the target.
	/// </summary>
	public void ClearTarget()
	{
		SHWeapon weapon = GetWeapon();
		if (weapon == null)
		{
			return;
		}

		// Only the storm bolter and assault cannon variants clear a target here. Any other weapon
		// returns without resolving FX.
		if (weapon.Id != WeaponKitID.StormBolter.ToString() && weapon.Id != WeaponKitID.StormBolterMod1.ToString() && weapon.Id != WeaponKitID.StormBolterMod2.ToString())
		{
			if (weapon.Id != WeaponKitID.AssaultCannon.ToString() && weapon.Id != WeaponKitID.AssaultCannonMod1.ToString() && weapon.Id != WeaponKitID.AssaultCannonMod2.ToString())
			{
				return;
			}
		}

		InitFX();
		if (acFX != null)
		{
			acFX.ClearTarget();
		}
		if (sbFX != null)
		{
			sbFX.ClearTarget();
		}
	}

	private void HitFX(SHTileModel tile)
	{
		InitFX();

		if (sbFX != null)
		{
			sbFX.Hit(tile);
		}
		if (acFX != null)
		{
			acFX.Hit(tile);
		}
	}

	private void MissFX(SHTileModel tile)
	{
		InitFX();

		if (sbFX != null)
		{
			sbFX.Miss(tile);
		}
		if (acFX != null)
		{
			acFX.Miss(tile);
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="AutoFireHandler"/> is animating.
	/// </summary>
	/// <value>
	/// <c>true</c> if animating; otherwise, <c>false</c>.
	/// </value>
	public bool Animating
	{
		get { return animating; }
	}

	/// <summary>
	/// Process the specified attackEvent.
	/// </summary>
	/// <param name="attackEvent">The attack event.</param>
	public void Process(AttackEvent attackEvent)
	{
		if (attackEvent == null)
		{
			StopAutoFire();
		}
		else
		{
			StartAutoFire(attackEvent);
		}
	}

	/// <summary>
	/// Interrupt this instance.
	/// </summary>
	public void Interrupt()
	{
		// Also cancels pending door and malfunction coroutines and upper-body turns started by
		// this component.
		StopAutoFire();
		StopAllCoroutines();
	}

	private void Awake()
	{
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		unitManager = GetComponent<UnitManager>();
	}

	private void Update()
	{
		if (!animating)
		{
			return;
		}

		// Only accumulates while animating, and StartAnimation resets it to zero.
		stopCounter += Time.deltaTime;
		if (stopCounter > fireTime)
		{
			StopAnimation();
		}
	}

	private void LateUpdate()
	{
	}
}
