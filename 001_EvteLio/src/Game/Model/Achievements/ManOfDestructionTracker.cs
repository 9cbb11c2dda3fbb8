/*
 * A combat tracker whose weapon and non-weapon attack handlers both pass the event to
 * AddValueKilledGS, so the two kinds of attack are handled identically.
 */
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	public class ManOfDestructionTracker : CombatTracker
	{

		public ManOfDestructionTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		/// <summary>
		/// Returns whatever level AddValueKilledGS reports after it handles the event.
		/// </summary>
		public override AchievementLevel ProcessCombatWeapon( AttackEvent attackEvent )
		{
			return AddValueKilledGS( attackEvent );
		}
		public override AchievementLevel ProcessCombatOther( AttackEvent attackEvent )
		{
			return AddValueKilledGS( attackEvent );
		}
	}
}
