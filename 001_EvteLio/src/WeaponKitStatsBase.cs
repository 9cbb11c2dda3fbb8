using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Stats of a weapon kit node in the weapons files, read from its attributes. Weapons use the
/// attack stats, kits (equipment and mission items) the item flags.
/// </summary>
[Serializable]
public class WeaponKitStatsBase : StatsHolder
{
	/// <summary>
	/// How the weapon deals with closed doors: Never cannot attack doors, Normal can attack
	/// ordinary doors, Always can also break sealed doors and destroys a door it hits for sure.
	/// </summary>
	public enum DestroyDoorsMode
	{
		Never,
		Normal,
		Always
	}

	// attack
	public static readonly string Range = "Range";
	public static readonly string RangeMin = "RangeMin";
	public static readonly string Attacks = "Attacks";
	public static readonly string AttackBonus = "AttackBonus";
	public static readonly string Damage = "Damage";
	public static readonly string ApCost = "ApCost";
	public static readonly string TemplateId = "TemplateId";
	public static readonly string BlastArea = "BlastArea";
	public static readonly string DestroyDoors = "DestroyDoors";
	public static readonly string AirDuctAttack = "AirDuctAttack";
	public static readonly string SingleShot = "SingleShot";
	public static readonly string Suppression = "Suppression";
	// ammo and heat
	public static readonly string Ammo = "Ammo";
	public static readonly string Clips = "Clips";
	public static readonly string ReloadCost = "ReloadCost";
	public static readonly string Overheat = "Overheat";
	public static readonly string HeatPerAttack = "HeatPerAttack";
	public static readonly string Jam = "Jam";
	public static readonly string Malfunction = "Malfunction";
	public static readonly string Volatile = "Volatile";
	// ways of use
	public static readonly string SustainedFire = "SustainedFire";
	public static readonly string Overwatch = "Overwatch";
	public static readonly string MoveCombine = "MoveCombine";
	public static readonly string Heavy = "Heavy";
	public static readonly string Hook = "Hook";
	public static readonly string Shield = "Shield";
	public static readonly string CombiBolter = "CombiBolter";
	public static readonly string SecondaryWeaponId = "SecondaryWeaponId";
	// kits
	public static readonly string MissionItem = "MissionItem";
	public static readonly string UnitObjectItem = "UnitObjectItem";
	public static readonly string Activate = "Activate";
	public static readonly string CanDrop = "CanDrop";

	/// <summary>
	/// Every stat with its default; the default's type is the stat's type.
	/// </summary>
	private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>
	{
		{ Range, 1 },
		{ RangeMin, 0 },
		{ Attacks, 1 },
		{ AttackBonus, 0 },
		{ Damage, 1 },
		{ ApCost, 1 },
		{ TemplateId, FireTemplateId.None },
		{ BlastArea, 0 },
		{ DestroyDoors, DestroyDoorsMode.Normal },
		{ AirDuctAttack, false },
		{ SingleShot, true },
		{ Suppression, false },
		{ Ammo, 0 },
		{ Clips, 0 },
		{ ReloadCost, 1 },
		{ Overheat, 0 },
		{ HeatPerAttack, 0 },
		{ Jam, false },
		{ Malfunction, false },
		{ Volatile, false },
		{ SustainedFire, false },
		{ Overwatch, false },
		{ MoveCombine, false },
		{ Heavy, false },
		{ Hook, false },
		{ Shield, false },
		{ CombiBolter, false },
		{ SecondaryWeaponId, string.Empty },
		{ MissionItem, false },
		{ UnitObjectItem, false },
		{ Activate, false },
		{ CanDrop, false },
	};

	public static WeaponKitStatsBase FromXml(XmlNode node)
	{
		WeaponKitStatsBase stats = new WeaponKitStatsBase();
		stats.ReadXml(node, defaults);
		return stats;
	}
}
