/*
 * A combat tracker that routes weapon attacks and all other attacks through AddValueKilledGS, so
 * both kinds are treated the same.
 */
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

namespace Game.Model.Achievements
{
	public class MasterOfSlaughterTracker : CombatTracker
	{

		public MasterOfSlaughterTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override AchievementLevel ProcessCombatWeapon( AttackEvent attackEvent )
		{
			// The result is the level AddValueKilledGS returns.
			return AddValueKilledGS( attackEvent );
		}
		public override AchievementLevel ProcessCombatOther( AttackEvent attackEvent )
		{
			return AddValueKilledGS( attackEvent );
		}
	}
}
