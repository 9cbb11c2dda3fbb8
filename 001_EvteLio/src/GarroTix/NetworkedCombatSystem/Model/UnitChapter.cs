/*
 * Unit chapters. None is last, so a default value reads BloodAngels, not None.
 */
namespace GarroTix.NetworkedCombatSystem.Model
{
	public enum UnitChapter
	{
		BloodAngels,
		SpaceWolves,
		Ultramarines,
		ImperialFists,
		Salamanders,
		DarkAngels,
		CrimsonFists,
		NovaMarines,
		FleshTearers,
		AngelsOfRedemption,
		None
	}
}
