/*
 * Registers for mission-finished messages, but processing never changes currentValue. Each call
 * only recomputes the level from the stored value, and the score shows that value capped at the
 * next level's requirement.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
	public class HungerTracker : AchievementTracker
	{
		public HungerTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.MissionFinished };
		}

		public override string GetCurrentScore()
		{
			// Abs gives a non-negative total to display.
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
