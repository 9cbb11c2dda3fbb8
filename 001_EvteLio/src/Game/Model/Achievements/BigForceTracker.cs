/*
 * Lists no message types and never changes its progress. It only formats the stored value for
 * display and recomputes the level from that value.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
	public class BigForceTracker : AchievementTracker
	{
		public BigForceTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			// An empty list means no message type is named for this tracker.
			List< int > ret = new List< int >();

			return ret;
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
			// Returns the level for the stored value without reading msg.
			return CalculateCurrentLevel();
		}
	}
}
