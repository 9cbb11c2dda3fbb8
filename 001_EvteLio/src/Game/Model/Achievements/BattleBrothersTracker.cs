/*
 * Accepts mission-finished messages but never changes its own progress. Each call recomputes the
 * level from the stored currentValue, and the score shows that value against the next level's
 * requirement.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
	public class BattleBrothersTracker : AchievementTracker
	{
		public BattleBrothersTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.MissionFinished };
		}

		public override string GetCurrentScore()
		{
			// Abs keeps the total non-negative, and Min caps the shown value, so 7 against a total
			// of 5 reads as 5 of 5.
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
