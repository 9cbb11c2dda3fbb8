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
	public class AngelOfDeathTracker : AchievementTracker
	{
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.AngelOfDeathTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public AngelOfDeathTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Gets the processable message types.
		/// </summary>
		/// <returns>The processable message types.</returns>
		public override System.Collections.Generic.List<int> GetProcessableMessageTypes()
		{
			// This tracker reacts only to message type 0.
			return new System.Collections.Generic.List<int>{0}; 
		}
	
		/// <summary>
		/// Gets the current score.
		/// </summary>
		/// <returns>The current score.</returns>
		public override string GetCurrentScore()
		{
			int maxValue = System.Math.Abs(GetNextLevel());
			// The current value is clamped to the target, so the score never exceeds the next
			// level's requirement.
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
			
			// The message object must be a Hashtable; anything else throws on this cast.
			Hashtable attackData = (Hashtable)msg.MessageObject;
			// If the "event" entry is missing or not an AttackEvent, attack is null and the next
			// check throws.
			AttackEvent attack = attackData["event"] as AttackEvent;
			
			// Attacks without an attacker or a weapon never count toward this tracker.
			if(attack.Attacker == null || attack.Weapon == null)
			{
				return CalculateCurrentLevel();
			}
			
			// Only attacks whose main target is a unit are counted.
			if(attack.MainTarget == null || !attack.MainTarget.IsUnit())
			{
				return CalculateCurrentLevel();
			}
			
			// Unlike the combat trackers, no faction or weapon type is checked here; any
			// qualifying attack adds its kills.
			int numGenestealers = attack.GetKilledGenestealersCount();
			
			// Saving only when something was killed avoids a persist on every attack.
			if(numGenestealers > 0)
			{
				// Adds every kill in the attack, e.g. 2 killed in one shot raises progress by 2.
				currentValue += numGenestealers;
				AchievementsHelper.SetAchievementValue(this);
				PersistTrackerData();
			}
			
			return CalculateCurrentLevel();
		}
	
	}
}
