/*
 * Lists no message types and leaves its progress unchanged when processing. It also keeps a
 * per-unit kill tally in unitKills through AddKills.
 */
using EvteLio.SpaceHulk.Achievements;
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using UnityEngine;
namespace Game.Model.Achievements
{
	public class PredatorTracker : AchievementTracker
	{
		/// <summary>
		/// Created lazily by AddKills, holding one entry per unit ID.
		/// </summary>
		private List< UnitKillCount > unitKills;

		public PredatorTracker( Dictionary< AchievementLevel, int > requirements, ITrackerData trackerData )
		: base( requirements, trackerData )
		{}

		public override List< int > GetProcessableMessageTypes()
		{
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
			return CalculateCurrentLevel();
		}
		
		/// <summary>
		/// Returns the running total for the unit: AddKills(3, 2) then AddKills(3, 1) returns 2 and
		/// then 3. Lookup is a linear scan by ID.
		/// </summary>
		private int AddKills( int id, int kills )
		{
			if ( unitKills == null )
				unitKills = new List< UnitKillCount >();
			foreach ( UnitKillCount unit in unitKills )
			{
				if ( unit.ID == id )
				{
					unit.Kills += kills;
					return unit.Kills;
				}
			}

		    unitKills.Add( new UnitKillCount( id, kills ) );
			return kills;
		}
	}
}
