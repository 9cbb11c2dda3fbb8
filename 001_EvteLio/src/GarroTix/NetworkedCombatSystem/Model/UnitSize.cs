/*
 * Unit size classes; Standard is first and so is the default.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public enum UnitSize
	{
		Standard,
		Small,
		Large,
		XtraLarge
	}
}
