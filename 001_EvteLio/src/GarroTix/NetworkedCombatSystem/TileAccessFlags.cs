/*
 * Bit flags naming tile access tests. TestAll is 15, which is 1 | 2 | 4 | 8, so it has all four
 * bits set.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
	[System.Flags]
	public enum TileAccessFlags {
		None			= 0,
		TestUnits		= 1,
		TestObjects		= 2,
		TestFlame		= 4,
		TestDoors		= 8,
		
		TestAll = 15
	}
}
