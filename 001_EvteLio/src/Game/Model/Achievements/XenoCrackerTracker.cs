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
	public class XenoCrackerTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.XenoCrackerTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public XenoCrackerTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Counts close attacks won with a thunder hammer or either of its modified versions.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// The three unused id slots are passed as null.
			return ProcessWeaponKilledGSMelee(attackEvent, WeaponKitID.ThunderHammer.ToString(), WeaponKitID.ThunderHammerMod1.ToString(), WeaponKitID.ThunderHammerMod2.ToString(), null, null, null);
		}
		
	}
}
