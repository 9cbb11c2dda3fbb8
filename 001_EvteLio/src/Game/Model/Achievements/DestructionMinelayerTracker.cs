using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers with proximity mines
	/// </summary>
	public class DestructionMinelayerTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.DestructionMinelayerTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public DestructionMinelayerTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Mine attacks come with no weapon, so this scores in the other-hook, keyed on the
		/// attacker's unit id.
		/// </summary>
		public override AchievementLevel ProcessCombatOther (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// Both the frag and the flamer proximity mine count.
			return ProcessWeaponKilledGSObject(attackEvent, attackEvent.Attacker.SHID == UnitSHID.ProximityMineFrag || attackEvent.Attacker.SHID == UnitSHID.ProximityMineFlamer);
		}
		
	}
}
