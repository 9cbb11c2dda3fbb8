/*
 * Turns the player's persistent state into XML text and back. The state covers banner settings,
 * network account details, campaign unlock flags, shown tutorials and used DLC, all held on the
 * PlayerProfile, MissionController, TutorialManager and DLCSystem singletons. New first resets
 * each part of that state and then serializes it, while Save serializes the current state
 * unchanged. Load reads each section back from the root element of a parsed document. New and Save
 * only join the section fragments, so their output must be wrapped in a single root element before
 * it can go to Load. GetCloudData and SetCloudData do the same for a cloud copy that leaves out
 * network data.
 */
using System;
using UnityEngine;
using System.Xml;
using Game.Model.DLC;
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.SaveGameSystem;
using GarroTix.Core;

/// <summary>
/// Saved xml file format:
/// <Document>
/// 	<Banners>
/// 	<Network>
/// 	<UnlockedCampaigns>
/// 	<Tutorial>
/// 	<DLC>
/// </Document>
/// </summary>
public class SHSaveGameController : ISaveGameController {
	public SHSaveGameController() {
	}

	public void Init(int maxSlotNums) {
	}

	public void Delete(int slotNum) {
	}

	/// <summary>
	/// Each Generate step resets its part of the state and then calls the matching Save method, so
	/// this string and the in-memory state agree. Banners are generated before the DLC state is
	/// cleared, so the default banner still depends on DLC usage from before the reset.
	/// </summary>
	public string New() {
		string saveData = string.Empty;
        saveData += GenerateNewBanners();
        saveData += GenerateNewNetworkData();
		saveData += GenerateDefaultUnlockedCampaigns();
		saveData += GenerateDefaultTutorialData();
		saveData += GenerateDLCItems();
        GameController.CleanMemory();
        return saveData;
    }

	/// <summary>
	/// Appends the five sections in the same order as New, with no root element around them.
	/// </summary>
	public string Save() {
		var saveData = string.Empty;
        saveData += SaveBanners();
        saveData += SaveNetworkData();
		saveData += SaveUnlockedCampaigns();
		saveData += SaveTutorialData();
		saveData += SaveDLCItems();
        GameController.CleanMemory();
		return saveData;

	}

	/// <summary>
	/// If the XML cannot be parsed, this returns before any state is touched. After that, each
	/// section loads inside its own try block, so a failure in one section is only logged and the
	/// sections after it still load.
	/// </summary>
	public void Load(string gameData) {
        XmlDocument xmlDoc = null;
            
        try {
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(gameData);
        } catch (Exception ex) {
            Debug.LogError("Error parsing save data in Document.Load():\n" + ex.ToString());
            return;
        }

        try {
            // A missing Banners element yields null here, so LoadBanners throws. The exception is
            // caught below and the existing banner values stay as they are.
            XmlNode bannerXML = xmlDoc.DocumentElement.SelectSingleNode("Banners");
            LoadBanners(bannerXML);
        } catch (Exception ex) {
            Debug.LogError("Error loading/parsing banner data\n" + ex.ToString());
        }


        try {
            XmlNode playerData = xmlDoc.DocumentElement.SelectSingleNode("Network");
            LoadNetworkData(playerData);
        } catch (Exception ex) {
            Debug.LogError("Error loading/parsing network profile data\n" + ex.ToString());
        }
       

		try {
			XmlNode campaignUnlocksXml = xmlDoc.DocumentElement.SelectSingleNode("UnlockedCampaigns");
            if (campaignUnlocksXml != null)
			    LoadUnlockedCampaigns(campaignUnlocksXml);
		} catch (Exception ex) {
			Debug.LogError("Error loading/parsing unlocked campaigns data\n" + ex.ToString());
		}

		try {
			XmlNode walletXML = xmlDoc.DocumentElement.SelectSingleNode("DLC");
			LoadDLCItems(walletXML);
		} catch (Exception ex) {
			Debug.LogError("Error loading/parsing DLC data\n" + ex.ToString());
		}

		try {
			XmlNode walletXML = xmlDoc.DocumentElement.SelectSingleNode("Tutorial");
			LoadTutorialData(walletXML);
		} catch (Exception ex) {
			Debug.LogError("Error loading/parsing wallet data\n" + ex.ToString());
		}
	}

    /// <summary>
    /// The Network section is not included, so account name, password and id never go into the
    /// cloud copy.
    /// </summary>
    public static CloudData GetCloudData() {
        return new CloudData 
        { 
            Dlc = SaveDLCItems(), 
            CampaignUnlocks = SaveUnlockedCampaigns(),
            BannersData = SaveBanners(),
            TutorialData = SaveTutorialData()
        };
    }

