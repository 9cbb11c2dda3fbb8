/*
 * Listens for mission-finished messages and leaves currentValue alone. ProcessMessage returns the
 * level computed from whatever value is already stored, and GetCurrentScore formats it against the
 * next requirement.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
	public class InitiateTracker : AchievementTracker
	{
		public InitiateTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.MissionFinished };
		}

		public override string GetCurrentScore()
		{
			// Min caps the shown progress, so overshooting the requirement never reads as more
			// than the total.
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
