/*
 * Counts attacks that kill a Broodlord-class unit, adding one for each qualifying Attack message.
 * The message's "event" entry is read as an AttackEvent. Attacks without an attacker, without a
 * weapon, or without a unit as main target only return the recalculated level. CheckUnitKilled
 * then decides whether a Broodlord died. A kill stores the new value, persists tracker data and
 * sends the SODAchievement event.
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
    public class SeverTheHeadTracker : AchievementTracker
    {
        public SeverTheHeadTracker(Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
        {
        }

        public override List<int> GetProcessableMessageTypes()
        {
            return new List<int>
                   {
                           (int)AchievementActionMessages.Attack
                   };
        }

        public override string GetCurrentScore()
        {
            int nextLevel = Math.Abs(GetNextLevel());
            return string.Format(Localizer.GetText("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min(currentValue, nextLevel), nextLevel);
        }

        public override AchievementLevel ProcessMessage(Message msg)
        {
            // After completion no message is inspected, so the count stops growing at the
            // finishing level.
            if (GetPercentageComplete() >= 1.0f)
            {
                return CalculateCurrentLevel();
            }

            Hashtable msgHashTable = (Hashtable)msg.MessageObject;
            AttackEvent attackEvent = msgHashTable["event"] as AttackEvent;
            if (attackEvent.Attacker == null || attackEvent.Weapon == null)
            {
                return CalculateCurrentLevel();
            }

            if (attackEvent.MainTarget == null || !attackEvent.MainTarget.IsUnit())
            {
                return CalculateCurrentLevel();
            }

            if (attackEvent.CheckUnitKilled(UnitClassID.Broodlord))
            {
                // Each qualifying attack adds exactly one. A level needing 3 therefore takes three
                // Broodlord kills across any number of missions.
                currentValue++;
                AchievementsHelper.SetAchievementValue(this);
                PersistTrackerData();
                MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
            }

            return CalculateCurrentLevel();
        }
    }
}
