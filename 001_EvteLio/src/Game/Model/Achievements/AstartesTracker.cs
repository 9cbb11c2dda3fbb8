/*
 * Counts won missions in which no CPUsed message arrived. A CPUsed message sets a flag in the
 * AstartesData that SHModel keeps for this achievement. A later MissionFinished message adds one
 * to currentValue only if the combat reached the Finished state, Faction1 won and the flag is
 * still false. The new value is then published through AchievementsHelper and persisted. Every
 * path returns CalculateCurrentLevel, so the caller always gets the current level whether or not
 * anything changed.
 */
using System;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;



namespace Game.Model.Achievements
{
	public class AstartesTracker : AchievementTracker
	{
		public AstartesTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base ( requirements, trackerData) {
		}
		
		/// <summary>
		/// ProcessMessage branches on exactly these two types; a message of any other type matches
		/// neither branch and changes nothing.
		/// </summary>
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.CPUsed,
				(int)AchievementActionMessages.MissionFinished};
		}
		
		public override string GetCurrentScore ()
		{
			// Math.Abs keeps the shown target non-negative, and Math.Min caps the shown progress
			// at it, so a currentValue of 7 against a target of 5 is shown as 5 of 5.
			int nextLevel = Math.Abs (GetNextLevel ());
			return String.Format (Localizer.GetText ("NAME_ACHIEVEMENT_PROGRESS_VALUE"), Math.Min (currentValue, nextLevel), nextLevel);
		}
		
        public override AchievementLevel ProcessMessage(Message msg)
        {
			// Once the achievement is complete, no message changes its state; the level is only
			// recomputed.
			if (GetPercentageComplete() >= 1)
			{
                return CalculateCurrentLevel();
			}

			if (msg.Is(AchievementActionMessages.CPUsed))
			{
                AstartesData trackerData = SHModel.Instance.GetAchievementData<AstartesData>(this.Achievement.Code);

				if (trackerData != null)
				{
					// The flag only records that CP was used; the mission result is judged later
					// from the same data object.
					trackerData.CPUsed = true;
				}
			}

			else if (msg.Is(AchievementActionMessages.MissionFinished))
			{
				// not finished well
				if (Combat.State != CombatState.Finished)
				{
                    return CalculateCurrentLevel();
				}
                
				// Loss
				if (Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1)
				{
                    return CalculateCurrentLevel();
				}

                // If no AstartesData exists, a won mission is not counted.
                AstartesData trackerData = SHModel.Instance.GetAchievementData<AstartesData>(Achievement.Code);
				if (trackerData == null)
				{
                    return CalculateCurrentLevel();
				}

                // victory, check CP achievement
                if (!trackerData.CPUsed)
                {
                    currentValue += 1;

                    AchievementsHelper.SetAchievementValue(this);

                    // persist data
                    PersistTrackerData();
                }
			}

            return CalculateCurrentLevel();
        }
	}
}
