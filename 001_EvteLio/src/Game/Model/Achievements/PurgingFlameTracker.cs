/*
 * Unlocks when two rooms are cleansed within one turn. The CleansedRooms counter in
 * PurgingFlameData goes up on each RoomCleansed message and is reset to 0 on each TurnEnded. When
 * it becomes exactly 2, currentValue is set to 2, published and persisted, and SODAchievement is
 * posted on the Events queue.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using System.Collections;

namespace Game.Model.Achievements
{
	public class PurgingFlameTracker : AchievementTracker
	{
		public PurgingFlameTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.RoomCleansed, (int)AchievementActionMessages.TurnEnded };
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
			
            // The data is fetched before branching, so without PurgingFlameData neither the reset
            // nor the count happens.
            PurgingFlameData pfData = SHModel.Instance.GetAchievementData<PurgingFlameData>(this.Achievement.Code);
			if (pfData == null)
			{
				return CalculateCurrentLevel();
			}
			
			// reset cleansed rooms
			if (msg.Is(AchievementActionMessages.TurnEnded))
			{
				pfData.CleansedRooms = 0;
			}
			
			// count cleansed rooms
			else if (msg.Is(AchievementActionMessages.RoomCleansed))
			{
				pfData.CleansedRooms++;

				// The equality test fires only on the step from 1 to 2; a third room in the same
				// turn makes the counter 3 and does not repeat the unlock.
				if (pfData.CleansedRooms == 2)
				{
                    currentValue = 2;

                    AchievementsHelper.SetAchievementValue(this);

                    // persist data
                    PersistTrackerData();
					MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
				}
			}

			return CalculateCurrentLevel();
		}
	}
}
