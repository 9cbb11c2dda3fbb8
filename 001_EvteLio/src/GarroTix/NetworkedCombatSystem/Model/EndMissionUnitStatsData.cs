/*
 * Holds one unit's end-of-mission summary: its experience and level before the mission, its kills,
 * its experience per objective and any replacement unit.
 */
using System.Collections.Generic;

namespace GarroTix.NetworkedCombatSystem.Model
{
	public class EndMissionUnitStatsData
	{
		public SHUnit Unit;

		public bool receivesCombatXP;
		public bool receivesObjectiveXP;

		public int XpBefore;
		public int LvlBefore;
		public int MaxLvlBefore;
		public int Rank;
		public int KillsXp;
		public int KillsTotal;

		public Dictionary<int, int> ObjectiveXp = new Dictionary<int, int>();

		public GeneratedUnit ReplacedWith;

		/// <summary>
		/// True exactly when ReplacedWith is set.
		/// </summary>
		public bool WasReplaced {
			get { return ReplacedWith != null;  }
		}
	}
}
