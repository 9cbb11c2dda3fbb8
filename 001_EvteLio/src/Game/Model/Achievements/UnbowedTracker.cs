/*
 * Counts MissionFinished messages at which exactly seven Faction1 units are reported alive and
 * conscious by GetAliveConsciousGameUnits. Only this count is examined; neither combat state nor
 * winner is checked here. A match adds one to the value, stores and persists it, and sends the
 * SODAchievement event. Every path returns the recalculated level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
    public class UnbowedTracker : AchievementTracker
    {
        public UnbowedTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        public override List<int> GetProcessableMessageTypes()
        {
            return new List<int>
                   {
                           (int)AchievementActionMessages.MissionFinished
                   };
        }

        public override string GetCurrentScore()
        {
            int nextLevel = Math.Abs(GetNextLevel());
            return string.Format(Localizer.GetText("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min(currentValue, nextLevel), nextLevel);
        }

        public override AchievementLevel ProcessMessage(Message msg)
        {
            // After completion, messages only recalculate the level.
            if (GetPercentageComplete() >= 1.0f)
            {
                return CalculateCurrentLevel();
            }

            int teamSize = SHModel.Instance.GetAliveConsciousGameUnits(UnitFaction.Faction1).Count;
            // This is equality, not a minimum: 6 or 8 alive conscious units leave the value
            // unchanged.
            if (teamSize == 7)
            {
                currentValue++;
                AchievementsHelper.SetAchievementValue(this);
                PersistTrackerData();
                MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
            }

            return CalculateCurrentLevel();
        }
    }
}
