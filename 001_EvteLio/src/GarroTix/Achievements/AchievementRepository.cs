using System.Collections.Generic;

namespace GarroTix.Achievements
{
	/// <summary>
	/// All achievements of the game by code, in the order AchievementManager.Init created them.
	/// </summary>
	public class AchievementRepository
	{
		private static readonly AchievementRepository instance = new AchievementRepository();

		private readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		public static AchievementRepository Instance
		{
			get { return instance; }
		}

		public Dictionary<string, Achievement> Achievements
		{
			get { return achievements; }
		}
	}
}
