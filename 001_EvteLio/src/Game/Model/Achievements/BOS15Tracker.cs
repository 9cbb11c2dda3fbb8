using GarroTix.Achievements;

namespace Game.Model.Achievements
{
	/// <summary>
	/// Mission 15 tracker.
	/// </summary>
	class BOS15Tracker : MissionCompletedTracker
	{		
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Game.Model.Achievements.BOS15Tracker"/> class.
		/// </summary>
		/// <param name="requirements">Requirements.</param>
		/// <param name="trackerData">Tracker data.</param>
		public BOS15Tracker(System.Collections.Generic.Dictionary<AchievementLevel, int> requirements, ITrackerData trackerData) : base(requirements, trackerData)
		{	
		}
		/// <summary>
		/// Only runs after the base class has seen a finished combat that the Space Marine side
		/// won.
		/// </summary>
		protected override AchievementLevel ProcessAchievement()
		{
			// Completes only when the loaded level name matches this path exactly, character for
			// character; a renamed level never completes it.
			return CompletedMission("BringerOfSorrow_DLC/Mission 15", AchievementActionMessages.BOSAchievement);
		}	
	}
}
