/*
 * Handles mission-finished messages without updating its progress. ProcessMessage only recomputes
 * the level from the stored currentValue, and GetCurrentScore formats that value against the next
 * level's requirement.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
	public class HonourGuardTracker : AchievementTracker
	{
		public HonourGuardTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.MissionFinished };
		}

		public override string GetCurrentScore()
		{
			// For example, a value of 12 against a requirement of 10 shows as 10 of 10, because
			// Min caps the value at the total.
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
			return CalculateCurrentLevel();
		}
	}
}
