/*
 * Psychic attack kinds: a single Target, an Area, or None.
 */
namespace GarroTix.NetworkedCombatSystem.GameActions
{
	public enum PsychicAttackType
	{
		Target,
		Area,
		None
	}
}
