using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers with MELEE weapons
	/// </summary>
	public class FleshTearerTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.FleshTearerTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public FleshTearerTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Counts close attacks won with lightning claws or wolf claws, including both modified
		/// versions of each.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// All six id slots are filled, so a new claw variant would need another slot in the
			// shared method.
			return ProcessWeaponKilledGSMelee(attackEvent, WeaponKitID.LightningClaws.ToString(), WeaponKitID.LightningClawsMod1.ToString(), WeaponKitID.LightningClawsMod2.ToString(), WeaponKitID.WolfClaws.ToString(), WeaponKitID.WolfClawsMod1.ToString(), WeaponKitID.WolfClawsMod2.ToString());
		}
		
	}
}
