using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers with Psychic Storm
	/// </summary>
	public class PsychicExterminatorTracker : CombatTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.PsychicExterminatorTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public PsychicExterminatorTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Psychic attacks come with no weapon, so this scores in the other-hook.
		/// </summary>
		public override AchievementLevel ProcessCombatOther (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			// Only psychic special attacks are considered.
			if(attackEvent.SpecialType != AttackEvent.SpecialAttackType.Psychic)
			{
				return CalculateCurrentLevel();
			}
			
			// Further narrows to the psychic storm by its handler class name; any other psychic
			// power counts nothing.
			if(attackEvent.HandlerClass != "PsychicStormEventSubview")
			{
				return CalculateCurrentLevel();
			}
			
			return AddValueKilledGS(attackEvent);
		}
		
	}
}
