/*
 * Holds the gain templates read from XML and works out which gains can still be offered against a
 * list of gains already held. A single lazily created instance is reached through Instance.
 * LoadXML fills one empty buff, one XP buff, and lists of combat and weapon buffs. The
 * availability queries and the Get...Base lookups then read those templates. Until LoadXML runs,
 * only the built-in empty buff exists, so no XP, combat or weapon buff is reported as available.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.MissionGains
{
  public class GainBaseLoader
  {
    readonly string Folder = "Data/Gains";

    EmptyBuffBase emptyBuffBase;
    XPBuffBase xpBuffBase;
    List<CombatBuffBase> combatBuffBases;
    List<WeaponBuffBase> weaponBuffBases;

    #region xml keys
    readonly string DescKey = "descKey";
    readonly string NameKey = "nameKey";
    readonly string WeaponKey = "weaponId";
    readonly string TypeKey = "type";
    readonly string MinBonusKey = "minBonus";
    readonly string MaxBonusKey = "maxBonus";
    readonly string Icon = "icon";
    #endregion

    /// <summary>
    /// Private, so the only instance comes through Instance; these defaults stand until LoadXML
    /// replaces them.
    /// </summary>
    private GainBaseLoader()
    {
      // Built-in empty buff with fixed text keys and no icon, so GetEmptyBuffBase has a value
      // before any XML is loaded.
      emptyBuffBase = new EmptyBuffBase("GAME_TEXT_GAIN_EMPTYBUFF_NAME", "GAME_TEXT_GAIN_EMPTYBUFF_DESC", string.Empty);
      xpBuffBase = null;
      combatBuffBases = new List<CombatBuffBase>();
      weaponBuffBases = new List<WeaponBuffBase>();
    }

    private static GainBaseLoader instance = null;

    public static GainBaseLoader Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new GainBaseLoader();
        }
        return instance;
      }
    }

    /// <summary>
    /// Each document overwrites the single EmptyBuff and XPBuff templates, so the last document
    /// loaded decides them. CombatBuff and WeaponBuff entries are appended, so templates from all
    /// documents accumulate, and a second call appends them again. Only icon has a fallback, an
    /// empty string.
    /// </summary>
    public void LoadXML()
    {
      List<XmlDocument> xmlDocList = Storage.LoadXmlResources(Folder);
      foreach (XmlDocument xmlDoc in xmlDocList)
      {
        XmlNode rootNode = xmlDoc.DocumentElement;

        XmlNode ebNode = rootNode.SelectSingleNode("./EmptyBuff");
        string nameKeyEB = XmlHelper.GetAttribute<string>(ebNode, NameKey);
        string descKeyEB = XmlHelper.GetAttribute<string>(ebNode, DescKey);
        string iconEB = XmlHelper.GetAttribute<string>(ebNode, Icon, string.Empty);
        emptyBuffBase = new EmptyBuffBase(nameKeyEB, descKeyEB, iconEB);

        XmlNode xpNode = rootNode.SelectSingleNode("./XPBuff");
        string nameKeyXP = XmlHelper.GetAttribute<string>(xpNode, NameKey);
        string descKeyXP = XmlHelper.GetAttribute<string>(xpNode, DescKey);
        int minBonusXP = XmlHelper.GetAttribute<int>(xpNode, MinBonusKey);
        int maxBonusXP = XmlHelper.GetAttribute<int>(xpNode, MaxBonusKey);
        string iconXP = XmlHelper.GetAttribute<string>(xpNode, Icon, string.Empty);
        xpBuffBase = new XPBuffBase(nameKeyXP, descKeyXP, minBonusXP, maxBonusXP, iconXP);

        XmlNodeList cbNode = rootNode.SelectNodes("./CombatBuff");
        foreach (XmlNode item in cbNode)
        {
          string nameKeyCB = XmlHelper.GetAttribute<string>(item, NameKey);
          string descKeyCB = XmlHelper.GetAttribute<string>(item, DescKey);
          CombatBuffType typeCB = XmlHelper.GetAttribute<CombatBuffType>(item, TypeKey);
          int minBonusCB = XmlHelper.GetAttribute<int>(item, MinBonusKey);
          int maxBonusCB = XmlHelper.GetAttribute<int>(item, MaxBonusKey);
          string iconCB = XmlHelper.GetAttribute<string>(item, Icon, string.Empty);
          combatBuffBases.Add(new CombatBuffBase(nameKeyCB, descKeyCB, typeCB, minBonusCB, maxBonusCB, iconCB));
        }

        XmlNodeList wbNode = rootNode.SelectNodes("./WeaponBuff");
        foreach (XmlNode item in wbNode)
        {
          string nameKeyWB = XmlHelper.GetAttribute<string>(item, NameKey);
          string descKeyWB = XmlHelper.GetAttribute<string>(item, DescKey);
          // Read as the WeaponKitID enum but stored as its name string, which is the form
          // GetWeaponBuffAvail and GetWeaponBuffBase compare.
          WeaponKitID weaponIDWB = XmlHelper.GetAttribute<WeaponKitID>(item, WeaponKey);
          WeaponBuffType typeWB = XmlHelper.GetAttribute<WeaponBuffType>(item, TypeKey);
          int minBonusWB = XmlHelper.GetAttribute<int>(item, MinBonusKey);
          int maxBonusWB = XmlHelper.GetAttribute<int>(item, MaxBonusKey);
          string iconWB = XmlHelper.GetAttribute<string>(item, Icon, string.Empty);
          weaponBuffBases.Add(new WeaponBuffBase(nameKeyWB, descKeyWB, typeWB, weaponIDWB.ToString(),minBonusWB, maxBonusWB,iconWB));
        }
      }
    }

    /// <summary>
    /// Empty is always offered; each other type is added only if its query finds a template not yet
    /// held. Example: XP buff held, every combat type held, one weapon buff free gives Empty,
    /// WeaponBuff.
    /// </summary>
    public List<GainType> GetAvailableGainTypes(List<Gain> currentGains)
    {
      List<GainType> gainsAvailable = new List<GainType>();

      gainsAvailable.Add(GainType.Empty);

      if (GetXPBuffAvail(currentGains) != null)
      {
        gainsAvailable.Add(GainType.XPBuff);
      }
      if (GetCombatBuffAvail(currentGains).Count > 0)
      {
        gainsAvailable.Add(GainType.CombatBuff);
      }
      if (GetWeaponBuffAvail(currentGains).Count > 0)
      {
        gainsAvailable.Add(GainType.WeaponBuff);
      }

      return gainsAvailable;
    }

    /// <summary>
    /// Null both when any held gain is an XP buff and when no XP template is loaded, so at most one
    /// XP buff is offered.
    /// </summary>
    public XPBuffBase GetXPBuffAvail(List<Gain> gains)
    {
      Predicate<Gain> aid = gain => gain.GainType == GainType.XPBuff;
      if (gains.Find(aid) != null)
      {
        return null;
      }
      else
      {
        return xpBuffBase;
      }
    }

    /// <summary>
    /// A template is dropped when any held CombatBuff has the same BuffType, so templates sharing a
    /// type are kept or dropped together. A null list throws.
    /// </summary>
    public List<CombatBuffBase> GetCombatBuffAvail(List<Gain> currentGains)
    {
      List<CombatBuffBase> result = new List<CombatBuffBase>();

      foreach (CombatBuffBase buffBase in combatBuffBases)
      {
        if(currentGains.Find(gain=> { if (gain.GainType != GainType.CombatBuff) { return false; } CombatBuff buff = gain.GainBuff as CombatBuff; return (buff != null && buff.BuffType == buffBase.BuffType); })==null)
        {
          result.Add(buffBase);
        }
      }

      return result;
    }

    /// <summary>
    /// A held WeaponBuff blocks a template only when both BuffType and WeaponId match, so the same
    /// buff type stays available for other weapons.
    /// </summary>
    public List<WeaponBuffBase> GetWeaponBuffAvail(List<Gain> currentGains)
    {
      List<WeaponBuffBase> result = new List<WeaponBuffBase>();

      foreach (WeaponBuffBase buffBase in weaponBuffBases)
      {
        if (currentGains.Find(gain => { if (gain.GainType != GainType.WeaponBuff) { return false; } WeaponBuff buff = gain.GainBuff as WeaponBuff; return (buff != null && buff.BuffType == buffBase.BuffType && buff.WeaponId == buffBase.WeaponId); }) == null)
        {
          result.Add(buffBase);
        }
      }

      return result;
    }

    public EmptyBuffBase GetEmptyBuffBase()
    {
      return emptyBuffBase;
    }

    public XPBuffBase GetXPBuffBase()
    {
      return xpBuffBase;
    }

    /// <summary>
    /// First template of that type, or null if none was loaded.
    /// </summary>
    public CombatBuffBase GetCombatBuffBase(CombatBuffType buffType)
    {
      return combatBuffBases.Find(buffBase => buffBase.BuffType == buffType);
    }

    /// <summary>
    /// weaponId must be the WeaponKitID name string stored by LoadXML; returns the first match or
    /// null.
    /// </summary>
    public WeaponBuffBase GetWeaponBuffBase(WeaponBuffType buffType, string weaponId)
    {
      return weaponBuffBases.Find(buffBase => buffBase.WeaponId == weaponId && buffBase.BuffType == buffType);
    }
  }
}
