/*
 * Awards the achievement for one ranged flame attack by a Faction1 unit that kills at least five
 * genestealers. Kills from separate attacks are never summed. A qualifying attack sets
 * currentValue to 5, then publishes and persists it.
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
	public class PyroclastTracker : AchievementTracker
	{
		public PyroclastTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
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
			if ( GetPercentageComplete() >= 1f )
				return CalculateCurrentLevel();

			Hashtable table = (Hashtable) msg.MessageObject;
			AttackEvent evt = table[ "event" ] as AttackEvent;
			if ( evt.CloseAttack )
				return CalculateCurrentLevel();

			if ( evt.Attacker == null || evt.Attacker.Faction != UnitFaction.Faction1 )
				return CalculateCurrentLevel();

			// WeaponKitHelper.IsFlamingWeapon decides which weapon IDs count; a null weapon exits
			// before it is called.
			if ( evt.Weapon == null || !WeaponKitHelper.IsFlamingWeapon( evt.Weapon.Id ) )
				return CalculateCurrentLevel();

			int genestealers = evt.GetKilledGenestealersCount();
			// The threshold applies per attack: 4 kills leave the value unchanged, and 7 kills
			// still set it to exactly 5.
			if ( genestealers >= 5 )
			{
				currentValue = 5;
				AchievementsHelper.SetAchievementValue( this );
				PersistTrackerData();
			}

			return CalculateCurrentLevel();
		}
	}
}
