/*
 * Delegate that takes a unit, a direction and two tiles and returns a bool.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem.GameActions
{
	public delegate bool TileAccessDelegate(SHUnit unit, UnitDirections dir, SHTileModel tile1, SHTileModel tile2);
}
