/*
 * A combat tracker whose weapon and other-attack handlers both forward the AttackEvent to
 * AddValueKilledGS, so every attack kind is counted the same way.
 */
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace Game.Model.Achievements
{
	public class MonsterSlayerTracker : CombatTracker
	{

		public MonsterSlayerTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override AchievementLevel ProcessCombatWeapon( AttackEvent attackEvent )
		{
			// The returned level comes straight from AddValueKilledGS.
			return AddValueKilledGS( attackEvent );
		}
		public override AchievementLevel ProcessCombatOther( AttackEvent attackEvent )
		{
			return AddValueKilledGS( attackEvent );
		}
	}
}
