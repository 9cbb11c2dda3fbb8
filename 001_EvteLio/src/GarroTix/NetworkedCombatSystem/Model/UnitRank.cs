/*
 * Marine ranks from BrotherMarine to Captain. None is last, so the default is BrotherMarine.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public enum UnitRank
	{
		BrotherMarine,
		Sergeant,
		VeteranSergeant,
		Captain,
		None
	}
}
