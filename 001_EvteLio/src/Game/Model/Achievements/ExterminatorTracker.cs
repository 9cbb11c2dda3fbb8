/*
 * Unlocks when ten or more genestealers are killed within a single turn. For each attack on a unit
 * target, Attack messages add the kill count to KilledGenestealers in the KilledGSData kept by
 * SHModel. Each TurnEnded message resets that counter to 0. Reaching 10 sets currentValue to 10,
 * publishes and persists it, and posts SODAchievement on the Events queue.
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
	public class ExterminatorTracker : AchievementTracker
	{
		public ExterminatorTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.Attack,
				(int)AchievementActionMessages.TurnEnded};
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
			
			// The data is fetched separately in each branch; when no KilledGSData exists, neither
			// the reset nor the count happens.
			KilledGSData trackerData = null;
			
			// remove stored killed
			if (msg.Is(AchievementActionMessages.TurnEnded))
			{
				trackerData = SHModel.Instance.GetAchievementData<KilledGSData>(this.Achievement.Code);
				if (trackerData != null)
				{
					// The reset makes the count per turn. Kills of 6 and then 5 in the same turn
					// give 11 and unlock, but a TurnEnded between them restarts the count at 0 and
					// leaves only 5.
					trackerData.KilledGenestealers = 0;
				}
			}
			
			// store killed
			else if (msg.Is(AchievementActionMessages.Attack))
			{
				Hashtable args = msg.MessageObject as Hashtable;
				AttackEvent attackEvent = args["event"] as AttackEvent;
				
				
				if (attackEvent.Attacker == null || attackEvent.Weapon == null)
				{
					return CalculateCurrentLevel();
				}
				// Only attacks whose main target is a unit are counted.
				if (attackEvent.MainTarget == null || !attackEvent.MainTarget.IsUnit())
				{
					return CalculateCurrentLevel();
				}
				
				trackerData = SHModel.Instance.GetAchievementData<KilledGSData>(this.Achievement.Code);
				if (trackerData == null)
				{
					return CalculateCurrentLevel();
				}
				
				// Kills from every attacker are pooled into one total, with no per-unit or faction
				// split.
				trackerData.KilledGenestealers += attackEvent.GetKilledGenestealersCount();
				if (trackerData.KilledGenestealers >= 10)
				{
                    currentValue = 10;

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
