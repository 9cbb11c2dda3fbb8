/*
 * Completes once seven marine exits are counted before any exit happens while fewer than four
 * squads are active. Per-run state lives in StandTogetherData fetched from SHModel, and without it
 * the message is ignored. Each MarineExit with four or more active squads increments
 * ExitedMarines. An exit with fewer than four squads sets ExitedFast, which blocks all later
 * counting for that data. On the seventh counted exit the value is set to 7, stored and persisted,
 * and the SODAchievement event is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
    public class StandTogetherTracker : AchievementTracker
    {
        public StandTogetherTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        public override List<int> GetProcessableMessageTypes()
        {
            return new List<int>
                   {
                           (int)AchievementActionMessages.MarineExit
                   };
        }

        public override string GetCurrentScore()
        {
            int nextLevel = Math.Abs(GetNextLevel());
            return string.Format(Localizer.GetText("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min(currentValue, nextLevel), nextLevel);
        }

        public override AchievementLevel ProcessMessage(Message msg)
        {
            if (GetPercentageComplete() >= 1.0f)
            {
                return CalculateCurrentLevel();
            }

            StandTogetherData data = SHModel.Instance.GetAchievementData<StandTogetherData>(Achievement.Code);
            if (data == null)
            {
                return CalculateCurrentLevel();
            }

            if (msg.Is(AchievementActionMessages.MarineExit))
            {
                // Example: an exit with 3 active squads sets ExitedFast, so a later exit with 4
                // squads no longer increments ExitedMarines.
                if (SHModel.Instance.ActiveSquads.Count < 4)
                {
                    data.ExitedFast = true;
                }
                else if (!data.ExitedFast)
                {
                    data.ExitedMarines++;
                    if (data.ExitedMarines >= 7)
                    {
                        // Assigning 7 rather than incrementing puts the value straight at the
                        // count reached.
                        currentValue = 7;
                        AchievementsHelper.SetAchievementValue(this);
                        PersistTrackerData();
                        MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
                    }
                }
            }

            return CalculateCurrentLevel();
        }
    }
}
