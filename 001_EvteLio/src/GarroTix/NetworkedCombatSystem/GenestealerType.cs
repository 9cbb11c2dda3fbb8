/*
 * Plain struct holding a unit SHID, an armour flag and a capacity.
 */
namespace GarroTix.NetworkedCombatSystem
{
	public struct GenestealerType {
		public GarroTix.NetworkedCombatSystem.Model.UnitSHID shid;
		public bool armor;
		public int capacity;
	}
}
