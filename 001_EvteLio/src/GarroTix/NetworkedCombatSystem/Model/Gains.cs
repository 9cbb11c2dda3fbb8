/*
 * Serializable gain kinds, plus a contract for a gain's name, description and icon.
 */
using System;

namespace GarroTix.NetworkedCombatSystem.Model
{
	[Serializable]
	public enum GainType {
		Empty,
		XPBuff,
		CombatBuff,
		WeaponBuff
	}
	
	public interface IGain
	{
		string Name { get; }
		string Desc { get; }
		string Icon { get; }
	}
}
