/*
 * Holds one campaign's settings read from an XML node, together with the missions that belong to
 * it. CreateFromXml builds the object from the node's attributes, then reads optional values
 * afterwards: the flash mission chance, the skin id and the story texts. Missions are then added
 * one node at a time with AddMission. AddMission numbers them in call order and gives each the
 * campaign's flash mission chance as its fallback, so that chance must be set before any missions
 * are added. Unlock state is not stored here; it is looked up on demand from
 * MissionController.Instance.
 */
using System.Xml;
using GarroTix.Core;

public class CampaignData
{
    private bool campaignMultiplayer = false;
    private bool defaultUnlocked = false;
    private bool defaultUnlockedMobile = false;
    private bool sceneAssetBundle = false;
    private int campaignId = -1;
    /// <summary>
    /// Next mission id to hand out in AddMission. It is post-incremented, so the first mission
    /// added gets id 0, the second gets 1, and so on, regardless of anything in the mission XML.
    /// </summary>
    private int lastMissionId = 0;
    private string campaignKey = string.Empty;
    private string campaignNameKey = string.Empty;
    private string campaignDescriptionKey = string.Empty;
    private string campaignTextureKey = string.Empty;
    private string gsSkinId = "spacehulk";
    private uint dlcId = 0;
    /// <summary>
    /// The default of 50 stays in effect when the node has no flashMissionChance attribute. It is
    /// also the fallback passed to every mission added afterwards.
    /// </summary>
    private int flashMissionChance = 50;
    private string appStoreId = string.Empty;

    public string FlashMissionCampaignKey { get; private set; }
    public string StoryBriefing { get; private set; }
    public string StoryDebriefing { get; private set; }

    public string GenestealerSkinId { get { return gsSkinId; } }
    /// <summary>
    /// True only when both texts are non-empty. Both stay null when the node has no storyTexts
    /// child, so such a campaign reports false.
    /// </summary>
    public bool HasBriefings { get { return !string.IsNullOrEmpty(StoryBriefing) && !string.IsNullOrEmpty(StoryDebriefing); } }

    /// <summary>
    /// Keyed by mission id. The sorted dictionary makes enumeration follow id order, which is the
    /// order in which AddMission was called.
    /// </summary>
    private System.Collections.Generic.SortedDictionary<int, MissionData> missions = new System.Collections.Generic.SortedDictionary<int, MissionData>();
    public CampaignData(int id, string key, string nameKey, string descriptionKey, string textureKey, bool defaultUnlocked, bool defaultUnlockedMobile, bool multiplayer, uint dlcId, string appStoreId, bool sceneAssetBundle)
    {
        this.campaignId = id;
        this.campaignKey = key;
        this.campaignNameKey = nameKey;
        this.campaignDescriptionKey = descriptionKey;
        this.campaignTextureKey = textureKey;
        this.defaultUnlocked = defaultUnlocked;
        this.defaultUnlockedMobile = defaultUnlockedMobile;
        this.campaignMultiplayer = multiplayer;
        this.dlcId = dlcId;
        this.appStoreId = appStoreId;
        this.sceneAssetBundle = sceneAssetBundle;
        this.FlashMissionCampaignKey = string.Empty;
    }



