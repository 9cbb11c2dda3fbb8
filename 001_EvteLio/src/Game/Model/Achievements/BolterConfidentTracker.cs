using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers with Bolter
	/// </summary>
	public class BolterConfidentTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.BolterConfidentTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public BolterConfidentTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Counts ranged kills only when the weapon is a bolter.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// Weapon is non-null here because CombatTracker only calls this hook when a weapon is
			// set.
			return ProcessWeaponKilledGSRanged(attackEvent, WeaponKitHelper.IsBolter(attackEvent.Weapon.Id));
		}
		
	}
}
