/*
 * Stat events for kills, hits, heals, cover tokens, kit and grenade use, and mission outcomes.
 */
namespace GarroTix.NetworkedCombatSystem.Stats
{
	public enum StatMessages
	{
		UnitKilled,
		UnitHit,
		UnitHealed,
		CriticalHit,
		CoverToken,
		WeaponKitActivated,
		GrenadeActivated,
		MissionWon,
		MissionLost,
		MissionDraw,
		MultiplayerMissionWon,
		MultiplayerMissionLost
	}
}
