/*
 * Tracks whether the unit that first picked up the Chalice item is the one holding it when a
 * mission ends in a win for Faction1. On PickObject, the picking unit's ID is written into the
 * RelicBearerData fetched from SHModel. This happens only while FirstBearerUnitId is -1, so later
 * pickups leave it unchanged. On MissionFinished, the code checks that combat is finished and
 * Faction1 won, then compares the ID of the current Chalice holder with the stored ID. A match
 * sets the value to 1, stores it, persists tracker data and sends the SODAchievement event.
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
    public class RelicBearerTracker : AchievementTracker
    {
        public RelicBearerTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        public override List<int> GetProcessableMessageTypes()
        {
            return new List<int>
                   {
                           (int)AchievementActionMessages.PickObject,
                           (int)AchievementActionMessages.MissionFinished,
                   };
        }

        public override string GetCurrentScore()
        {
            // The absolute value of GetNextLevel() is the target, and progress is capped at it.
            // For example, a currentValue of 3 against a target of 1 formats as 1 and 1.
            int nextLevel = Math.Abs(GetNextLevel());
            return string.Format(Localizer.GetText("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min(currentValue, nextLevel), nextLevel);
        }

        public override AchievementLevel ProcessMessage(Message msg)
        {
            // Once the achievement is complete, further messages change nothing and only the level
            // is recalculated.
            if (GetPercentageComplete() >= 1.0f)
            {
                return CalculateCurrentLevel();
            }

            Hashtable msgHashTable = msg.MessageObject as Hashtable;
            if (msg.Is(AchievementActionMessages.PickObject))
            {
                SHUnit unit = msgHashTable["unit"] as SHUnit;

                SHUnitItem item = msgHashTable["object"] as SHUnitItem;
                if (item.Id != WeaponKitID.Chalice.ToString())
                {
                    return CalculateCurrentLevel();
                }

                RelicBearerData data = SHModel.Instance.GetAchievementData<RelicBearerData>(Achievement.Code);
                if (data == null)
                {
                    return CalculateCurrentLevel();
                }

                // -1 means no Chalice pickup has been recorded yet, so only the first pickup sets
                // the ID.
                if (data.FirstBearerUnitId == -1)
                {
                    data.FirstBearerUnitId = unit.Id;
                }
            }
            else if (msg.Is(AchievementActionMessages.MissionFinished))
            {
                if (Combat.State != CombatState.Finished)
                {
                    return CalculateCurrentLevel();
                }

                if (Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1)
                {
                    return CalculateCurrentLevel();
                }

                SHUnit lastBearer = SHModel.Instance.FindUnitWithItem(WeaponKitID.Chalice);
                if (lastBearer == null)
                {
                    return CalculateCurrentLevel();
                }

                RelicBearerData data = SHModel.Instance.GetAchievementData<RelicBearerData>(Achievement.Code);
                if (data == null)
                {
                    return CalculateCurrentLevel();
                }

                // Assigning 1 rather than incrementing keeps the value at 1 however many missions
                // meet the condition.
                if (lastBearer.Id == data.FirstBearerUnitId)
                {
                    currentValue = 1;
                    AchievementsHelper.SetAchievementValue(this);
                    PersistTrackerData();
                    MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
                }
            }

            return CalculateCurrentLevel();
        }
    }
}
