/*
 * Marks a won mission in which the librarian survived. On MissionFinished it requires a Finished
 * combat won by Faction1, then looks up the Librarian unit in SHModel. If that unit is not dead,
 * or has left the map, currentValue is set to 1 and published and persisted. SODAchievement is
 * then posted to AchievementManager on the Events queue.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;
using System.Collections;



namespace Game.Model.Achievements
{
	public class CalistariusTracker : AchievementTracker
	{
		public CalistariusTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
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

			SHUnit librarian = SHModel.Instance.GetUnitByClass(UnitClassID.Librarian);
			// Either condition alone is enough, so a librarian who exited the map counts even if
			// marked dead.
			if (!librarian.IsDead() || librarian.ExitedMap)
			{
                // The value is set rather than incremented, so repeated qualifying wins still
                // leave it at 1.
                currentValue = 1;

                AchievementsHelper.SetAchievementValue(this);

                // persist data
                PersistTrackerData();
				// The broadcast is sent only after the value was set here, never when a check
				// fails.
				MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
			}
			
            return CalculateCurrentLevel();
        }
	}
}
