/*
 * Counts won missions. Each MissionFinished message adds one to currentValue when the combat state
 * is Finished and the winner's faction is Faction1. The new value is then published through
 * AchievementsHelper and persisted.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;



namespace Game.Model.Achievements
{
	public class EmperorAndSanguiniusTracker : AchievementTracker
	{
		public EmperorAndSanguiniusTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base ( requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.MissionFinished};
		}
		
		public override string GetCurrentScore ()
		{
			int nextLevel = Math.Abs (GetNextLevel ());
			return String.Format (Localizer.GetText ("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min (currentValue, nextLevel), nextLevel);
		}
		
        public override AchievementLevel ProcessMessage(Message msg)
        {
			if (GetPercentageComplete() >= 1)
			{
                return CalculateCurrentLevel();
			}
			
			// not finished well
			if (Combat.State != CombatState.Finished)
			{
                return CalculateCurrentLevel();
			}
			
			// not won
            if (Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1)
			{
                return CalculateCurrentLevel();
			}
			
			// No per-mission data is kept, so each qualifying message adds exactly one.
			currentValue += 1;

			AchievementsHelper.SetAchievementValue(this);

			// persist data
			PersistTrackerData();
			
            return CalculateCurrentLevel();
        }
	}
}
