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
	public class XenoCleaverTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.XenoCleaverTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public XenoCleaverTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Counts close attacks won with a frost axe or force axe, including both modified versions
		/// of each.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// All six id slots are filled, so a new axe variant would need another slot in the
			// shared method.
			return ProcessWeaponKilledGSMelee(attackEvent, WeaponKitID.FrostAxe.ToString(), WeaponKitID.FrostAxeMod1.ToString(), WeaponKitID.FrostAxeMod2.ToString(), WeaponKitID.ForceAxe.ToString(), WeaponKitID.ForceAxeMod1.ToString(), WeaponKitID.ForceAxeMod2.ToString());
		}
		
	}
}
