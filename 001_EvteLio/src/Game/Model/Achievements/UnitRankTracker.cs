/*
 * Base for trackers that complete when a unit of a given class reaches a given rank.
 * ProcessMessage takes the "generatedUnit" entry from each UnitRankIncrease message and hands it
 * to the subclass's ProcessAchievement. Subclasses such as SergeantRank2Tracker pass it to
 * RankIncreased with their own class and rank threshold. A match sets the value to 1 and stores
 * and persists it; no SODAchievement event is sent here.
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
    public abstract class UnitRankTracker : AchievementTracker
    {
        protected abstract AchievementLevel ProcessAchievement(GeneratedUnit generatedUnit);

        public UnitRankTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        public override List<int> GetProcessableMessageTypes()
        {
            return new List<int>
                   {
                           (int)AchievementActionMessages.UnitRankIncrease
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

            Hashtable msgHashTable = (Hashtable)msg.MessageObject;
            GeneratedUnit generatedUnit = msgHashTable["generatedUnit"] as GeneratedUnit;

            return ProcessAchievement(generatedUnit);
        }

        protected AchievementLevel RankIncreased(GeneratedUnit generatedUnit, UnitClassID unitClassID, int rank)
        {
            // The rank check is a minimum: with rank 2 required, a unit reported at rank 3 also
            // qualifies.
            if (generatedUnit.PlayerUnit.ClassID == unitClassID && generatedUnit.Rank >= rank)
            {
                currentValue = 1;
                AchievementsHelper.SetAchievementValue(this);
                PersistTrackerData();
            }

            return CalculateCurrentLevel();
        }
    }
}
