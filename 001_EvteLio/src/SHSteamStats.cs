using ManagedSteam;

/// <summary>
/// The game's access to the store's user stats and leaderboards; Stats is null while the store
/// client is not running.
/// </summary>
public class SHSteamStats
{
	private static SHSteamStats instance;
	public static SHSteamStats Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SHSteamStats();
			}
			return instance;
		}
	}

	private SHSteamStats()
	{
	}

	public Stats Stats
	{
		get { return Steamworks.SteamInterface != null ? Steamworks.SteamInterface.Stats : null; }
	}
}
