/*
 * Builds a table of weapon kits, keyed by id, from every XML document that
 * Storage.LoadXmlResources returns for the items folder. LoadXML passes each document to ParseXml,
 * which reads three default attributes from the root and hands each WeaponKit child to
 * ParseWeaponKitXml. That method fills a WeaponKit, or returns null when the kit's Type is not
 * accepted. A later kit with the same id overwrites an earlier one. LoadXML must run before
 * GetWeaponKit can find anything.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

public class WeaponKitsLoader
{
	/// <summary>
	/// Created on the first read of Instance.
	/// </summary>
	private static WeaponKitsLoader instance;

	private readonly string folder = "Data/Items";
	
	/// <summary>
	/// Filled only by ParseXml. Entries are added or replaced, never removed.
	/// </summary>
	private Dictionary<string, WeaponKit> weaponKits = new Dictionary<string, WeaponKit>();

	public WeaponKitsLoader()
	{
	}

	/// <summary>
	/// ParseWeaponKitXml accepts only these three Type values. The comparison is ordinal and
	/// case-sensitive.
	/// </summary>
	public static readonly string WeaponType = "Weapon";
	public static readonly string KitType = "Kit";
	public static readonly string ShieldType = "Shield";

	/// <summary>
	/// Returns the live dictionary, not a copy, so changes made by callers affect later lookups.
	/// </summary>
	public Dictionary<string, WeaponKit> WeaponKits
	{
		get { return weaponKits; }
	}

	/// <summary>
	/// A null or empty id returns null without logging. An id that is not loaded logs an error and
	/// also returns null.
	/// </summary>
	public WeaponKit GetWeaponKit(string id)
	{
		if (null == id || id == string.Empty)
		{
			return null;
		}

		if (!weaponKits.ContainsKey(id))
		{
			Debug.LogError("Weapon not found in weapons.xml: " + id);
			return null;
		}

		return weaponKits[id];
	}

	/// <summary>
	/// Creating the instance does not load any data. The table stays empty until LoadXML is called.
	/// </summary>
	public static WeaponKitsLoader Instance
    {
		get { 
			if (instance == null) 
			{
				instance = new WeaponKitsLoader ();
			}

			return instance;
		}
	}

	/// <summary>
	/// Calling this again reparses every file and overwrites kits whose ids repeat.
	/// </summary>
	public void LoadXML() 
	{
		var files = Storage.LoadXmlResources(folder);

		foreach (var weaponsFile in files)
		{
			ParseXml(weaponsFile);
		}
	}

	private void ParseXml(XmlDocument file)
	{
		var root = file.DocumentElement;

		// Every root must carry all three attributes. A missing attribute gives a null from the
		// indexer, and reading InnerText on it throws.
		var defaultActionClass = root.Attributes["defaultActionClass"].InnerText;
		var defaultViewClass = root.Attributes["defaultViewClass"].InnerText;
		var defaultAnimation = root.Attributes["defaultAnimation"].InnerText;

		// Only direct children named WeaponKit are parsed.
		var weaponKitNodes = root.SelectNodes("./WeaponKit");

		foreach (XmlNode wkXml in weaponKitNodes)
		{
			WeaponKit wk = ParseWeaponKitXml(wkXml, defaultActionClass, defaultViewClass, defaultAnimation);
			if (wk != null) weaponKits[wk.Id] = wk;
		}
	}

	private WeaponKit ParseWeaponKitXml(XmlNode node, string defaultActionClass, string defaultViewClass, string defaultAnimation)
	{
		// The Type checked below is whatever ParseItemDataXml leaves on this kit.
		var weaponKit = new WeaponKit();

		var shortName = XmlHelper.GetAttribute(node, "shortName", string.Empty);

		ItemBaseData.ParseItemDataXml(node, weaponKit);

		var widgetIcon = "DefaultWeaponGameIcon";

		if (node["WidgetIcon"] != null)
		{
			widgetIcon = node["WidgetIcon"].InnerText;
		}

		var relicIcon = string.Empty;
		if (node["RelicIcon"] != null)
		{
			relicIcon = node["RelicIcon"].InnerText;
		}

		var ammoIconPrimary = "DefaultWeaponGameIcon";
		var ammoIconSecondary = "DefaultWeaponGameIcon";

		var ammoIconNode = node["AmmoIcon"];
		if (ammoIconNode != null)
		{
			ammoIconPrimary = XmlHelper.GetAttribute(ammoIconNode, "primary", ammoIconPrimary);
			ammoIconSecondary = XmlHelper.GetAttribute(ammoIconNode, "secondary", ammoIconSecondary);
		}

		var isSecondary = XmlHelper.GetAttribute(node, "isSecondary", false);

		if (!weaponKit.Type.Equals(WeaponType) && !weaponKit.Type.Equals(KitType) && !weaponKit.Type.Equals(ShieldType))
		{
			Debug.LogError("Unknown/invalid weapon kit type: " + weaponKit.Type + " for name: " + weaponKit.NameKey);
			return null;
		}

		weaponKit.ShortName = shortName;
		weaponKit.RelicIcon = relicIcon;
		weaponKit.WidgetIcon = widgetIcon;
		weaponKit.AmmoIconPrimary = ammoIconPrimary;
		weaponKit.AmmoIconSecondary = ammoIconSecondary;
		weaponKit.IsSecondary = isSecondary;

		weaponKit.Stats = WeaponKitStatsBase.FromXml(node);

		// These defaults are set first so that ActionClass or ViewClass child elements, read
		// further down, can override them.
		weaponKit.ActionClass = defaultActionClass;
		weaponKit.ViewClass = defaultViewClass;

		weaponKit.AnimationNames = new Dictionary<AnimationActions, AnimationDescriptor>();

		var animationNodes = node.SelectNodes("./Animation");

		foreach (XmlNode animNode in animationNodes)
		{
			// Used only when the node has no action attribute. For example, Range 3 gives Attack,
			// while Range 1 gives CloseAttack. A repeated action replaces the earlier entry.
			var defaultAnimationAction = (weaponKit.Stats.GetIntValue(WeaponKitStatsBase.Range) > 1) ? AnimationActions.Attack : AnimationActions.CloseAttack;
			var animationAction = XmlHelper.GetAttribute<AnimationActions>(animNode, "action", defaultAnimationAction);
			var wrap = XmlHelper.GetAttribute<WrapMode>(animNode, "wrap", WrapMode.Default);
			var random = XmlHelper.GetAttribute<int>(animNode, "autoRandom", 0);
			var name = animNode.InnerText;

			weaponKit.AnimationNames[animationAction] = new AnimationDescriptor(wrap, animationAction, animationAction.ToString(), name, random);
		}

		weaponKit.AdditionalPrefabs = new Dictionary<UnitChapter, string>();
		var mutationNodes = node.SelectNodes("./Prefab");
		foreach (XmlNode mutNode in mutationNodes)
		{
			// Read without a fallback value. When a chapter repeats, the last Prefab for it wins.
			var chapter = XmlHelper.GetAttribute<UnitChapter>(mutNode, "chapter");
			weaponKit.AdditionalPrefabs[chapter] = mutNode.InnerText;
		}

		weaponKit.ExtendedModes = new List<WeaponKit.ExtendedModeClass> ();
		var extendedModeNodes = node.SelectNodes ("./ExtendedMode");
		foreach (XmlNode extModeNode in extendedModeNodes) 
		{
			var name = XmlHelper.GetAttribute (extModeNode, "nameKey", "Extended Mode");
			int apCost;
			// The literal text "max" gives int.MaxValue. Any other value is read as an int, with 1
			// as the default.
			if (XmlHelper.GetAttribute (extModeNode, "apCost", string.Empty) == "max") {
				apCost = int.MaxValue;
			}
			else {
				apCost = XmlHelper.GetAttribute (extModeNode, "apCost", 1);
			}
			
			int attacks = StatsHolder.GetXMLIntValue (extModeNode, WeaponKitStatsBase.Attacks, 1);

			int attackBonus = StatsHolder.GetXMLIntValue (extModeNode, WeaponKitStatsBase.AttackBonus, 0);
			bool suppression = StatsHolder.GetXMLBoolValue (extModeNode, WeaponKitStatsBase.Suppression, false);
			FireTemplateId templateId = StatsHolder.GetXMLTemplateIdValue (extModeNode, WeaponKitStatsBase.TemplateId, FireTemplateId.None);
			UnitChapter chapter = StatsHolder.GetXMLEnumValue<UnitChapter> (extModeNode, "Chapter", UnitChapter.None);
			var extMode = new WeaponKit.ExtendedModeClass(extModeNode, name, apCost, templateId, attacks, attackBonus, suppression, chapter);
			// Item data is parsed onto the mode after it is constructed, so it adds to what the
			// constructor set.
			ItemBaseData.ParseItemDataXml(extModeNode, extMode);
			weaponKit.ExtendedModes.Add (extMode);
		}

		if (node["ActionClass"] != null)
		{
			weaponKit.ActionClass = node["ActionClass"].InnerText;
		}

		if (node["ViewClass"] != null)
		{
			weaponKit.ViewClass = node["ViewClass"].InnerText;
		}

		// When an effect element is absent, the matching effect property is left unset.
		if (node["EffectUnit"] != null)
		{
			weaponKit.UnitEffect = UnitStatsModifier.FromXml(node["EffectUnit"]);
		}

		if (node["EffectTargetUnit"] != null)
		{
			weaponKit.TargetUnitEffect = UnitStatsModifier.FromXml(node["EffectTargetUnit"]);
		}

		return weaponKit;
	}
}
