/*
 * Sets the value to 1 when Faction1 wins a mission fought without close combat. Attack messages
 * update a KeepYourDistanceData object fetched from SHModel by achievement code. A Faction1 ranged
 * attack marks it Started, and close combat involving Faction1 marks it Failed. The
 * mission-finished message then checks the combat state, the winner's faction and CheckRangedOnly
 * before setting and persisting the value.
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
	public class KeepYourDistanceTracker : AchievementTracker
	{
		public KeepYourDistanceTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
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

			KeepYourDistanceData data = null;

			if ( msg.Is( AchievementActionMessages.Attack ) )
			{
				Hashtable table = (Hashtable) msg.MessageObject;
				AttackEvent evt = table[ "event" ] as AttackEvent;
				if ( evt.Attacker == null || evt.Weapon == null )
					return CalculateCurrentLevel();
				if ( evt.MainTarget == null || !evt.MainTarget.IsUnit() )
					return CalculateCurrentLevel();
				
				// Check achievement data
				data = SHModel.Instance.GetAchievementData< KeepYourDistanceData >( Achievement.Code );
				// Without data, or once the data is marked Failed, attack messages change nothing
				// more.
				if ( data == null || data.Failed )
					return CalculateCurrentLevel();

				// A ranged attack never fails the run. Only a Faction1 ranged attack starts it;
				// enemy ranged attacks are ignored.
				if ( !evt.CloseAttack )
				{
					if ( evt.Attacker.Faction == UnitFaction.Faction1 )
						data.Started = true;
					return CalculateCurrentLevel();
				}

				SHUnit target = evt.MainTarget.Unit;
				// The run fails on any close attack made by Faction1, or on a close attack against
				// a Faction1 unit whose main target was Defended.
				if ( evt.Attacker.Faction == UnitFaction.Faction1 || ( target.Faction == UnitFaction.Faction1 && evt.MainTarget.IsUnit() && evt.MainTarget.Defended ) )
					data.Failed = true;
			}
			else if ( msg.Is( AchievementActionMessages.MissionFinished ) )
			{
				if ( Combat.State != CombatState.Finished )
					return CalculateCurrentLevel();

				if ( Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1 )
					return CalculateCurrentLevel();

				data = SHModel.Instance.GetAchievementData< KeepYourDistanceData >( Achievement.Code );
				// CheckRangedOnly decides the award from the data built up during attacks.
				// currentValue is assigned rather than added, so repeated wins keep it at 1.
				if ( data != null && data.CheckRangedOnly() )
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
