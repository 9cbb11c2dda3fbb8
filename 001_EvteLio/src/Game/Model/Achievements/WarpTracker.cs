/*
 * Sets currentValue to 5 when a single psychic attack by a Faction1 unit, handled by the
 * PsychicStormEventSubview handler class, kills at least five genestealers. Kills are not summed
 * across attacks, and smaller kill counts leave progress unchanged.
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
	public class WarpTracker : AchievementTracker
	{
		public WarpTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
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
			if ( GetPercentageComplete() >= 1 )
				return CalculateCurrentLevel();

			Hashtable table = (Hashtable) msg.MessageObject;
			AttackEvent evt = table[ "event" ] as AttackEvent;
			// Only psychic special attacks pass; the handler-class check below narrows them
			// further.
			if ( evt.SpecialType != AttackEvent.SpecialAttackType.Psychic )
				return CalculateCurrentLevel();

			if ( evt.Attacker == null || evt.Attacker.Faction != UnitFaction.Faction1 )
				return CalculateCurrentLevel();

			// Exact, case-sensitive string comparison against the handler class name.
			if ( evt.HandlerClass != "PsychicStormEventSubview" )
				return CalculateCurrentLevel();

			int genestealers = evt.GetKilledGenestealersCount();
			// For example, 6 kills set the value to 5, while 4 kills write nothing.
			if ( genestealers >= 5 )
			{
				currentValue = 5;
				AchievementsHelper.SetAchievementValue( this );
				PersistTrackerData();
			}

			return CalculateCurrentLevel();
		}
	}
}
