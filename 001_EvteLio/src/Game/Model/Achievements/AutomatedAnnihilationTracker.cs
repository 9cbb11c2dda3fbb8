using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers with sentry guns
	/// </summary>
	public class AutomatedAnnihilationTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.AutomatedAnnihilationTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public AutomatedAnnihilationTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Sentry guns attack with a weapon, so this uses the weapon hook but tests the attacker's
		/// unit id.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// Both sentry gun unit ids count; no ranged or close check is applied.
			return ProcessWeaponKilledGSObject(attackEvent, attackEvent.Attacker.SHID == UnitSHID.TarantulaSentryGun || attackEvent.Attacker.SHID == UnitSHID.TarantulaSentryGunHigh);
		}
		
	}
}
