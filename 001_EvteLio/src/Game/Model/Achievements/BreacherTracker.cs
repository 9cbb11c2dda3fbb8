using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	public class BreacherTracker : AchievementTracker
	{
		public BreacherTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.Attack };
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
			
			Hashtable args = msg.MessageObject as Hashtable;
			
			// The attack details arrive in the message's Hashtable under the "event" key.
			AttackEvent attackEvent = args["event"] as AttackEvent;
			if (!attackEvent.CloseAttack)
			{
				return CalculateCurrentLevel();
			}
			
			// A missing weapon counts as a non-match, so unarmed close attacks are skipped.
			if (attackEvent.Weapon == null || attackEvent.Weapon.Id != WeaponKitID.ChainFist.ToString ())
			{
				return CalculateCurrentLevel();
			}
			
			if (attackEvent.MainTarget == null || !attackEvent.MainTarget.IsDoor ())
			{
				return CalculateCurrentLevel();
			}
			
			// Each qualifying attack adds exactly one, and this tracker never resets the count per
			// turn or per mission.
			currentValue += 1;

			AchievementsHelper.SetAchievementValue(this);

			// persist data
			PersistTrackerData();
			
			return CalculateCurrentLevel();
		}
	}
}