    /// <summary>
    /// Expects the string from cloudData to have one root element with the same section children
    /// that Load reads.
    /// </summary>
    public static void SetCloudData(CloudData cloudData){
        XmlDocument xmlDoc = null;

        string cloudDataString = cloudData.GetXmlDataString();

        try {
            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(cloudDataString);
        } catch (Exception ex) {
            Debug.LogError("Error parsing save data fromCloud Document.Load(): " + cloudDataString + "\n" + ex.ToString());
            return;
        }

        try {
            XmlNode bannersNode = xmlDoc.DocumentElement.SelectSingleNode("Banners");
            LoadBanners(bannersNode);
        } catch (Exception ex) {
            Debug.LogError("Error loading/parsing banner data " + cloudDataString + "\n" + ex.ToString());
        }

        try {
            XmlNode campaignUnlocksXml = xmlDoc.DocumentElement.SelectSingleNode("UnlockedCampaigns");
            // The positive variant can only add or confirm unlocks. For example, if campaign A is
            // true locally and false in the cloud copy, A stays true, and if the cloud copy has B
            // true, B gets unlocked.
            if (campaignUnlocksXml != null)
                LoadUnlockedCampaignsPositive(campaignUnlocksXml);
        } catch (Exception ex) {
            Debug.LogError("Error loading/parsing unlocked campaigns data " + cloudDataString + "\n" + ex.ToString());
        }




        try {
            XmlNode walletXML = xmlDoc.DocumentElement.SelectSingleNode("DLC");
            LoadDLCItems(walletXML);
        } catch (Exception ex) {
            Debug.LogError("Error loading/parsing DLC data " + cloudDataString + "\n" + ex.ToString());
        }


        try {
            XmlNode tutorialXML = xmlDoc.DocumentElement.SelectSingleNode("Tutorial");
            LoadTutorialData(tutorialXML);
        } catch (Exception ex) {
            Debug.LogError("Error loading/parsing wallet data " + cloudDataString + "\n" + ex.ToString());
        }

    }

    /// <summary>
    /// The XmlDocument only acts as the factory for the elements. Only the fragment's OuterXml is
    /// returned.
    /// </summary>
    private static string SaveBanners() {
        XmlDocument xmlDoc = new XmlDocument();

        XmlElement xmlRoot = xmlDoc.CreateElement("Banners");
        XmlElement personalConfig = xmlDoc.CreateElement("Personal");
        personalConfig.InnerText = PlayerProfile.Instance.PersonalBannerConfig;
        xmlRoot.AppendChild(personalConfig);
        XmlElement campaignConfig = xmlDoc.CreateElement("Campaign");
        campaignConfig.InnerText = PlayerProfile.Instance.CampaignBannerConfig;
        xmlRoot.AppendChild(campaignConfig);
        XmlElement personalUnlock = xmlDoc.CreateElement("PersonalUnlock");
        personalUnlock.InnerText = PlayerProfile.Instance.PersonalBannerUnlocks;
        xmlRoot.AppendChild(personalUnlock);

        return xmlRoot.OuterXml;
    }

    /// <summary>
    /// Expects all three child elements. Assignments happen in order, so if Campaign is missing,
    /// PersonalBannerConfig has already been replaced before the NullReferenceException is thrown.
    /// </summary>
    private static void LoadBanners(XmlNode bannersXml) {
        PlayerProfile.Instance.PersonalBannerConfig = bannersXml.SelectSingleNode("Personal").InnerText;
        PlayerProfile.Instance.CampaignBannerConfig = bannersXml.SelectSingleNode("Campaign").InnerText;
        PlayerProfile.Instance.PersonalBannerUnlocks = bannersXml.SelectSingleNode("PersonalUnlock").InnerText;
    }

    private string GenerateNewBanners() {
        PlayerProfile.Instance.PersonalBannerConfig = GetDefaultBannerString();
        PlayerProfile.Instance.CampaignBannerConfig = "0_0_0_0_0_0_0";
        PlayerProfile.Instance.PersonalBannerUnlocks = "3_3_-1_-1_-1_-1_-1_-1_-1_-1";
        return SaveBanners();
    }

    /// <summary>
    /// The two strings differ only in their first underscore-separated field: 0 when the preorder
    /// pack is used, 1 otherwise.
    /// </summary>
    public static string GetDefaultBannerString() {
        if (DLCSystem.Instance.IsUsed(PreorderPack.ID)) {
            return "0_0-0-0_0-0-0_0-0-0_0-0-0_0-0_0-0-0_0-0-0_0-0-0";
        } else {
            return "1_0-0-0_0-0-0_0-0-0_0-0-0_0-0_0-0-0_0-0-0_0-0-0";
        }
    }

    /// <summary>
    /// All five values are stored as attributes of the Network element itself rather than as child
    /// elements.
    /// </summary>
    private static string SaveNetworkData() {
        XmlDocument xmlDoc = new XmlDocument();

        XmlElement xmlRoot = xmlDoc.CreateElement("Network");
        NetworkSettings ps = PlayerProfile.Instance.NetworkData;
        xmlRoot.SetAttribute("userName", ps.UserName);
        xmlRoot.SetAttribute("userPassword", ps.UserPassword);
        XmlHelper.SetAttribute(xmlRoot, "accountId", ps.AccountId);
        xmlRoot.SetAttribute("nickName", ps.NickName);
        XmlHelper.SetAttribute(xmlRoot, "anonymous", ps.Anonymous);

        return xmlRoot.OuterXml;
    }

