// Stands in for the managed store client's result of uploading a leaderboard score.
using LeaderboardHandle = ManagedSteam.SteamTypes.LeaderboardHandle;

namespace ManagedSteam.CallbackStructures
{
	public struct LeaderboardScoreUploaded
	{
		public bool Success;
		public LeaderboardHandle Leaderboard;
		public int Score;
		/// <summary>Nonzero when the upload replaced the stored entry.</summary>
		public byte ScoreChanged;
		public int GlobalRankNew;
		/// <summary>0 when there was no entry before.</summary>
		public int GlobalRankPrevious;
	}
}
