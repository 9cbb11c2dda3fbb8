/*
 * On a finished mission won by Faction1, compares a count of Faction1 units with the mission's
 * MinDeploy. On an exact match it sets currentValue to 1 and persists it. The mission is looked up
 * through MissionController using SHModel's current level name.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	public class SurvivalistTracker : AchievementTracker
	{
		/// <summary>
		/// Counts 1 for each unit that is not free, has exited the map or is dead. A free,
		/// still-present, living unit counts 0.
		/// </summary>
		private static SHModel.CountDelegate< SHUnit > notEscapedCounter = ( unit ) =>
		{
			return ( unit.IsFree() && !unit.ExitedMap && !unit.IsDead() ) ? 0 : 1;
		};

		public SurvivalistTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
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
			if ( GetPercentageComplete() >= 1f )
				return CalculateCurrentLevel();

			if ( msg.Is( AchievementActionMessages.MissionFinished ) )
			{
				if ( Combat.State != CombatState.Finished )
					return CalculateCurrentLevel();

				if ( Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1 )
					return CalculateCurrentLevel();

				int escaped = SHModel.Instance.CountSHUnits( UnitFaction.Faction1, notEscapedCounter );
				MissionData mission = MissionController.Instance.GetMission( SHModel.Instance.LevelName );
				
				// The match must be exact: with MinDeploy 4, a count of 4 awards the value, while
				// 3 or 5 does not.
				if ( mission.MinDeploy == escaped )
				{
					currentValue = 1;
					AchievementsHelper.SetAchievementValue( this );
					PersistTrackerData();
				}
			}

			return CalculateCurrentLevel();
		}
	}
}
