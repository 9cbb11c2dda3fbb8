/*
 * Adds the genestealers killed by each qualifying attack to currentValue, then publishes and
 * persists it. It checks neither the attacker's faction nor whether the attack is close or ranged.
 * It needs only an attacker, a weapon and a unit as main target.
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
	public class OnlyWarTracker : AchievementTracker
	{
		public OnlyWarTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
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
			// Once the tracker is complete, returns early so that kills after completion are not
			// added.
			if ( GetPercentageComplete() >= 1f )
				return CalculateCurrentLevel();

			Hashtable table = (Hashtable) msg.MessageObject;
			AttackEvent evt = table[ "event" ] as AttackEvent;
			if ( evt.Attacker == null || evt.Weapon == null )
				return CalculateCurrentLevel();
			if ( evt.MainTarget == null || !evt.MainTarget.IsUnit() )
				return CalculateCurrentLevel();

			int genestealers = evt.GetKilledGenestealersCount();
			// The count is cumulative: 3 kills on top of 4 gives 7. An attack with no kills writes
			// nothing.
			if ( genestealers > 0 )
			{
				currentValue += genestealers;
				AchievementsHelper.SetAchievementValue( this );
				PersistTrackerData();
			}

			return CalculateCurrentLevel();
		}
	}
}
