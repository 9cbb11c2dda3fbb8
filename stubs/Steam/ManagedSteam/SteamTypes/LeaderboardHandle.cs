// Stands in for the managed store client's leaderboard handle.
namespace ManagedSteam
{
	public static partial class SteamTypes
	{
		public struct LeaderboardHandle
		{
			public readonly ulong Value;

			public LeaderboardHandle(ulong value)
			{
				Value = value;
			}

			public override string ToString()
			{
				return Value.ToString();
			}
		}
	}
}
