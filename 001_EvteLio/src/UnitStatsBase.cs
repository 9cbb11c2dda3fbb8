using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Stats of a unit definition (the "Stats" node of a unit in units.xml), also used as a set of
/// stat changes (a skill's ModifiedStats), where a stat that is not given reads as 0.
/// </summary>
[Serializable]
public class UnitStatsBase : StatsHolder
{
	public static readonly string WeaponSkill = "WeaponSkill";
	public static readonly string BallisticSkill = "BallisticSkill";
	public static readonly string Toughness = "Toughness";
	public static readonly string Agility = "Agility";
	public static readonly string Perception = "Perception";
	public static readonly string Willpower = "Willpower";
	public static readonly string BaseAP = "BaseAP";
	public static readonly string Wounds = "Wounds";
	public static readonly string Level = "Level";
	public static readonly string XP = "XP";
	public static readonly string Head = "Head";
	public static readonly string Body = "Body";
	public static readonly string Adornment = "Adornment";
	public static readonly string WeaponKit1 = "WeaponKit1";
	public static readonly string WeaponKit2 = "WeaponKit2";
	public static readonly string ObjectUnit = "ObjectUnit";
	public static readonly string ObjectId = "ObjectId";
	public static readonly string BlockMovement = "BlockMovement";
	public static readonly string BlockLoS = "BlockLoS";
	public static readonly string StaticUnit = "StaticUnit";
	public static readonly string AcidMaw = "AcidMaw";
	public static readonly string Interact = "Interact";
	public static readonly string LogicObject = "LogicObject";

	/// <summary>
	/// Every stat with its default; the default's type is the stat's type. Level starts at 1.
	/// </summary>
	private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>
	{
		{ WeaponSkill, 0 },
		{ BallisticSkill, 0 },
		{ Toughness, 0 },
		{ Agility, 0 },
		{ Perception, 0 },
		{ Willpower, 0 },
		{ BaseAP, 0 },
		{ Wounds, 1 },
		{ Level, 1 },
		{ XP, 0 },
		{ Head, 0 },
		{ Body, 0 },
		{ Adornment, 0 },
		{ WeaponKit1, string.Empty },
		{ WeaponKit2, string.Empty },
		{ ObjectUnit, false },
		{ ObjectId, string.Empty },
		{ BlockMovement, false },
		{ BlockLoS, false },
		{ StaticUnit, false },
		{ AcidMaw, false },
		{ Interact, string.Empty },
		{ LogicObject, string.Empty },
	};

	/// <summary>
	/// With withDefaults every stat is set (a definition); without, only the stats the node gives
	/// (a set of changes). A null node gives the defaults or nothing.
	/// </summary>
	public static UnitStatsBase FromXml(XmlNode node, bool withDefaults)
	{
		UnitStatsBase stats = new UnitStatsBase();
		if (withDefaults)
		{
			stats.ReadXml(node, defaults);
		}
		else
		{
			stats.ReadXmlPresent(node, defaults);
		}
		return stats;
	}

	public string GetWeaponKit1()
	{
		return GetStringValue(WeaponKit1);
	}

	public string GetWeaponKit2()
	{
		return GetStringValue(WeaponKit2);
	}

	public UnitStatsBase Clone()
	{
		UnitStatsBase clone = new UnitStatsBase();
		CopyTo(clone);
		return clone;
	}
}
