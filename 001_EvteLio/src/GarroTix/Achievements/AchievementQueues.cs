namespace GarroTix.Achievements
{
	/// <summary>
	/// Message queues of the achievement system: gameplay events go to Events, where
	/// AchievementManager hands them to the trackers; reached levels are announced on Results.
	/// </summary>
	public static class AchievementQueues
	{
		public static readonly string Events = "AchievementQueueEvents";
		public static readonly string Results = "AchievementQueueResults";
	}

	/// <summary>
	/// Messages on the Results queue; the payload is a Hashtable with the achievement "code".
	/// </summary>
	public enum AchievementMessages
	{
		ACHIEVEMENT_LEVEL_INCREASED
	}
}
