/*
 * Sets currentValue to 1 the first time a close attack kills a Broodlord, then publishes and
 * persists it. The attack must have an attacker, a weapon and a unit as main target. Ranged
 * attacks and incomplete events leave progress unchanged.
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
	public class PrevailTracker : AchievementTracker
	{
		public PrevailTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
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
			// Once the tracker is complete, the message is not inspected at all.
			if ( GetPercentageComplete() >= 1f )
				return CalculateCurrentLevel();

			Hashtable table = (Hashtable) msg.MessageObject;
			AttackEvent evt = table[ "event" ] as AttackEvent;
			// The message object must be a Hashtable with an AttackEvent under "event".
			if ( !evt.CloseAttack )
				return CalculateCurrentLevel();

			if ( evt.Attacker == null || evt.Weapon == null )
				return CalculateCurrentLevel();
			if ( evt.MainTarget == null || !evt.MainTarget.IsUnit() )
				return CalculateCurrentLevel();

			// One kill is enough. The value is assigned, not added, so it never goes above 1 here.
			if ( evt.CheckUnitKilled( UnitClassID.Broodlord ) )
			{
				currentValue = 1;
				AchievementsHelper.SetAchievementValue( this );
				PersistTrackerData();
			}

			return CalculateCurrentLevel();
		}
	}
}
