using UnityEngine;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Base of the effect components on weapon models (XXWeaponFX): the unit view that carries the
/// weapon and the target the weapon aims at while it fires.
/// </summary>
public abstract class BaseWeaponFX : MonoBehaviour
{
	private AttackTarget aimTarget;

	public virtual void SetTarget(AttackTarget target)
	{
		aimTarget = target;
	}

	/// <summary>
	/// Drops the target; the weapon returns to its rest pose.
	/// </summary>
	public virtual void ClearTarget()
	{
		aimTarget = null;
		transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Turns the weapon to its target, if it has one.
	/// </summary>
	protected void AimAtTarget()
	{
		if (aimTarget != null)
			ViewHelper.TurnWeapon(transform, aimTarget);
	}
}
