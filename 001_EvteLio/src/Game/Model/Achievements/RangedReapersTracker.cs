/*
 * Unlocks for the Ultramarines chapter when the genestealer kill tallies in RangedReapersData
 * satisfy CheckUltraMarinesKilled10Genestealers. Ranged attacks by Faction1 units on unit targets
 * credit their kills to the attacking unit. TurnEnded clears the tallies through
 * ResetKilledCounts, and a passing check sets currentValue to 10, then publishes and persists it.
 * No SODAchievement message is posted by this tracker.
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
	public class RangedReapersTracker : AchievementTracker
	{
		public RangedReapersTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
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

        public override AchievementLevel ProcessMessage(Message msg)
        {
			if (GetPercentageComplete() >= 1)
			{
                return CalculateCurrentLevel();
			}
			// For any other chapter every message is ignored, turn resets included.
			if (SHModel.Instance.Chapter != UnitChapter.Ultramarines)
			{
                return CalculateCurrentLevel();
			}
			
			RangedReapersData trackerData = null;
			
			// remove stored killed
			if (msg.Is(AchievementActionMessages.TurnEnded))
			{
				trackerData = SHModel.Instance.GetAchievementData<RangedReapersData>(this.Achievement.Code);
				if (trackerData != null)
				{
					trackerData.ResetKilledCounts ();
				}
			}
			
			// store killed
			else if (msg.Is(AchievementActionMessages.Attack))
			{
				Hashtable args = msg.MessageObject as Hashtable;
				AttackEvent attackEvent = args["event"] as AttackEvent;
				
				// Close attacks are excluded, so only ranged attacks are counted.
				if (attackEvent.CloseAttack)
				{
					return CalculateCurrentLevel();
				}
				if (attackEvent.Attacker == null || attackEvent.Weapon == null)
				{
					return CalculateCurrentLevel();
				}
				if (attackEvent.MainTarget == null || !attackEvent.MainTarget.IsUnit())
				{
					return CalculateCurrentLevel();
				}
				// Kills by units of any faction other than Faction1 are not credited.
				if (attackEvent.Attacker.Faction != UnitFaction.Faction1)
				{
					return CalculateCurrentLevel();
				}
				
				trackerData = SHModel.Instance.GetAchievementData<RangedReapersData>(this.Achievement.Code);
				if (trackerData == null)
				{
					return CalculateCurrentLevel();
				}
				
				int killed = attackEvent.GetKilledGenestealersCount();
				// Kills are credited against attackEvent.Attacker, so the tallies are kept by unit
				// rather than as one team total; an attack with no kills adds nothing.
				if (killed > 0)
				{
					trackerData.AddKilledGenestealers (attackEvent.Attacker, killed);
				}
				
				// The check runs after every accepted attack, even one with no kills, because it
				// reads the stored tallies rather than this attack's result.
				if (trackerData.CheckUltraMarinesKilled10Genestealers())
				{
                    currentValue = 10;

                    AchievementsHelper.SetAchievementValue(this);

                    // persist data
                    PersistTrackerData();
				}
			}
			
			return CalculateCurrentLevel();
        }
	}
}
