/*
 * Counts MarineAwoken messages one at a time, and also offers ForceUnlock, which jumps straight to
 * 12. ProcessMessage adds one per message until the achievement is complete and returns the level.
 * ForceUnlock sets the value, publishes and persists it, and then posts
 * ACHIEVEMENT_LEVEL_INCREASED on the Results queue with the achievement code, since it returns no
 * level to a caller.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

using System.Collections;



namespace Game.Model.Achievements
{
	public class ForgedInBattleTracker : AchievementTracker
	{
		public ForgedInBattleTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base ( requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.MarineAwoken };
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
			
			currentValue += 1;

			AchievementsHelper.SetAchievementValue(this);

			// persist data
			PersistTrackerData();
			
			return CalculateCurrentLevel();
        }
		
		public void ForceUnlock ()
		{
			// ForceUnlock checks no completeness, so it sets 12 and posts the event even when
			// already complete.
			currentValue = 12;
			AchievementsHelper.SetAchievementValue(this);
			// persist data
			PersistTrackerData();
			
			Hashtable eventValues = new Hashtable();
			// Listeners identify which achievement rose by the "code" key of this Hashtable.
			eventValues["code"] = Achievement.Code;
			MessageBroker.Instance.SendMessage(AchievementQueues.Results, this, AchievementMessages.ACHIEVEMENT_LEVEL_INCREASED, eventValues);
		}
	}
}
