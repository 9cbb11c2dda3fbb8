/*
 * Tracks how many distinct units have handled the CAT by passing it. Each PassObject message whose
 * object id equals WeaponKitID.CAT adds both the giving and the receiving unit's id to the
 * CATRecepients list in ClawsData, skipping ids already present. When that list holds three or
 * more ids, currentValue is set to 3, published and persisted, and SODAchievement is posted on the
 * Events queue.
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
	public class ClawsTracker : AchievementTracker
	{
		public ClawsTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.PassObject };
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
			// The passed object, giver and receiver are read from the message's Hashtable under
			// "object", "fromUnit" and "toUnit".
			SHKit kit = args["object"] as SHKit;
			if (kit.Id != WeaponKitID.CAT.ToString())
			{
				return CalculateCurrentLevel();
			}
			
            ClawsData clawsData = SHModel.Instance.GetAchievementData<ClawsData>(Achievement.Code);
			if (clawsData == null)
			{
				return CalculateCurrentLevel();
			}
			
			SHUnit fromUnit = args["fromUnit"] as SHUnit;
			SHUnit toUnit = args["toUnit"] as SHUnit;
			
			// Both ends of each pass are recorded and duplicates are skipped. Passing A to B and
			// then B to C gives A, B, C and reaches 3, while passing A to B and back gives only 2.
			if (!clawsData.CATRecepients.Contains (fromUnit.Id))
			{
				clawsData.CATRecepients.Add (fromUnit.Id);
			}
			
			if (!clawsData.CATRecepients.Contains (toUnit.Id))
			{
				clawsData.CATRecepients.Add (toUnit.Id);
			}
			
			if (clawsData.CATRecepients.Count >= 3)
			{
				currentValue = 3;

				AchievementsHelper.SetAchievementValue(this);

				// persist data
				PersistTrackerData();
				MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, AchievementActionMessages.SODAchievement, new Hashtable());
			}
			
			return CalculateCurrentLevel();
		}
	}
}
