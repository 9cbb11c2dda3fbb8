/*
 * Counts storm bolter upgrades. Each RangedWeaponUpgraded message whose weapon id matches
 * StormBolter, StormBolterMod1 or StormBolterMod2 adds one to currentValue, which is then
 * published and persisted. Upgrades to any other weapon change nothing.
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
	public class WargearTracker : AchievementTracker
	{
		public WargearTracker (Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : 
			base (requirements, trackerData) {
		}
		
		public override List<int> GetProcessableMessageTypes ()
		{
			return new List<int>() { (int)AchievementActionMessages.RangedWeaponUpgraded };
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
			
			// The weapon is read from the "weapon" key with a direct cast, so a value of another
			// type throws InvalidCastException rather than becoming null as the as casts elsewhere
			// do.
			Hashtable args = msg.MessageObject as Hashtable;
			
			// not counting kits, only weapons...
			SHWeapon weapon = (SHWeapon)args["weapon"];
			// Ids are compared with the enum names as strings, and each variant counts on its own:
			// upgrading to Mod1 and then to Mod2 adds two.
			if (weapon.Id == WeaponKitID.StormBolter.ToString () || weapon.Id == WeaponKitID.StormBolterMod1.ToString () || weapon.Id == WeaponKitID.StormBolterMod2.ToString ())
			{
				currentValue += 1;
				
				AchievementsHelper.SetAchievementValue(this);

				// persist data
				PersistTrackerData();
			}
			
			return CalculateCurrentLevel();
		}
	}
}
