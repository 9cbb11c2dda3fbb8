/*
 * Counts genestealers killed by ranged assault-cannon attacks from Faction1 units. Each attack
 * message passes a chain of early returns. Only an event that passes every check adds its kill
 * count to currentValue, and that value is then published and persisted. Progress stops growing
 * once the percentage complete reaches 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	public class IronStormTracker : AchievementTracker
	{
		public IronStormTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.Attack };
		}

		public override string GetCurrentScore()
		{
			int total = System.Math.Abs( GetNextLevel() );
			return String.Format
			(
				Localizer.GetText( "NAME_ACHIEVEMENT_PROGRESS_VALUE" ),
				System.Math.Min( currentValue, total ),
				total
			);
		}

		public override AchievementLevel ProcessMessage( Message msg )
		{
			// Once the tracker is complete, later attacks are ignored and the value is not pushed
			// again.
			if ( GetPercentageComplete() >= 1 )
				return CalculateCurrentLevel();

			// MessageObject must be a Hashtable whose "event" entry is an AttackEvent; otherwise
			// the cast throws or evt is null.
			Hashtable table = (Hashtable) msg.MessageObject;
			AttackEvent evt = table[ "event" ] as AttackEvent;
			if ( evt.CloseAttack )
				return CalculateCurrentLevel();

			if ( evt.Attacker == null || evt.Attacker.Faction != UnitFaction.Faction1 )
				return CalculateCurrentLevel();

			// Any of the three assault cannon weapon IDs qualifies; a missing weapon or any other
			// ID exits.
			if
			(
				evt.Weapon == null ||
				(
					evt.Weapon.Id != WeaponKitID.AssaultCannon.ToString() &&
					evt.Weapon.Id != WeaponKitID.AssaultCannonMod1.ToString() &&
					evt.Weapon.Id != WeaponKitID.AssaultCannonMod2.ToString()
				)
			)
				return CalculateCurrentLevel();

			int genestealers = evt.GetKilledGenestealersCount();
			if ( genestealers > 0 )
			{
				// Kills add up across attacks: a value of 10 plus an attack that kills 3 gives 13.
				currentValue += genestealers;
				AchievementsHelper.SetAchievementValue( this );
				PersistTrackerData();
			}

			return CalculateCurrentLevel();
		}
	}
}
