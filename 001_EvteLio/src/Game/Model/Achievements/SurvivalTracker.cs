/*
 * Counts missions that end with Faction1 as winner and at least five Faction1 game units alive. A
 * MissionFinished message must pass three checks in order: combat state Finished, winning faction,
 * then alive count. Any failed check only returns the recalculated level. A qualifying mission
 * adds one to the value, which is then stored, persisted and announced with the SODAchievement
 * event.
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
    public class SurvivalTracker : AchievementTracker
    {
        public SurvivalTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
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
            if (GetPercentageComplete() >= 1.0f)
            {
                return CalculateCurrentLevel();
            }

            if (Combat.State != CombatState.Finished)
            {
                return CalculateCurrentLevel();
            }

            if (Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1)
            {
                return CalculateCurrentLevel();
            }

            // Five is the minimum: 5 alive units count, 4 do not.
            if (SHModel.Instance.GetAliveGameUnits(UnitFaction.Faction1).Count < 5)
            {
                return CalculateCurrentLevel();
            }

            // Each qualifying win adds one until the completion check at the top stops further
            // counting.
            currentValue++;
            AchievementsHelper.SetAchievementValue(this);
            PersistTrackerData();
            MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());

            return CalculateCurrentLevel();
        }
    }
}
