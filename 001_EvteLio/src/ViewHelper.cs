using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Conversions between the model's directions and the scene, and small view calculations.
/// </summary>
public static class ViewHelper
{
	/// <summary>
	/// The scene yaw (degrees about +y, 0 facing +z) of a model angle (TileModel.GetDirectionAngle:
	/// 0 east, 90 south, 180 west, 270 north).
	/// </summary>
	public static float GetViewAngle(double modelAngle)
	{
		return Mathf.Repeat((float)modelAngle + 90.0f, 360.0f);
	}

	/// <summary>
	/// Aims the weapon at the target (the unit, else the door, else nothing) by turning it about
	/// the vertical axis.
	/// </summary>
	public static void TurnWeapon(Transform weapon, AttackTarget target)
	{
		if (weapon == null || target == null)
			return;
		Vector3 targetPosition;
		if (target.Unit != null && target.Unit.View != null)
			targetPosition = target.Unit.View.transform.position;
		else if (target.Unit != null && target.Unit.SafeTile != null && target.Unit.SafeTile.View != null)
			targetPosition = target.Unit.SafeTile.View.GetObjectPosition();
		else if (target.Door != null && target.Door.Tile is SHTileModel && ((SHTileModel)target.Door.Tile).View != null)
			targetPosition = ((SHTileModel)target.Door.Tile).View.GetObjectPosition();
		else
			return;
		Vector3 dir = targetPosition - weapon.position;
		dir.y = 0;
		if (dir.sqrMagnitude < 0.0001f)
			return;
		weapon.rotation = Quaternion.LookRotation(dir);
	}

	/// <summary>
	/// How a cost is paid: from the unit's action points first, the rest from the player's
	/// command points.
	/// </summary>
	public static void GetSplitCost(SHUnit unit, int cost, out int ap, out int cp)
	{
		int unitAP = unit != null ? Mathf.Max(unit.AP, 0) : 0;
		ap = Mathf.Min(cost, unitAP);
		cp = Mathf.Max(cost - ap, 0);
	}
}
