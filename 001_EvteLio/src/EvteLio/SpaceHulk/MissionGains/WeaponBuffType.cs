/*
 * Weapon stats a buff can target: attacks, bonus, ammo, range, damage, overheat.
 */
using System;

namespace EvteLio.SpaceHulk.MissionGains
{
	public enum WeaponBuffType
	{
		Attacks,
		AttackBonus,
		Ammo,
		Range,
		Damage,
		Overheat
	}
}
