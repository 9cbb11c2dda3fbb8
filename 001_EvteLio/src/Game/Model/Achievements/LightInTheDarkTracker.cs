/*
 * Unlocks when at least two units have exited the map by turn 10. Each MarineExit message recounts
 * the exit units held by SHModel instead of keeping its own tally. With two or more exits while
 * SHTurnController's current turn is 10 or lower, currentValue is set to 2, published and
 * persisted, and SODAchievement is posted on the Events queue.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;
using Game.Model;



namespace Game.Model.Achievements
{
	public class LightInTheDarkTracker : AchievementTracker
	{
		public LightInTheDarkTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base ( requirements, trackerData) {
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
		
        public override AchievementLevel ProcessMessage(Message msg)
        {
			if (GetPercentageComplete() >= 1)
			{
                return CalculateCurrentLevel();
			}
			
			int exited = SHModel.Instance.GetExitUnits ().Count;
			// Because the count is read fresh each time, a second exit on turn 9 qualifies, while
			// one on turn 11 does not, even though two units have left.
			if (exited >= 2 && SHTurnController.Instance.CurrentTurn <= 10)
			{
                currentValue = 2;

                AchievementsHelper.SetAchievementValue(this);

                // persist data
                PersistTrackerData();
				MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
			}

            return CalculateCurrentLevel();
        }
		
	}
}
