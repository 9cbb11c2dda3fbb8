/*
 * Defines two buff kinds built on BuffBase, which takes the name key, description key and icon.
 * CombatBuffBase carries a CombatBuffType, and WeaponBuffBase carries a WeaponBuffType plus a
 * weapon id. Each stores a MinBonus/MaxBonus pair exactly as passed, and nothing here checks the
 * pair.
 */
namespace EvteLio.SpaceHulk.MissionGains
{
	public class CombatBuffBase : BuffBase
	{
		public readonly CombatBuffType	BuffType;
		public readonly int				MinBonus;
		public readonly int				MaxBonus;

		public CombatBuffBase(string nameKey, string descKey, CombatBuffType buffType, int minBonus, int maxBonus, string icon)
			:base(nameKey, descKey, icon)
		{
			BuffType = buffType;
			MinBonus = minBonus;
			MaxBonus = maxBonus;
		}
	}

	public class WeaponBuffBase : BuffBase
	{
		public readonly WeaponBuffType	BuffType;
		public readonly string			WeaponId;
		public readonly int				MinBonus;
		public readonly int				MaxBonus;

		public WeaponBuffBase(string nameKey, string descKey, WeaponBuffType buffType, string weaponId, int minBonus, int maxBonus, string icon)
			:base(nameKey, descKey, icon)
		{
			BuffType = buffType;
			WeaponId = weaponId;
			MinBonus = minBonus;
			MaxBonus = maxBonus;
		}
	}
}
