using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using GarroTix.Core;

/// <summary>
/// Named stat values of a definition (unit, weapon kit, skill). Each value keeps the type of its
/// default (int, bool, string or an enum), so a stat read as a bool must be declared as a bool.
/// In XML a stat is an attribute of the definition node named after the stat; a missing attribute
/// keeps the default.
/// </summary>
[Serializable]
public class StatsHolder
{
	protected Dictionary<string, object> values = new Dictionary<string, object>();

	/// <summary>
	/// Null for a stat that was never set.
	/// </summary>
	public object GetValue(string stat)
	{
		object value;
		return values.TryGetValue(stat, out value) ? value : null;
	}

	/// <summary>
	/// A stat that was never set reads as 0; a bool reads as 0 or 1.
	/// </summary>
	public int GetIntValue(string stat)
	{
		object value = GetValue(stat);
		if (value == null)
		{
			return 0;
		}
		if (value is bool)
		{
			return (bool)value ? 1 : 0;
		}
		return Convert.ToInt32(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A stat that was never set reads as false; a number reads as true when it is not 0.
	/// </summary>
	public bool GetBoolValue(string stat)
	{
		object value = GetValue(stat);
		if (value == null)
		{
			return false;
		}
		if (value is bool)
		{
			return (bool)value;
		}
		return Convert.ToInt32(value, CultureInfo.InvariantCulture) != 0;
	}

	public string GetStringValue(string stat)
	{
		object value = GetValue(stat);
		return value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	public void SetValue(string stat, object value)
	{
		values[stat] = value;
	}

	public void AddValueInt(string stat, int amount)
	{
		SetValue(stat, GetIntValue(stat) + amount);
	}

	/// <summary>
	/// Sets every stat of the table: from the node's attribute of the same name when there is one,
	/// parsed to the type of the default, otherwise to the default itself. A null node gives the
	/// defaults.
	/// </summary>
	protected void ReadXml(XmlNode node, Dictionary<string, object> defaults)
	{
		foreach (KeyValuePair<string, object> stat in defaults)
		{
			values[stat.Key] = ReadXmlValue(node, stat.Key, stat.Value);
		}
	}

	/// <summary>
	/// Sets only the stats the node has an attribute for, typed as in the table.
	/// </summary>
	protected void ReadXmlPresent(XmlNode node, Dictionary<string, object> defaults)
	{
		if (node == null)
		{
			return;
		}
		foreach (KeyValuePair<string, object> stat in defaults)
		{
			if (XmlHelper.HasAttribute(node, stat.Key))
			{
				values[stat.Key] = ReadXmlValue(node, stat.Key, stat.Value);
			}
		}
	}

	protected void CopyTo(StatsHolder other)
	{
		other.values = new Dictionary<string, object>(values);
	}

	private static object ReadXmlValue(XmlNode node, string stat, object defaultValue)
	{
		if (node == null || !XmlHelper.HasAttribute(node, stat))
		{
			return defaultValue;
		}
		string text = XmlHelper.GetAttribute(node, stat, string.Empty);
		Type type = defaultValue.GetType();
		if (type.IsEnum)
		{
			return Enum.Parse(type, text);
		}
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	public static int GetXMLIntValue(XmlNode node, string stat, int defaultValue)
	{
		return XmlHelper.GetAttribute(node, stat, defaultValue);
	}

	public static bool GetXMLBoolValue(XmlNode node, string stat, bool defaultValue)
	{
		return XmlHelper.GetAttribute(node, stat, defaultValue);
	}

	public static FireTemplateId GetXMLTemplateIdValue(XmlNode node, string stat, FireTemplateId defaultValue)
	{
		return XmlHelper.GetAttribute(node, stat, defaultValue);
	}

	public static T GetXMLEnumValue<T>(XmlNode node, string stat, T defaultValue)
	{
		return XmlHelper.GetAttribute(node, stat, defaultValue);
	}
}
