namespace GarroTix.Achievements
{
	/// <summary>
	/// One achievement: its code (also the Steam stat name without "_STAT"), the text keys of its
	/// name and description, and the tracker that follows its progress.
	/// </summary>
	public class Achievement
	{
		public Achievement(string code, string name, string description, IAchievementTracker tracker)
		{
			Code = code;
			Name = name;
			Description = description;
			Tracker = tracker;
		}

		public string Code { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public IAchievementTracker Tracker { get; private set; }

		/// <summary>
		/// 1 once the top level is reached.
		/// </summary>
		public float GetPercentageComplete()
		{
			return Tracker.GetPercentageComplete();
		}
	}
}
