using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers with Narthecium
	/// </summary>
	public class BonesawTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.BonesawTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public BonesawTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Counts close attacks won with the Narthecium, the single id checked.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// The five remaining id slots are passed as null.
			return ProcessWeaponKilledGSMelee(attackEvent, WeaponKitID.Narthecium.ToString(), null, null, null, null, null);
		}
		
	}
}
