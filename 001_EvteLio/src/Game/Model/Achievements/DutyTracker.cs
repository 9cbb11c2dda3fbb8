/*
 * Counts marine exits and unlocks at eight. Every MarineExit message increments ExitedMarines in
 * the DutyData kept by SHModel. Once that counter reaches 8, currentValue is set to 8, published
 * and persisted, and SODAchievement is posted on the Events queue.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;

namespace Game.Model.Achievements
{
	public class DutyTracker : AchievementTracker
	{
		public DutyTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.MarineExit };
		}
		
		public override string GetCurrentScore ()
		{
			int nextLevel = Math.Abs (GetNextLevel ());
			return String.Format (Localizer.GetText ("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min (currentValue, nextLevel), nextLevel);
		}
		
		public override AchievementLevel ProcessMessage (Message msg)
		{
			if (GetPercentageComplete() >= 1)
			{
				return CalculateCurrentLevel();
			}
			
            // If no DutyData exists, the exit is not counted at all.
            DutyData trackerData = SHModel.Instance.GetAchievementData<DutyData>(Achievement.Code);
			if (trackerData == null)
			{
				return CalculateCurrentLevel();
			}
			
			// The running tally lives in DutyData, not in currentValue, which stays unchanged
			// until the threshold is reached; for example, the seventh exit leaves currentValue as
			// it was, and the eighth sets it to 8.
			trackerData.ExitedMarines++;

			if (trackerData.ExitedMarines >= 8)
			{
                currentValue = 8;

                AchievementsHelper.SetAchievementValue(this);

                // persist data
                PersistTrackerData();
				MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
			}

			return CalculateCurrentLevel();
		}
	}
}
