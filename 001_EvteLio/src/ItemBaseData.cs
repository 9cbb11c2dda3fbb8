using System;
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// What weapon kits, skills and psychic powers share: id, type, texts, icons, the chapters that
/// may use the item and its stats. Texts are localisation keys.
/// </summary>
public class ItemBaseData
{
	private Dictionary<UnitChapter, string> chapterIcons = new Dictionary<UnitChapter, string>();

	/// <summary>
	/// Empty means every chapter may use the item.
	/// </summary>
	private List<UnitChapter> chapters = new List<UnitChapter>();

	public string Id { get; set; }
	public string Type { get; set; }
	public string NameKey { get; set; }
	public string Description { get; set; }
	public string DefaultIcon { get; set; }
	public string GameIcon { get; set; }
	public string TooltipName { get; set; }
	public string Tooltip { get; set; }

	/// <summary>
	/// Class name (in GarroTix.NetworkedCombatSystem) of the item a weapon kit creates; empty for
	/// the default class of its type.
	/// </summary>
	public string ItemClass { get; set; }

	public StatsHolder Stats { get; set; }

	public string LocalizedName
	{
		get { return Localizer.GetText(NameKey); }
	}

	/// <summary>
	/// The chapter's own icon when the item has one, otherwise the default icon.
	/// </summary>
	public string GetIcon(UnitChapter chapter)
	{
		string icon;
		if (chapterIcons.TryGetValue(chapter, out icon))
		{
			return icon;
		}
		return DefaultIcon;
	}

	public bool UsableByChapter(UnitChapter chapter)
	{
		return chapters.Count == 0 || chapters.Contains(chapter);
	}

	/// <summary>
	/// Reads the attributes id, type, nameKey, desc, icon, gameIcon (defaults to icon),
	/// tooltipName (defaults to nameKey), tooltip (defaults to desc), itemClass and chapters (a
	/// comma separated list of UnitChapter names), and the child elements
	/// &lt;Icon chapter="X"&gt;name&lt;/Icon&gt;.
	/// </summary>
	public static void ParseItemDataXml(XmlNode node, ItemBaseData item)
	{
		item.Id = XmlHelper.GetAttribute(node, "id", string.Empty);
		item.Type = XmlHelper.GetAttribute(node, "type", string.Empty);
		item.NameKey = XmlHelper.GetAttribute(node, "nameKey", string.Empty);
		item.Description = XmlHelper.GetAttribute(node, "desc", string.Empty);
		item.DefaultIcon = XmlHelper.GetAttribute(node, "icon", string.Empty);
		item.GameIcon = XmlHelper.GetAttribute(node, "gameIcon", item.DefaultIcon);
		item.TooltipName = XmlHelper.GetAttribute(node, "tooltipName", item.NameKey);
		item.Tooltip = XmlHelper.GetAttribute(node, "tooltip", item.Description);
		item.ItemClass = XmlHelper.GetAttribute(node, "itemClass", string.Empty);

		item.chapters.Clear();
		string chaptersText = XmlHelper.GetAttribute(node, "chapters", string.Empty);
		foreach (string chapterText in chaptersText.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			item.chapters.Add((UnitChapter)Enum.Parse(typeof(UnitChapter), chapterText.Trim()));
		}

		item.chapterIcons.Clear();
		foreach (XmlNode iconNode in node.SelectNodes("./Icon"))
		{
			UnitChapter chapter = XmlHelper.GetAttribute(iconNode, "chapter", UnitChapter.None);
			item.chapterIcons[chapter] = iconNode.InnerText;
		}
	}
}
