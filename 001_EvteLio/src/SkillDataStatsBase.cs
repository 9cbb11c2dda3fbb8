/*
 * Names every stat a skill can carry as a string key and gives each key a default in one static
 * table: 26 numbers at 0 and 9 abilities at false. FromXml is the only way shown to build an
 * instance. It makes a fresh holder and hands the skill node and that table to the inherited
 * ReadXml, so the table sets which stats a skill has. SkillDataLoader calls FromXml once for each
 * Skill node it reads from Data/Skills.
 */
using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Stats of a skill or psychic power (costs, range, damage) and the bonuses a skill gives the unit
/// that has it. A unit's own skill bonuses are kept in the same form, summed over its skills.
/// </summary>
[Serializable]
public class SkillDataStatsBase : StatsHolder
{
	/// <summary>
	/// Each key's text is the same as its field name, and the key is used again in the defaults
	/// table below, so a new stat needs both a field here and an entry there.
	/// </summary>
	public static readonly string APCost = "APCost";
	public static readonly string PSICost = "PSICost";
	public static readonly string Range = "Range";
	public static readonly string MinRange = "MinRange";
	public static readonly string Damage = "Damage";
	public static readonly string Protection = "Protection";
	public static readonly string RangedHitChanceBonus = "RangedHitChanceBonus";
	public static readonly string SustainedFireHitChanceBonus = "SustainedFireHitChanceBonus";
	public static readonly string OverwatchHitChanceBonus = "OverwatchHitChanceBonus";
	public static readonly string AssaultCannonHitChanceBonus = "AssaultCannonHitChanceBonus";
	public static readonly string PlasmaCannonHitChanceBonus = "PlasmaCannonHitChanceBonus";
	public static readonly string BolterHitChanceBonus = "BolterHitChanceBonus";
	public static readonly string PlasmaVolatileChanceBonus = "PlasmaVolatileChanceBonus";
	public static readonly string MeleeHitChanceBonus = "MeleeHitChanceBonus";
	public static readonly string SwordHitChanceBonus = "SwordHitChanceBonus";
	public static readonly string AxeHitChanceBonus = "AxeHitChanceBonus";
	public static readonly string HammerHitChanceBonus = "HammerHitChanceBonus";
	public static readonly string ClawsHitChanceBonus = "ClawsHitChanceBonus";
	/// <summary>
	/// Multipliers default to 0 like the other numbers, so a skill that names none of them carries
	/// 0 for them.
	/// </summary>
	public static readonly string BroodlordDamageMultiplier = "BroodlordDamageMultiplier";
	public static readonly string HeatDecreaseMultiplier = "HeatDecreaseMultiplier";
	public static readonly string CommandRangeBonus = "CommandRangeBonus";
	public static readonly string PsiBonus = "PsiBonus";
	public static readonly string PerceptionBonus = "PerceptionBonus";
	public static readonly string HeavyFlamerAmmoBonus = "HeavyFlamerAmmoBonus";
	public static readonly string BroodlordPoisonPercent = "BroodlordPoisonPercent";
	public static readonly string GenestealerPoisonPercent = "GenestealerPoisonPercent";
	/// <summary>
	/// From here on the keys are on/off abilities, which default to false rather than 0.
	/// </summary>
	public static readonly string QuickTurn = "QuickTurn";
	public static readonly string SwiftMove = "SwiftMove";
	public static readonly string NoAimPenaltyWhenMoving = "NoAimPenaltyWhenMoving";
	public static readonly string PermanentSustainedFire = "PermanentSustainedFire";
	public static readonly string AllyMoralityBoost = "AllyMoralityBoost";
	public static readonly string FireProof = "FireProof";
	public static readonly string AcidProof = "AcidProof";
	public static readonly string PerceiveEnemyTypes = "PerceiveEnemyTypes";
	public static readonly string BreachDoors = "BreachDoors";

	/// <summary>
	/// Every stat with its default: 0 for the numbers, false for the abilities.
	/// </summary>
	private static readonly Dictionary<string, object> defaults = new Dictionary<string, object>
	{
		{ APCost, 0 },
		{ PSICost, 0 },
		{ Range, 0 },
		{ MinRange, 0 },
		{ Damage, 0 },
		{ Protection, 0 },
		{ RangedHitChanceBonus, 0 },
		{ SustainedFireHitChanceBonus, 0 },
		{ OverwatchHitChanceBonus, 0 },
		{ AssaultCannonHitChanceBonus, 0 },
		{ PlasmaCannonHitChanceBonus, 0 },
		{ BolterHitChanceBonus, 0 },
		{ PlasmaVolatileChanceBonus, 0 },
		{ MeleeHitChanceBonus, 0 },
		{ SwordHitChanceBonus, 0 },
		{ AxeHitChanceBonus, 0 },
		{ HammerHitChanceBonus, 0 },
		{ ClawsHitChanceBonus, 0 },
		{ BroodlordDamageMultiplier, 0 },
		{ HeatDecreaseMultiplier, 0 },
		{ CommandRangeBonus, 0 },
		{ PsiBonus, 0 },
		{ PerceptionBonus, 0 },
		{ HeavyFlamerAmmoBonus, 0 },
		{ BroodlordPoisonPercent, 0 },
		{ GenestealerPoisonPercent, 0 },
		{ QuickTurn, false },
		{ SwiftMove, false },
		{ NoAimPenaltyWhenMoving, false },
		{ PermanentSustainedFire, false },
		{ AllyMoralityBoost, false },
		{ FireProof, false },
		{ AcidProof, false },
		{ PerceiveEnemyTypes, false },
		{ BreachDoors, false },
	};

	/// <summary>
	/// Reads the stats from the attributes of the skill node; a node without attributes (or an
	/// empty document) gives the defaults.
	/// </summary>
	public static SkillDataStatsBase FromXml(XmlNode node)
	{
		// A new holder is made on every call, so no two skills share a stats object.
		SkillDataStatsBase stats = new SkillDataStatsBase();
		// Every call passes the same static defaults table, which lists the stats the holder is
		// built with.
		stats.ReadXml(node, defaults);
		return stats;
	}
}
