/*
 * Describes one mission of a campaign: its keys, deploy rules, unlock relations, debriefing and
 * briefing text, all read from XML by CreateFromXml. The owning CampaignData calls CreateFromXml
 * with the id it assigns and its own flash mission chance as the fallback. Briefing text comes
 * either from a separate resource file or from the mission node's parent, depending on the current
 * game mode. Objective text is stored raw and later turned into display text by
 * ParseObjectiveText, which evaluates embedded expressions between MissionControlManager setup and
 * cleanup. Campaign, TextureKey and IsUnlocked read shared singletons at call time rather than
 * cached values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EvteLio.MissionControlSystem;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class MissionData
{
    private MissionType type = MissionType.Normal;

    private int missionId = -1;
    private int campaignId = -1;
    private int flashMissionChance = 50;
    private string missionKey = string.Empty;
    private string nameKey = string.Empty;
    private string descriptionKey = string.Empty;
    private bool defaultUnlocked = false;
    private bool multiplayer = false;
    private bool coop = false;
    private int squads = 0;
    /// <summary>
    /// Starts at 1 and changes only when the XML has a difficulty attribute.
    /// </summary>
    private int difficulty = 1;
    private int minDeploy = 1;
    private bool heavyDeploy = false;
    private string debriefing = string.Empty;

    public string ObjectivesText { get; private set; }
    public string ObjectivesTextParsed { get; private set; }
    public List<string> BriefingPages { get; private set; }
    public List<string> MissionUnlocks { get; private set; }
    public List<string> MissionLocks { get; private set; }
    public List<string> UnlockParts { get; private set; }
    public List<string> UnlockDependencies { get; private set; }

    public MissionData(int id, int campaignId, string key, string nameKey, string descriptionKey, bool defaultUnlocked, bool multiplayer, bool coop, int squads, int minDeploy, bool heavyDeploy)
    {
        this.missionId = id;
        this.campaignId = campaignId;
        this.missionKey = key;
        this.nameKey = nameKey;
        this.descriptionKey = descriptionKey;
        this.defaultUnlocked = defaultUnlocked;
        this.multiplayer = multiplayer;
        this.coop = coop;
        this.squads = squads;
        this.minDeploy = minDeploy;
        this.heavyDeploy = heavyDeploy;
        this.MissionUnlocks = new List<string>();
        this.MissionLocks = new List<string>();
        this.UnlockParts = new List<string>();
        this.UnlockDependencies = new List<string>();
        this.ObjectivesText = string.Empty;
        this.ObjectivesTextParsed = string.Empty;
        this.BriefingPages = new List<string>();
    }

    public   int     CampaignId { get { return this.campaignId; } }
    public   int     MissionId { get { return this.missionId; } }
    public   string  MissionKey { get { return this.missionKey; } }

    public   MissionType Type { get { return type; } }
    public   string LocalizedName { get { return Localizer.GetText(this.nameKey); } }
    public string LocalizedDescription { get { return Localizer.GetText(this.descriptionKey); } }

    public   string  NameKey { get { return this.nameKey; } }

    public   bool    Multiplayer { get { return this.multiplayer; } }
    public bool Coop { get { return this.coop; } }
    public   int     Squads { get { return this.squads; } }
    public bool DefaultUnlocked { get { return this.defaultUnlocked; } }
    /// <summary>
    /// The campaign texture key followed by the one-based mission number; for example, key "tex"
    /// with mission id 0 gives "tex1".
    /// </summary>
    public   string  TextureKey { get { return this.Campaign.TextureKey + (this.missionId + 1); } }

    /// <summary>
    /// Looks up the campaign by id in MissionController.Instance.Campaigns on every access, so that
    /// collection must already contain this mission's campaign id.
    /// </summary>
    public CampaignData Campaign { get { return MissionController.Instance.Campaigns[this.campaignId]; } }

    public int Difficulty
    {
        get { return difficulty; }
        // Clamped to 0–10; for example, an XML value of 12 is stored as 10.
        set { difficulty = Mathf.Clamp(value, 0, 10); }
    }

    public int FlashMissionChance
    {
        get { return flashMissionChance; }
        set { flashMissionChance = Mathf.Clamp(value, 0, 100); }
    }

    public string Debriefing { get { return debriefing; } }
    public int MinDeploy { get { return minDeploy; } }
    public bool HeavyDeploy { get { return heavyDeploy; } }

    /// <summary>
    /// Root folder for resource loads; LoadMissionBriefing appends "Briefings/" and the mission key
    /// to it.
    /// </summary>
    private static string PathToDataFiles = "Data/Levels/";

    public static MissionData CreateFromXml(int id, int campaignId, XmlNode node, int defaultFlashMissionChance)
    {
        // Absent minDeploy and heavyDeploy attributes fall back to 1 and false; the other
        // attributes use XmlHelper's default-less overload.
        MissionData mission = new MissionData(id, campaignId,
            XmlHelper.GetAttribute<string>(node, "key"),
            XmlHelper.GetAttribute<string>(node, "nameKey"),
            XmlHelper.GetAttribute<string>(node, "descriptionKey"),
            XmlHelper.GetAttribute<bool>(node, "defaultUnlocked"),
            XmlHelper.GetAttribute<bool>(node, "multiplayer"),
            XmlHelper.GetAttribute<bool>(node, "coop"),
            XmlHelper.GetAttribute<int>(node, "squads"),
            XmlHelper.GetAttribute<int>(node, "minDeploy", 1),
            XmlHelper.GetAttribute<bool>(node, "heavyDeploy", false)
            );

        // The type stays Normal unless the attribute is present, in which case XmlHelper converts
        // it to MissionType.
        if (XmlHelper.HasAttribute(node, "type"))
        {
            mission.type = XmlHelper.GetAttribute<MissionType>(node, "type");
        }

        if (XmlHelper.HasAttribute(node, "difficulty"))
        {
            mission.Difficulty = XmlHelper.GetAttribute<int>(node, "difficulty");
        }

        // The mission's own value wins; otherwise the campaign chance passed in by AddMission is
        // used. Both paths go through the clamping setter.
        if (XmlHelper.HasAttribute(node, "flashMissionChance"))
        {
            mission.FlashMissionChance = XmlHelper.GetAttribute<int>(node, "flashMissionChance");
        }
        else
        {
            mission.FlashMissionChance = defaultFlashMissionChance;
        }


        // Child elements are matched by exact name, and any other name is ignored here. Each list
        // keeps the document order of its keys, and a repeated name is kept once, at its first
        // position.
        foreach (XmlNode childNode in node)
        {
            if (childNode.Name == "Unlock")
            {
                string unlockKey = XmlHelper.GetAttribute<string>(childNode, "name");

                // Only add the unlock if it's not already in the list
                if (!mission.MissionUnlocks.Contains(unlockKey))
                {
                    mission.MissionUnlocks.Add(unlockKey);
                }
            }
            else if (childNode.Name == "Lock")
            {
                string lockKey = XmlHelper.GetAttribute<string>(childNode, "name");

                // Only add the lock if it's not already in the list
                if (!mission.MissionLocks.Contains(lockKey))
                {
                    mission.MissionLocks.Add(lockKey);
                }
            }
            else if (childNode.Name == "UnlockPart")
            {
                string unlockKey = XmlHelper.GetAttribute<string>(childNode, "name");

                // Only add the unlock if it's not already in the list
                if (!mission.UnlockParts.Contains(unlockKey))
                {
                    mission.UnlockParts.Add(unlockKey);
                }
            }
            else if (childNode.Name == "UnlockDependency")
            {
                string unlockKey = XmlHelper.GetAttribute<string>(childNode, "name");

                // Only add the unlock if it's not already in the list
                if (!mission.UnlockDependencies.Contains(unlockKey))
                {
                    mission.UnlockDependencies.Add(unlockKey);
                }
            }
            else if (childNode.Name == "StoryTexts")
            {
                // Only the debriefing attribute is read. If several StoryTexts children exist, the
                // last one wins, and a missing attribute resets the debriefing to empty.
                string missoinDebrief = XmlHelper.GetAttribute<string>(childNode, "debriefing", string.Empty);

                mission.debriefing = missoinDebrief;
            }
        }

        // Briefing
        XmlNode briefingNode = LoadMissionBriefing(mission, node);
        // Null when no briefing applies, in which case BriefingPages and ObjectivesText stay
        // empty.
        if (briefingNode != null)
        {
            foreach (XmlNode textNode in briefingNode.ChildNodes)
            {
                if (textNode.NodeType == XmlNodeType.Comment)
                    continue;
                switch (textNode.Name)
                {
                    case "Text":
                        {
                            // Each Text element must carry both target and textKey attributes.
                            string targetType = textNode.Attributes["target"].InnerText;
                            string textKey = textNode.Attributes["textKey"].InnerText;

                            // Texts are localized at load time, so pages hold display strings in
                            // document order. A target other than "page" or "objectives" is
                            // ignored.
                            if (targetType == "page")
                            {
                                mission.BriefingPages.Add(Localizer.GetText(textKey));
                            }
                            // A later objectives entry replaces an earlier one.
                            if (targetType == "objectives")
                            {
                                mission.ObjectivesText = Localizer.GetText(textKey);
                            }

                            break;
                        }
                }
            }
        }

        return mission;
    }

    private static XmlNode LoadMissionBriefing(MissionData mission, XmlNode node)
    {
        XmlNode storedBriefNode = null;

        // A missing SHModel is treated like Normal mode. In Normal mode the briefing is a separate
        // resource named after the mission key; for example, key M1 loads
        // Data/Levels/Briefings/M1. Modes other than Normal and Endless return null.
        if (SHModel.Instance == null || SHModel.Instance.CurrentGameMode == GameMode.Normal)
        {
            string missionBriefFile = PathToDataFiles + "Briefings/" + mission.MissionKey;
            // Resources.Load probes for the resource first; if nothing is found, no XML is loaded
            // and the result stays null.
            bool isMissionBriefExist = Resources.Load(missionBriefFile) != null;
            if (isMissionBriefExist)
            {
                XmlDocument doc = Storage.LoadXmlResource(missionBriefFile);
                storedBriefNode = doc.DocumentElement;
            }
        }
        else if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
        {
            // In Endless mode the briefing is the Briefing child of the mission node's parent, so
            // every mission under that parent gets the same one.
            storedBriefNode = node.ParentNode.SelectSingleNode("Briefing");
        }

        return storedBriefNode;
    }

    public bool IsUnlocked()
    {
        // Reads unlock state from WorldModel by campaign key and mission key; DefaultUnlocked and
        // the unlock lists held here are not consulted.
        return WorldModel.Instance.GetCampaign(Campaign.CampaignKey).GetMission(MissionKey).Unlocked;
    }

    public void ParseObjectiveText()
    {
        // Call after CreateFromXml has filled ObjectivesText. Otherwise the empty default is
        // parsed and ObjectivesTextParsed stays empty.
        ObjectivesTextParsed = ParseObjectiveText(this.ObjectivesText);
    }

    public string ParseObjectiveText(string text)
    {
        // Empty text returns before MissionControlManager is initialized, so neither setup nor
        // cleanup runs for it.
        if (text == string.Empty)
        {
            return string.Empty;
        }

        // Prepares the state that the expressions are parsed and evaluated against. CleanUp at the
        // end may only run after every Value has been read.
        MissionControlManager.InitializeForMissionBriefing();

        List<Expression> exprs = new List<Expression>();

        string temp = text;

        int startIdx = 0;
        int endIdx = 0;
        // Rewrites each {expression} as {n}, where n is the expression's index in exprs, then
        // advances one past the brace just kept. Trace for "Kill {a} of {b}": '{' is at 5 and '}'
        // at 7, so "a" is parsed and temp becomes "Kill {0} of {b}". The search resumes at 6,
        // finds '{' at 12, and gives "Kill {1}" for b.
        for (; startIdx > -1; ++startIdx)
        {
            startIdx = temp.IndexOf('{', startIdx);

            if (startIdx < 0)
            { break; }

            // The first '}' after the opening brace closes the tag, so every '{' must have a later
            // '}'.
            endIdx = temp.IndexOf('}', startIdx);

            int length = endIdx - startIdx;

            // Takes the length - 1 characters strictly between the braces.
            exprs.Add(Expression.Parse(temp.Substring(startIdx + 1, length - 1)));

            // Keeps text up to and including '{', appends the index, then resumes at the old '}'.
            // Only the tag's inner text changes length.
            string tempReplaceTag = temp.Substring(0, startIdx + 1) + (exprs.Count - 1);
            temp = tempReplaceTag + temp.Substring(endIdx);
        }

        string retVal = temp;

        for (int i = 0; i < exprs.Count; ++i)
        {
            // Each {i} tag is replaced by the value of expression i, converted to a string; for
            // example, {0} becomes the evaluated value of a.
            retVal = retVal.Replace("{" + i + "}", string.Empty + exprs[i].Value);
        }

        // Runs only after all values have been substituted, since evaluation depends on the state
        // set up by InitializeForMissionBriefing.
        MissionControlManager.Instance.CleanUp();

        return retVal;
    }
}
