using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Which clip a unit plays for an animation action: the weapon kit's own Animation entry for the
/// action when the weapon (or else the unit's first weapon) has one, otherwise the clip named after
/// the action. Idle clips loop; the others play once.
/// </summary>
public class AnimationsTable
{
	private static AnimationsTable instance;

	private readonly Dictionary<AnimationActions, AnimationDescriptor> defaults = new Dictionary<AnimationActions, AnimationDescriptor>();

	public static AnimationsTable Instance
	{
		get
		{
			if (instance == null)
				instance = new AnimationsTable();
			return instance;
		}
	}

	public AnimationDescriptor GetDescriptor(AnimationActions action, SHUnit unit)
	{
		return GetDescriptor(action, unit, null);
	}

	public AnimationDescriptor GetDescriptor(AnimationActions action, SHUnit unit, SHWeapon weapon)
	{
		AnimationDescriptor descriptor = FromWeapon(action, weapon);
		if (descriptor == null && unit != null)
			descriptor = FromWeapon(action, unit.GetWeapon(0));
		if (descriptor != null)
			return descriptor;

		if (!defaults.TryGetValue(action, out descriptor))
		{
			WrapMode wrap = IsIdle(action) ? WrapMode.Loop : WrapMode.Once;
			descriptor = new AnimationDescriptor(wrap, action, action.ToString(), action.ToString(), 0);
			defaults[action] = descriptor;
		}
		return descriptor;
	}

	private static AnimationDescriptor FromWeapon(AnimationActions action, SHWeapon weapon)
	{
		if (weapon == null || weapon.GetWeaponKit() == null || weapon.GetWeaponKit().AnimationNames == null)
			return null;
		AnimationDescriptor descriptor;
		return weapon.GetWeaponKit().AnimationNames.TryGetValue(action, out descriptor) ? descriptor : null;
	}

	private static bool IsIdle(AnimationActions action)
	{
		return action == AnimationActions.Idle || action == AnimationActions.Los_Idle || action == AnimationActions.Crawl_Idle
			|| action == AnimationActions.Overwatch_Idle || action == AnimationActions.Guard_Idle;
	}
}