    public static CampaignData CreateFromXml(int id, XmlNode node)
    {
        CampaignData campaign = new CampaignData(
            id,
            GarroTix.Core.XmlHelper.GetAttribute<string>(node, "key"),
            GarroTix.Core.XmlHelper.GetAttribute<string>(node, "nameKey"),
            GarroTix.Core.XmlHelper.GetAttribute<string>(node, "descriptionKey"),
            GarroTix.Core.XmlHelper.GetAttribute<string>(node, "textureKey"),
            GarroTix.Core.XmlHelper.GetAttribute<bool>(node, "defaultUnlocked", false),
            GarroTix.Core.XmlHelper.GetAttribute<bool>(node, "defaultUnlockedMobile", false),
            GarroTix.Core.XmlHelper.GetAttribute<bool>(node, "multiplayer", false),
            GarroTix.Core.XmlHelper.GetAttribute<uint>(node, "dlcID", 0),
            GarroTix.Core.XmlHelper.GetAttribute<string>(node, "appStoreID", string.Empty), //only for campaigns
            GarroTix.Core.XmlHelper.GetAttribute<bool>(node, "sceneAssetBundle", false)
            );

        // Assigned through the property, so the value is clamped to 0–100; for example, 150
        // becomes 100.
        if(XmlHelper.HasAttribute(node, "flashMissionChance"))
        {
            campaign.FlashMissionChance = XmlHelper.GetAttribute<int>(node, "flashMissionChance");
        }

        if(XmlHelper.HasAttribute(node, "flashMissionCampaignKey"))
        {
            campaign.FlashMissionCampaignKey = GarroTix.Core.XmlHelper.GetAttribute<string>(node, "flashMissionCampaignKey");
        }

        if(XmlHelper.HasAttribute(node, "gsSkinId"))
        {
            campaign.gsSkinId = GarroTix.Core.XmlHelper.GetAttribute<string>(node, "gsSkinId");
        }
        else
        {
            // Without a gsSkinId attribute, the campaign takes the global skin id from
            // SystemSettings, replacing the field's initializer value.
            campaign.gsSkinId = SystemSettings.Instance.GenestealerSkinId;
        }

        // The path is relative, so only a direct storyTexts child of this campaign node is used.
        // If either attribute is missing, that text becomes an empty string.
        XmlNode storyTexts = node.SelectSingleNode("./storyTexts");
        if(storyTexts != null)
        {
            campaign.StoryBriefing = GarroTix.Core.XmlHelper.GetAttribute<string>(storyTexts, "briefing", string.Empty);
            campaign.StoryDebriefing = GarroTix.Core.XmlHelper.GetAttribute<string>(storyTexts, "debriefing", string.Empty);
        }

        return campaign;
    }

    public int CampaignId
    {
        get { return campaignId; }
    }

    public string CampaignKey
    {
        get { return this.campaignKey; }
    }

    public string CampaignNameKey
    {
        get { return this.campaignNameKey; }
    }

    public string LocalizedCampaignName
    {
        get { return Localizer.GetText(this.campaignNameKey); }
    }

    public string LocalizedCampaignDescription
    {
        get { return Localizer.GetText(campaignDescriptionKey); }
    }

    public string LocalizedCampaignDescriptionLong
    {
        // Uses the description key with "_LONG" appended; for example, the key DESC_X looks up
        // DESC_X_LONG.
        get { return Localizer.GetText(campaignDescriptionKey + "_LONG"); }
    }

    public string LocalizedStoryBriefing { get { return Localizer.GetText(StoryBriefing); } }
    public string LocalizedStoryDebriefing { get { return Localizer.GetText(StoryDebriefing); } }

    public string TextureKey
    {
        get { return this.campaignTextureKey; }
    }

    public bool Multiplayer
    {
        get { return this.campaignMultiplayer; }
    }

    public bool DefaultUnlocked {
        get { return this.defaultUnlocked; }
    }

    public bool SceneAssetBundle {
        get { return false; }
    }

    public bool IsUnlocked()
    {
        // Default-unlocked campaigns skip the lookup entirely, so their entry in CampaignUnlocks
        // is never consulted, even when it is false.
        if(this.DefaultUnlocked)
            return true;
        // A campaign without an entry in CampaignUnlocks is still locked.
        bool unlocked;
        return MissionController.Instance.CampaignUnlocks.TryGetValue(this.CampaignKey, out unlocked) && unlocked;
    }

    public uint DlcId 
    {
        get { return dlcId; }
    }

    public string AppStoreId
    {
        get { return appStoreId; }
    }

    public int FlashMissionChance
    {
        get { return flashMissionChance; }
        // Out-of-range values are clamped rather than rejected: -5 becomes 0 and 120 becomes 100.
        set { flashMissionChance = UnityEngine.Mathf.Clamp(value, 0, 100); }
    }

    public System.Collections.Generic.SortedDictionary<int, MissionData> Missions
    {
        get { return this.missions; }
    }

    public void AddMission(XmlNode missionNode)
    {
        // Passes the current campaign chance as the default for missions without their own
        // attribute. Changing FlashMissionChance later therefore does not affect missions already
        // added.
        MissionData mission = MissionData.CreateFromXml(lastMissionId++, this.campaignId, missionNode, flashMissionChance);
        // Ids come from the counter, so keys never collide within one campaign, and indexer
        // assignment stores each mission under its id.
        this.missions[mission.MissionId] = mission;
    }
}
