/*
 * Sets the value to 1 when Faction1 wins using only close combat. Attack messages from Faction1
 * update a MeleeMayhemData object fetched from SHModel by achievement code. Any ranged attack on a
 * unit marks it Failed, and a close attack that has a close-attack terminator marks it Started. On
 * mission finished, a finished, won combat whose data passes CheckMeleeOnly sets and persists the
 * value.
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
	public class MeleeMayhemTracker : AchievementTracker
	{
		public MeleeMayhemTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
			return new List< int >{ (int)AchievementActionMessages.Attack, (int)AchievementActionMessages.MissionFinished };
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

			MeleeMayhemData data = null;

			if ( msg.Is( AchievementActionMessages.Attack ) )
			{
				Hashtable table = (Hashtable) msg.MessageObject;
				AttackEvent evt = table[ "event" ] as AttackEvent;
				// Enemy attacks are dropped first. A null attacker passes this test and is caught
				// by the next check.
				if ( evt.Attacker != null && evt.Attacker.Faction != UnitFaction.Faction1 )
					return CalculateCurrentLevel();
				if ( evt.Attacker == null || evt.Weapon == null )
					return CalculateCurrentLevel();
				if ( evt.MainTarget == null || !evt.MainTarget.IsUnit() )
					return CalculateCurrentLevel();

				// Check achievement data
				data = SHModel.Instance.GetAchievementData< MeleeMayhemData >( Achievement.Code );
				if ( data == null || data.Failed )
					return CalculateCurrentLevel();

				// A ranged Faction1 attack on a unit sets Failed, and the check above then skips
				// every later attack.
				if ( !evt.CloseAttack )
				{
					data.Failed = true;
					return CalculateCurrentLevel();
				}

				// A close attack starts the run only when GetCloseAttackTerminator returns a unit;
				// otherwise it neither starts nor fails the run.
				SHUnit target = evt.GetCloseAttackTerminator();
				if ( target == null )
					return CalculateCurrentLevel();

				data.Started = true;
			}
			else if ( msg.Is( AchievementActionMessages.MissionFinished ) )
			{
				if ( Combat.State != CombatState.Finished )
					return CalculateCurrentLevel();

				if ( Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1 )
					return CalculateCurrentLevel();

				data = SHModel.Instance.GetAchievementData< MeleeMayhemData >( Achievement.Code );
				if ( data != null && data.CheckMeleeOnly() )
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
