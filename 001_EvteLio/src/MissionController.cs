/*
 * Loads campaign definitions once from an XML resource and answers questions about them, such as
 * finding a mission by key, finding the next mission in a campaign, whether a campaign is unlocked
 * or open to multiplayer, and how far the campaign banner has advanced. A lazily created single
 * instance runs LoadCampaigns in its constructor, so the campaign set is fixed after the first
 * access to Instance. Unlock flags written by UnlockCampaign are kept in a separate key-to-flag
 * map. IsCampaignUnlocked asks the campaign itself. Unlock and banner changes are persisted
 * through the save-game system.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Mission Controller class.
/// The goal of this class is to read all the campaigns of TX, and check whether each one
/// is unlocked or not
/// </summary>
public class MissionController
{
    // Actual instance of MissionController
    private static MissionController instance;
    
    private static Dictionary<string, int> fileDataLookup;
    /// <summary>
    /// When false, editor and debug builds skip the unlock check in IsCampaignUnlocked for any
    /// campaign that exists.
    /// </summary>
    private readonly bool enableLocksInDebugMode = false;

    /// <summary>
    /// Keyed by the zero-based position of each campaign element in the XML, so iterating Values
    /// follows file order.
    /// </summary>
    private SortedDictionary<int, CampaignData> campaigns = new SortedDictionary<int, CampaignData>();

    private Dictionary<string, bool> campaignUnlocks = new Dictionary<string, bool>();

    private MissionController()
    {
        LoadCampaigns();
    }

    public static MissionController Instance
    {
        get
        {
            // If instance is null, create MissionController object
            if (instance == null)
            {
                // The XML is parsed here, on the first access only, because the constructor calls
                // LoadCampaigns.
                instance = new MissionController();
            }
            // Return class instance
            return instance;
        }
    }

    public SortedDictionary<int, CampaignData> Campaigns
	{
		get
		{
			return this.campaigns;
		}
	}

	public Dictionary<string, bool> CampaignUnlocks
	{
		get
		{
			return this.campaignUnlocks;
		}
	}

    private CampaignData AddCampaign(int id, XmlNode node)
	{
		CampaignData campaignData = CampaignData.CreateFromXml(id, node);
		// The indexer overwrites an entry with the same id instead of throwing.
		this.campaigns[id] = campaignData;
		return campaignData;
	}

	private void LoadCampaigns()
	{
		// If the resource is missing, an error is logged and the map stays empty, so every lookup
		// later returns null or false.
		TextAsset textAsset = (TextAsset)UnityEngine.Resources.Load("Data/Levels/Campaigns");
		if (textAsset == null)
		{
			Debug.LogError("Campaigns XML not found: Data/Levels/Campaigns.xml");
			return;
		}
		XmlDocument xmlDocument = new XmlDocument();
		// Clearing the resolver stops the parser from fetching external DTDs or entities named in
		// the text.
		xmlDocument.XmlResolver = null;
		xmlDocument.LoadXml(textAsset.text);
		int campaignIndex = 0;
		XmlNodeList xmlNodeList = xmlDocument.DocumentElement.SelectNodes("./campaign");
		foreach (XmlNode node in xmlNodeList)
		{
			// The index grows for every campaign element, including those with no missions
			// element, so ids match positions in the file.
			CampaignData campaignData = this.AddCampaign(campaignIndex++, node);
			XmlNode xmlNode = node.SelectSingleNode("./missions");
			if (xmlNode == null)
			{
				continue;
			}
			XmlNodeList xmlNodeList2 = xmlNode.SelectNodes("./mission");
			foreach (XmlNode node2 in xmlNodeList2)
			{
				campaignData.AddMission(node2);
			}
		}
	}

	public MissionData GetMission(string missionKey)
	{
		// In Endless mode the key is ignored and the endless manager's current mission is returned
		// instead.
		if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance != null && GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.CurrentGameMode == GameMode.Endless)
		{
			return EndlessModeManager.Instance.MissionData;
		}
		// Linear search. If two missions share a key, the first one in campaign order wins.
		foreach (CampaignData campaignData in this.campaigns.Values)
		{
			foreach (MissionData missionData in campaignData.Missions.Values)
			{
				if (missionData.MissionKey == missionKey)
				{
					return missionData;
				}
			}
		}
		return null;
	}

	public MissionData GetNextMission(string missionKey)
	{
		MissionData mission = this.GetMission(missionKey);
		if (mission == null)
		{
			return null;
		}
		CampaignData campaign = mission.Campaign;
		// Looks only inside the same campaign. For example, MissionId 3 looks up 4, and a gap or
		// the last mission gives null.
		if (campaign.Missions.ContainsKey(mission.MissionId + 1))
		{
			return campaign.Missions[mission.MissionId + 1];
		}
		return null;
	}

	public void UnlockCampaign(string campaignKey, bool save)
	{
		this.campaignUnlocks[campaignKey] = true;
		// Callers can pass false to make several unlocks and then save once.
		if (save)
		{
			GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
		}
	}
	
	/// <summary>
	/// Progress is stored as underscore-separated fields. Field 0 is carried over unchanged, fields
	/// 1 to 5 are rewritten from the mission, and field 6 holds the step number. For example, a
	/// stored "3_2_1_1_2_0_6" followed by finishing Mission 7 becomes "3_2_1_1_2_1_7".
	/// </summary>
	public bool UnlockCampaignBanner(MissionData mission)
	{
		string[] split = PlayerProfile.Instance.CampaignBannerConfig.Split(new char[] { '_' });
		int firstField = 0;
		// A first field that is not numeric is written back as 0.
		int.TryParse(split[0], out firstField);
		int storedStep = 0;
		// With fewer than seven fields storedStep stays 0, so any known mission will advance the
		// banner.
		if (split.Length >= 7)
		{
			int.TryParse(split[6], out storedStep);
		}
		string newConfig = string.Empty;
		int missionStep = 0;
		string missionKey = mission.MissionKey;
		// Each known key maps to fixed values for fields 1 to 5, and its step equals its mission
		// number.
		switch (missionKey)
		{
		case "SinOfDamnation_SE/Mission 1":
			newConfig = firstField + "_1_0_0_0_0";
			missionStep = 1;
			break;
		case "SinOfDamnation_SE/Mission 2":
			newConfig = firstField + "_1_0_1_0_0";
			missionStep = 2;
			break;
		case "SinOfDamnation_SE/Mission 3":
			newConfig = firstField + "_1_1_1_0_0";
			missionStep = 3;
			break;
		case "SinOfDamnation_SE/Mission 4":
			newConfig = firstField + "_1_1_1_1_0";
			missionStep = 4;
			break;
		case "SinOfDamnation_SE/Mission 5":
			newConfig = firstField + "_1_1_1_2_0";
			missionStep = 5;
			break;
		case "SinOfDamnation_SE/Mission 6":
			newConfig = firstField + "_2_1_1_2_0";
			missionStep = 6;
			break;
		case "SinOfDamnation_SE/Mission 7":
			newConfig = firstField + "_2_1_1_2_1";
			missionStep = 7;
			break;
		case "SinOfDamnation_SE/Mission 8":
			newConfig = firstField + "_2_1_2_2_1";
			missionStep = 8;
			break;
		case "SinOfDamnation_SE/Mission 9":
			newConfig = firstField + "_2_1_2_3_1";
			missionStep = 9;
			break;
		case "SinOfDamnation_SE/Mission 10":
			newConfig = firstField + "_3_1_2_3_1";
			missionStep = 10;
			break;
		case "SinOfDamnation_SE/Mission 11":
			newConfig = firstField + "_3_1_3_3_1";
			missionStep = 11;
			break;
		case "SinOfDamnation_SE/Mission 12":
			newConfig = firstField + "_3_2_3_4_1";
			missionStep = 12;
			break;
		case "SinOfDamnation_SE/Mission 13":
			newConfig = firstField + "_4_3_3_4_1";
			missionStep = 13;
			break;
		case "SinOfDamnation_SE/Mission 14":
			newConfig = firstField + "_4_4_4_4_1";
			missionStep = 14;
			break;
		case "SinOfDamnation_SE/Mission 15":
			newConfig = firstField + "_5_5_5_5_2";
			missionStep = 15;
			break;
		default:
			// Unknown missions change nothing and are not saved.
			Debug.LW("Campaign banner - unknown mission " + mission.MissionKey);
			return false;
		}
		// Only a strictly higher step is stored, so replaying a mission cannot move progress back.
		// For example, with stored step 7, finishing Mission 5 returns false.
		if (missionStep > storedStep)
		{
			PlayerProfile.Instance.CampaignBannerConfig = newConfig + "_" + missionStep;
			GarroTix.SaveGameSystem.SaveGameSystem.Instance.Save();
			return true;
		}
		return false;
	}

	public List<MissionData> GetMultiplayerMissions()
	{
		List<MissionData> list = new List<MissionData>();
		foreach (CampaignData campaignData in this.campaigns.Values)
		{
			// A campaign contributes missions only if it is multiplayer, unlocked and downloaded.
			if (!this.IsMultiplayerCampaignUnlockedDownloaded(campaignData))
			{
				continue;
			}
			foreach (MissionData missionData in campaignData.Missions.Values)
			{
				if (missionData.Multiplayer)
				{
					list.Add(missionData);
				}
			}
		}
		return list;
	}

	public bool IsMultiplayerCampaignUnlockedDownloaded(string campaignKey)
	{
		CampaignData campaign = this.GetCampaign(campaignKey);
		return campaign != null && this.IsMultiplayerCampaignUnlockedDownloaded(campaign);
	}

	public bool IsMultiplayerCampaignUnlockedDownloaded(CampaignData campaign)
	{
		return campaign.Multiplayer && this.IsCampaignUnlocked(campaign.CampaignKey) && this.IsCampaignDownloaded(campaign.CampaignKey);
	}

	public List<string> GetMultiplayerMissionKeys(int squadCount)
	{
		List<MissionData> multiplayerMissions = this.GetMultiplayerMissions();
		List<string> list = new List<string>();
		foreach (MissionData missionData in multiplayerMissions)
		{
			// A squadCount of 1 or less turns this filter off. With squadCount 3, only missions
			// whose Squads is exactly 3 are kept.
			if (squadCount > 1 && missionData.Squads != squadCount)
			{
				continue;
			}
			list.Add(missionData.MissionKey);
		}
		return list;
	}

	public bool HasMultiplayerSquads3()
	{
		// True only if this campaign exists and passes all three multiplayer conditions.
		return this.IsMultiplayerCampaignUnlockedDownloaded("HarbingerOfTorment");
	}

	/// <summary>
	/// Returns whether the campaign that's being asked for is unlocked or not
	/// </summary>
	public bool IsCampaignUnlocked(string campaignKey)
	{
		// Retrieve unlock status of campaign given its campaign key
		CampaignData campaign = this.GetCampaign(campaignKey);
		// If campaign could not be found, return false
		if (campaign == null)
		{
			return false;
		}
		// Allow all campaigns to pass if TX is running in the Unity Editor or as a debug build.
		if ((UnityEngine.Application.isEditor || UnityEngine.Debug.isDebugBuild) && !enableLocksInDebugMode)
		{
			return true;
		}
		return campaign.IsUnlocked();
	}
	
	/// <summary>
	/// Returns whether the campaign that's being asked for uses AssetBundles
	/// </summary>
	/// <param name="campaignKey"></param>
	/// <returns></returns>
	public bool IsCampaignSceneAssetBundle(string campaignKey)
	{
		CampaignData campaign = this.GetCampaign(campaignKey);
		// An unknown key gives false instead of throwing.
		return campaign != null && campaign.SceneAssetBundle;
	}

	/// <summary>
	/// Returns whether a campaign is downloaded
	/// </summary>
	/// <param name="campaignKey"></param>
	/// <returns></returns>
	public bool IsCampaignDownloaded(string campaignKey)
	{
		// All levels are downloaded.
		return true;
	}

	public CampaignData GetCampaign(string campaignKey)
	{
		// Linear scan by CampaignKey. It returns null when nothing matches, which each caller here
		// checks.
		foreach (CampaignData campaignData in this.campaigns.Values)
		{
			if (campaignData.CampaignKey == campaignKey)
			{
				return campaignData;
			}
		}
		return null;
	}
}
