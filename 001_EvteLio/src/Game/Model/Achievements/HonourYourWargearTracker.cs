/*
 * Counts KeeperOfSecretsReward messages. Each one received before the achievement is complete adds
 * one to currentValue, which is then published through AchievementsHelper and persisted.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;

namespace Game.Model.Achievements
{
	public class HonourYourWargearTracker : AchievementTracker
	{
		public HonourYourWargearTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.KeeperOfSecretsReward };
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
			
			// add count
			currentValue += 1;
			
			// Publishing comes before persisting, the same order every tracker here uses.
			AchievementsHelper.SetAchievementValue(this);
			
			// persist data
			PersistTrackerData();
			
			return CalculateCurrentLevel();
		}
	}
}
