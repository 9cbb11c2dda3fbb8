/*
 * Decides whether a shot is possible by passing two tiles' grid coordinates to
 * ShotFinder.Instance.MayIShoot; the unit overload shoots from the unit's SafeTile.
 */
namespace GarroTix.NetworkedCombatSystem
{
	public static class WeaponHelper
	{
		public static bool IsShotPossible(GameUnit unit, TileModel tileModel)
		{
			bool ret;
			ret = IsShotPossible(unit.SafeTile, tileModel);
			return ret;
		}

		public static bool IsShotPossible(TileModel tile1, TileModel tile2)
		{
			
			return ShotFinder.Instance.MayIShoot(tile1.IPos, tile1.JPos, tile2.IPos, tile2.JPos);
		}
	}
}
