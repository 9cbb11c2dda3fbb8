// Stands in for the managed store client's leaderboard settings: sort order, display and upload method.
namespace ManagedSteam
{
	public static partial class SteamTypes
	{
		public enum LeaderboardSortMethod
		{
			None,
			Ascending,
			Descending
		}

		public enum LeaderboardDisplayType
		{
			None,
			Numeric,
			TimeSeconds,
			TimeMilliSeconds
		}

		public enum LeaderboardUploadScoreMethod
		{
			None,
			KeepBest,
			ForceUpdate
		}
	}
}
