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
	public class RetributionTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.RetributionTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public RetributionTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Counts close attacks won with a power sword or force sword, including both modified
		/// versions of each.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// All six id slots are filled, so a new sword variant would need another slot in the
			// shared method.
			return ProcessWeaponKilledGSMelee(attackEvent, WeaponKitID.PowerSword.ToString(), WeaponKitID.PowerSwordMod1.ToString(), WeaponKitID.PowerSwordMod2.ToString(), WeaponKitID.ForceSword.ToString(), WeaponKitID.ForceSwordMod1.ToString(), WeaponKitID.ForceSwordMod2.ToString());
		}
		
	}
}
