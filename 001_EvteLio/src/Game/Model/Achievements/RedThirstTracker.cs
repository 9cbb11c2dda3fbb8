/*
 * Unlocks for the Blood Angels chapter when the kill tallies in RedThirstNewData satisfy
 * CheckSpaceMarineKilled3Genestealers. Close attacks on unit targets that kill genestealers credit
 * the kills to the unit returned by GetCloseAttackTerminator. TurnEnded clears the tallies through
 * ResetKilledCounts. A passing check sets currentValue to 3, then publishes and persists it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;



namespace Game.Model.Achievements
{
	public class RedThirstTracker : AchievementTracker
	{
		public RedThirstTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base ( requirements, trackerData) {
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
			if (SHModel.Instance.Chapter != UnitChapter.BloodAngels)
			{
                return CalculateCurrentLevel();
			}
			
			RedThirstNewData player = null;
			
			// remove stored killed
			if (msg.Is(AchievementActionMessages.TurnEnded))
			{
                // Clearing the tallies at each turn end makes the kills count per turn.
                player = SHModel.Instance.GetAchievementData<RedThirstNewData>(Achievement.Code);

				if (player != null)
				{
                    player.ResetKilledCounts();
				}
			}
			else if (msg.Is(AchievementActionMessages.Attack))
			{
				Hashtable args = msg.MessageObject as Hashtable;

				AttackEvent attackEvent = args["event"] as AttackEvent;

                // close attack only
				if (!attackEvent.CloseAttack)
				{
                    return CalculateCurrentLevel();
				}
				// The attacker and weapon are only checked for presence; the kills are credited to
				// the terminator found below, not to this attacker.
				if (attackEvent.Attacker == null || attackEvent.Weapon == null)
				{
                    return CalculateCurrentLevel();
				}
				if (attackEvent.MainTarget == null || !attackEvent.MainTarget.IsUnit())
				{
                    return CalculateCurrentLevel();
				}
				// only player data
                player = SHModel.Instance.GetAchievementData<RedThirstNewData>(Achievement.Code);

				if (player == null)
				{
                    return CalculateCurrentLevel();
				}

				// If the attack killed nothing, crediting is skipped but the check below still
				// runs against the stored tallies.
				int killed = attackEvent.GetKilledGenestealersCount ();
				if (killed > 0)
				{
					// close attack only
					SHUnit term = attackEvent.GetCloseAttackTerminator ();
					// With no close-attack terminator, the kills go uncredited and the check is
					// skipped for this attack.
					if (term == null)
					{
                        return CalculateCurrentLevel();
					}
                    player.AddKilledGenestealers(term, killed);
				}

				// The tallies are checked rather than this attack's kill count, so kills from
				// earlier attacks in the same turn count toward the goal.
				if (player.CheckSpaceMarineKilled3Genestealers ())
				{
                    currentValue = 3;

                    AchievementsHelper.SetAchievementValue(this);

                    // persist data
                    PersistTrackerData();
				}
			}

            return CalculateCurrentLevel();
        }
	}
}
