using GarroTix.Achievements;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Base for one-off mission trackers: progress is either 0 or 1, set once a won combat ends on
	/// the matching level.
	/// </summary>
	public abstract class MissionCompletedTracker : AchievementTracker
	{
		
		/// <summary>
		/// Called only after the ended-combat and winner checks pass; subclasses pick the level
		/// name.
		/// </summary>
		protected abstract AchievementLevel ProcessAchievement();
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.MissionCompletedTracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public MissionCompletedTracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{
			
		}
		
		/// <summary>
		/// Gets the processable message types.
		/// </summary>
		/// <returns>The processable message types.</returns>
		public override System.Collections.Generic.List<int> GetProcessableMessageTypes()
		{
			// This tracker reacts only to message type 9.
			return new System.Collections.Generic.List<int>{9}; 
		}
	
		/// <summary>
		/// Gets the current score.
		/// </summary>
		/// <returns>The current score.</returns>
		public override string GetCurrentScore()
		{
			// Abs keeps the shown target positive even if the next level value is negative.
			int maxValue = System.Math.Abs(GetNextLevel());
			// The current value is clamped to the target, so the score never reads past it, e.g. 1
			// of 1.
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
			
			// Messages that arrive while combat is still running leave progress untouched.
			if(Combat.State != CombatState.Finished)
			{
				return CalculateCurrentLevel();
			}
			
			// Only a Space Marine winner counts; any other winning faction leaves progress as it
			// is.
			if(Combat.PlayerManager.GetWinner().Faction != UnitFaction.Faction1)
			{
				return CalculateCurrentLevel();
			}
			
			return ProcessAchievement();
		}
	
		/// <summary>
		/// Completeds the mission.
		/// </summary>
		/// <returns>The mission.</returns>
		public AchievementLevel CompletedMission(string levelName, AchievementActionMessages msg)
		{
			if(SHModel.Instance.LevelName == levelName)
			{
				// Progress is set to 1 rather than incremented, so repeat wins on the same level
				// never raise it further.
				currentValue = 1;
				AchievementsHelper.SetAchievementValue(this);
				// Persist before notifying, so the saved state already holds the completion when
				// listeners react.
				PersistTrackerData();
				MessageBroker.Instance.SendMessage(AchievementQueues.Events, AchievementManager.Instance, msg, new System.Collections.Hashtable());
			}
			
			// A non-matching level falls through with progress unchanged.
			return CalculateCurrentLevel();
		}
	
	}
}
