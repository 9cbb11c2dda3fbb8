using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

/// <summary>
/// Amounts added to a unit's base stats: a generated unit's own rolls and experience, or the
/// effect of a weapon kit. Stats without an amount are unchanged.
/// </summary>
[Serializable]
public class UnitStatsModifier
{
	private Dictionary<string, int> amounts = new Dictionary<string, int>();

	/// <summary>
	/// Every attribute of the node is the amount for the stat of the same name, e.g.
	/// &lt;EffectUnit Toughness="1" Agility="-1"/&gt;.
	/// </summary>
	public static UnitStatsModifier FromXml(XmlNode node)
	{
		UnitStatsModifier modifier = new UnitStatsModifier();
		if (node != null && node.Attributes != null)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				modifier.SetValue(attribute.Name, int.Parse(attribute.Value, CultureInfo.InvariantCulture));
			}
		}
		return modifier;
	}

	public int GetIntValue(string stat)
	{
		int amount;
		return amounts.TryGetValue(stat, out amount) ? amount : 0;
	}

	public void SetValue(string stat, int amount)
	{
		amounts[stat] = amount;
	}

	/// <summary>
	/// The base value with this modifier's amount for the stat added.
	/// </summary>
	public float ApplyModifier(string stat, int baseValue)
	{
		return baseValue + GetIntValue(stat);
	}
}
