/*
 * Adds kills from combat attack events to an achievement counter, with subclasses deciding which
 * attacks count. ProcessMessage takes the AttackEvent stored under "event" in the message's
 * Hashtable and stops early once progress is complete or no attacker is set. Otherwise it hands
 * the event to ProcessCombatWeapon when a weapon is present, or to ProcessCombatOther when not.
 * Subclasses override one of these and call the ranged, melee or object helper; on a match, the
 * helper raises currentValue, reports it through AchievementsHelper and persists it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Tracks killing Genestealers
	/// </summary>
	public abstract class CombatTracker : AchievementTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.CombatTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public CombatTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Gets the processable message types.
		/// </summary>
		/// <returns>The processable message types.</returns>
		public override System.Collections.Generic.List<int> GetProcessableMessageTypes()
		{
			return new System.Collections.Generic.List<int>{0}; 
		}
	
		/// <summary>
		/// Gets the current score.
		/// </summary>
		/// <returns>The current score.</returns>
		public override string GetCurrentScore()
		{
			// The displayed progress is capped at the next level's size; for example, 37 kills
			// against a level of 25 shows 25 and 25.
			int maxValue = System.Math.Abs(GetNextLevel());
			return string.Format(Localizer.GetText ("NAME_ACHIEVEMENT_PROGRESS_VALUE"), System.Math.Min (currentValue, maxValue), maxValue); 
		}
				
		/// <summary>
		/// Processes the message.
		/// </summary>
		/// <returns>The message.</returns>
		/// <param name="msg">Message.</param>
		public override AchievementLevel ProcessMessage (GarroTix.Core.Message msg)
		{
			//If we're already at top level we don't need to track more progress
			if(GetPercentageComplete() >= 1)
			{
				return CalculateCurrentLevel();
			}
			
			Hashtable attackData = (Hashtable)msg.MessageObject;
			AttackEvent attack = attackData["event"] as AttackEvent;
			
			if(attack.Attacker == null)
			{
				return CalculateCurrentLevel();
			}
			
			// An attacker outside Faction1 passes only when the attack is close; its ranged and
			// other attacks are dropped here.
			if(attack.Attacker.Faction != UnitFaction.Faction1 && !attack.CloseAttack)
			{
				return CalculateCurrentLevel();
			}
			
			if(attack.Weapon != null)
			{
				return ProcessCombatWeapon(attack);
			}
			else
			{
				return ProcessCombatOther(attack);
			}
		}
		
		/// <summary>
		/// Default for weapon attacks: nothing is counted and the current level is returned.
		/// </summary>
		public virtual AchievementLevel ProcessCombatWeapon (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			return CalculateCurrentLevel();
		}
				
		public virtual AchievementLevel ProcessCombatOther (GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			return CalculateCurrentLevel();
		}
		
		/// <summary>
		/// Adds the event's Genestealer kill count, so 3 kills add 3; with zero kills nothing is
		/// reported or persisted.
		/// </summary>
		protected AchievementLevel AddValueKilledGS(GarroTix.NetworkedCombatSystem.AttackEvent attackEvent)
		{
			int numGenestealers = attackEvent.GetKilledGenestealersCount();
			
			if(numGenestealers > 0)
			{
				currentValue += numGenestealers;
				AchievementsHelper.SetAchievementValue(this);
				PersistTrackerData();
			}
			return CalculateCurrentLevel();
		}
		
		/// <summary>
		/// weaponOK is worked out by the caller before this runs, so the caller reads Weapon.Id
		/// without this method's null check.
		/// </summary>
		protected AchievementLevel ProcessWeaponKilledGSRanged(GarroTix.NetworkedCombatSystem.AttackEvent attackEvent, bool weaponOK)
		{
			if(attackEvent.CloseAttack)
			{
				return CalculateCurrentLevel();
			}
			if(attackEvent.Weapon == null)
			{
				return CalculateCurrentLevel();
			}
			if(!weaponOK)
			{
				return CalculateCurrentLevel();
			}
			
			return AddValueKilledGS(attackEvent);
		}
		
		protected AchievementLevel ProcessWeaponKilledGSMelee(AttackEvent attackEvent, string weaponId1, string weaponId2, string weaponId3, string weaponId4, string weaponId5, string weaponId6)
		{
			if(!attackEvent.CloseAttack)
			{
				return CalculateCurrentLevel();
			}
			
			int killedAmount;
			
			// The || stops at the first weapon id that matches, so killedAmount comes from that
			// call. Subclasses pad unused slots with null.
			if(attackEvent.CheckCloseUnitAttackWinBy(weaponId1, out killedAmount)
				|| attackEvent.CheckCloseUnitAttackWinBy(weaponId2, out killedAmount)
				|| attackEvent.CheckCloseUnitAttackWinBy(weaponId3, out killedAmount)
				|| attackEvent.CheckCloseUnitAttackWinBy(weaponId4, out killedAmount)
				|| attackEvent.CheckCloseUnitAttackWinBy(weaponId5, out killedAmount)
				|| attackEvent.CheckCloseUnitAttackWinBy(weaponId6, out killedAmount))
			{
				currentValue += killedAmount;
				AchievementsHelper.SetAchievementValue(this);
				PersistTrackerData();
			}
			
			return CalculateCurrentLevel();
		}
		
		/// <summary>
		/// Unlike the other helpers, this one does not check CloseAttack or Weapon, only the
		/// caller's flag.
		/// </summary>
		protected AchievementLevel ProcessWeaponKilledGSObject(GarroTix.NetworkedCombatSystem.AttackEvent attackEvent, bool objectOK)
		{
			if(!objectOK)
			{
				return CalculateCurrentLevel();
			}
			
			return AddValueKilledGS(attackEvent);
		}

	}
}
