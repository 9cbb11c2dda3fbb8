/*
 * Unit visibility values: Visible, Hidden or Noted. Visible is the default.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public enum UnitVisibility
	{
		Visible,
		Hidden,
		Noted
	}
}
