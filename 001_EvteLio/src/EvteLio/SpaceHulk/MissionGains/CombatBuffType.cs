/*
 * Combat buff kinds: a ranged attack bonus or a melee attack bonus.
 */
namespace EvteLio.SpaceHulk.MissionGains
{
	public enum CombatBuffType
	{
		RangedAttackBonus,
		MeleeAttackBonus
	}
}
