// Stands in for the managed store client's result of finding (or creating) a leaderboard.
using LeaderboardHandle = ManagedSteam.SteamTypes.LeaderboardHandle;

namespace ManagedSteam.CallbackStructures
{
	public struct LeaderboardFindResult
	{
		public LeaderboardHandle Leaderboard;
		public bool LeaderboardFound;
	}
}
