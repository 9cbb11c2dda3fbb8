using System.Collections.Generic;
using GarroTix.Core;

namespace GarroTix.Achievements
{
	/// <summary>
	/// Follows the progress of one achievement: it is given the messages of the types it lists
	/// and answers with the level reached.
	/// </summary>
	public interface IAchievementTracker
	{
		Achievement Achievement { get; }
		int CurrentValue { get; }

		List<int> GetProcessableMessageTypes();
		AchievementLevel ProcessMessage(Message msg);
		string GetCurrentScore();
		AchievementLevel CalculateCurrentLevel();
		int GetNextLevel();
		float GetPercentageComplete();
	}
}
