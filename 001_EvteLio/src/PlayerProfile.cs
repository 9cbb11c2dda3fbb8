using EvteLio.SpaceHulk.Multiplayer;

/// <summary>
/// The player's profile: the online account (NetworkData) and the banner configurations and
/// unlocks, kept as '_' separated strings. SHSaveGameController writes it to and reads it from
/// the profile save; until then it holds the values of a new profile.
/// </summary>
public class PlayerProfile
{
    private static PlayerProfile instance;

    public static PlayerProfile Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayerProfile();
            }
            return instance;
        }
    }

    private PlayerProfile()
    {
        NetworkData = new NetworkSettings();
        PersonalBannerConfig = SHSaveGameController.GetDefaultBannerString();
        CampaignBannerConfig = "0_0_0_0_0_0_0";
        PersonalBannerUnlocks = "3_3_-1_-1_-1_-1_-1_-1_-1_-1";
    }

    public NetworkSettings NetworkData { get; private set; }

    public string PersonalBannerConfig { get; set; }

    public string CampaignBannerConfig { get; set; }

    public string PersonalBannerUnlocks { get; set; }
}
