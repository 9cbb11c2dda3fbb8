/*
 * On a finished mission won by Faction1, sets currentValue to 1 when no Faction1 unit is really
 * dead, then publishes and persists it. A loss, an unfinished combat or an already complete
 * tracker leaves progress unchanged.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace Game.Model.Achievements
{
	public class TeamExpertTracker : AchievementTracker
	{
		/// <summary>
		/// Adds 1 per unit whose IsReallyDead is true, so the total is the number of such Faction1
		/// units.
		/// </summary>
		private static SHModel.CountDelegate< SHUnit > reallyDeadCounter = ( unit ) =>
		{
			return ( unit.IsReallyDead() ) ? 1 : 0;
		};

		public TeamExpertTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.MissionFinished };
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
			// If the tracker is already complete, the unit count is skipped.
			if ( GetPercentageComplete() >= 1f )
				return CalculateCurrentLevel();

			if ( msg.Is( AchievementActionMessages.MissionFinished ) )
			{
				if ( Combat.State != CombatState.Finished )
					return CalculateCurrentLevel();

				if ( Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1 )
					return CalculateCurrentLevel();

				int dead = SHModel.Instance.CountSHUnits( UnitFaction.Faction1, reallyDeadCounter );
				// Even one such unit, such as a count of 1, blocks the award for that mission.
				if ( dead > 0 )
					return CalculateCurrentLevel();

				currentValue = 1;
				AchievementsHelper.SetAchievementValue( this );
				PersistTrackerData();
			}

			return CalculateCurrentLevel();
		}
	}
}