    /// <summary>
    /// The fallback values match the values GenerateNewNetworkData sets, so a missing attribute
    /// reads the same as a new profile.
    /// </summary>
    private static void LoadNetworkData(XmlNode networkNode) {
        NetworkSettings ps = PlayerProfile.Instance.NetworkData;
        ps.UserName = XmlHelper.GetAttribute<string>(networkNode, "userName", string.Empty);
        ps.UserPassword = XmlHelper.GetAttribute<string>(networkNode, "userPassword", string.Empty);
        ps.AccountId = XmlHelper.GetAttribute<int>(networkNode, "accountId", -1); 
        ps.NickName = XmlHelper.GetAttribute<string>(networkNode, "nickName", string.Empty);
        ps.Anonymous = XmlHelper.GetAttribute<bool>(networkNode, "anonymous", true);
    }

    private string GenerateNewNetworkData() {
        NetworkSettings ps = PlayerProfile.Instance.NetworkData;
        ps.UserName = string.Empty;                                     
        ps.UserPassword = string.Empty;
        ps.AccountId = -1;
        ps.NickName = string.Empty;
        ps.Anonymous = true;

        return SaveNetworkData();
    }

	private static string SaveUnlockedCampaigns()
	{
		var xmlDoc = new XmlDocument();

		XmlElement xmlRoot = xmlDoc.CreateElement("UnlockedCampaigns");

		// Writes one CampaignUnlock element per entry, including entries whose state is false.
		foreach (var campInfo in MissionController.Instance.CampaignUnlocks)
		{
			XmlElement xmlNode = xmlDoc.CreateElement("CampaignUnlock");
			xmlNode.SetAttribute("id", campInfo.Key);
            XmlHelper.SetAttribute(xmlNode, "state", campInfo.Value);

			xmlRoot.AppendChild(xmlNode);
		}

		return xmlRoot.OuterXml;
	}
    
    /// <summary>
    /// The indexer adds or overwrites entries. Campaigns not listed in the XML keep their current
    /// value, and if an id appears twice, the last element wins.
    /// </summary>
    private static void LoadUnlockedCampaigns(XmlNode campaignXml)
    {
		var nodeList = campaignXml.SelectNodes("CampaignUnlock");
		foreach (XmlNode x in nodeList)
		{
            string id = XmlHelper.GetAttribute<string>(x, "id");
            bool state = XmlHelper.GetAttribute<bool>(x, "state");
			MissionController.Instance.CampaignUnlocks[id] = state;
		}
    }

    private static void LoadUnlockedCampaignsPositive(XmlNode campaignXml) {
        var nodeList = campaignXml.SelectNodes("CampaignUnlock");
        foreach (XmlNode x in nodeList) {
            string id = XmlHelper.GetAttribute<string>(x, "id");
            bool state = XmlHelper.GetAttribute<bool>(x, "state");
            if (state){
               MissionController.Instance.CampaignUnlocks[id] = state;
            }
        }                                             
    }

	/// <summary>
	/// Nothing is reset here, so a new save gets whatever unlocks MissionController holds at that
	/// moment.
	/// </summary>
	private string GenerateDefaultUnlockedCampaigns()
	{
		return SaveUnlockedCampaigns();
	}

	private string GenerateDefaultTutorialData()
	{
		TutorialManager.Instance.TutorialsShown.Clear();
		return SaveTutorialData();
	}

	/// <summary>
	/// Each shown tutorial is written as an attribute of the Tutorial element with an empty value,
	/// so the attribute names carry all the information.
	/// </summary>
	private static string SaveTutorialData()
	{
		XmlDocument xmlDoc = new XmlDocument();

		XmlNode xmlRoot = xmlDoc.CreateElement("Tutorial");

		foreach (var campInfo in TutorialManager.Instance.TutorialsShown)
		{
            XmlHelper.SetAttribute(xmlRoot, campInfo, string.Empty);
		}

		return xmlRoot.OuterXml;
	}

	private static void LoadTutorialData(XmlNode node)
	{
	}

	/// <summary>
	/// Clears the DLC state, then writes the DLC section from that state after clearing.
	/// </summary>
	private string GenerateDLCItems()
	{
		DLCSystem.Instance.Clear();
		return SaveDLCItems();
	}

	/// <summary>
	/// DLCSystem fills the element with its own children. This method only wraps it and returns the
	/// markup.
	/// </summary>
	private static string SaveDLCItems()
	{
		XmlDocument xmlDoc = new XmlDocument();

		XmlNode xmlRoot = xmlDoc.CreateElement("DLC");

		DLCSystem.Instance.SaveUsedDLC(xmlRoot);

		return xmlRoot.OuterXml;
	}

	/// <summary>
	/// Passes the node through unchanged, even when the DLC section is missing and the node is
	/// null.
	/// </summary>
	private static void LoadDLCItems(XmlNode node)
	{
		DLCSystem.Instance.LoadUsedDLC(node);
	}
}
