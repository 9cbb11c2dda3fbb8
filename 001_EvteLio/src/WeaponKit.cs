using System;
using System.Collections.Generic;
using System.Xml;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/// <summary>
/// Definition of a weapon, shield or kit from the weapons files (see WeaponKitsLoader). The items
/// units carry are created from it with CreateItem.
/// </summary>
public class WeaponKit : ItemBaseData
{
	/// <summary>
	/// An extra firing mode of a weapon (e.g. a burst), with its own cost, attacks and template.
	/// </summary>
	public class ExtendedModeClass : ItemBaseData
	{
		public ExtendedModeClass(XmlNode node, string name, int apCost, FireTemplateId templateId, int attacks, int attackBonus, bool suppression, UnitChapter chapter)
		{
			Name = name;
			ApCost = apCost;
			TemplateId = templateId;
			Attacks = attacks;
			AttackBonus = attackBonus;
			Suppression = suppression;
			Chapter = chapter;
			Stats = WeaponKitStatsBase.FromXml(node);
		}

		/// <summary>
		/// Localisation key of the mode's name.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// int.MaxValue means the mode takes all the unit's AP.
		/// </summary>
		public int ApCost { get; private set; }

		public FireTemplateId TemplateId { get; private set; }
		public int Attacks { get; private set; }
		public int AttackBonus { get; private set; }
		public bool Suppression { get; private set; }

		/// <summary>
		/// None means the mode is there for every chapter.
		/// </summary>
		public UnitChapter Chapter { get; private set; }
	}

	public string ShortName { get; set; }
	public string RelicIcon { get; set; }
	public string WidgetIcon { get; set; }
	public string AmmoIconPrimary { get; set; }
	public string AmmoIconSecondary { get; set; }
	public bool IsSecondary { get; set; }
	public string ActionClass { get; set; }
	public string ViewClass { get; set; }
	public Dictionary<AnimationActions, AnimationDescriptor> AnimationNames { get; set; }
	public Dictionary<UnitChapter, string> AdditionalPrefabs { get; set; }
	public List<ExtendedModeClass> ExtendedModes { get; set; }

	/// <summary>
	/// Stat changes for the unit that carries the kit; null when there are none.
	/// </summary>
	public UnitStatsModifier UnitEffect { get; set; }

	/// <summary>
	/// Stat changes for the unit the kit is used on; null when there are none.
	/// </summary>
	public UnitStatsModifier TargetUnitEffect { get; set; }

	/// <summary>
	/// The value of a stat as stored: an int, a bool, a string or an enum value.
	/// </summary>
	public object GetBaseValue(string stat)
	{
		return Stats.GetValue(stat);
	}

	/// <summary>
	/// The relic icon when the kit has one, otherwise its icon for the chapter.
	/// </summary>
	public string GetRelicIcon(UnitChapter chapter)
	{
		return string.IsNullOrEmpty(RelicIcon) ? GetIcon(chapter) : RelicIcon;
	}

	/// <summary>
	/// A new item of the kit's item class (an SHUnitItem subclass in GarroTix.NetworkedCombatSystem
	/// taking the kit in its constructor); without one, kits become SHKit and weapons and shields
	/// SHWeapon.
	/// </summary>
	public SHUnitItem CreateItem()
	{
		string className = ItemClass;
		if (string.IsNullOrEmpty(className))
		{
			className = Type == WeaponKitsLoader.KitType ? typeof(SHKit).Name : typeof(SHWeapon).Name;
		}

		System.Type itemType = typeof(SHUnitItem).Assembly.GetType(typeof(SHUnitItem).Namespace + "." + className);
		if (itemType == null)
		{
			Debug.LogError("Unknown item class " + className + " for the weapon kit " + Id);
			return null;
		}
		return (SHUnitItem)Activator.CreateInstance(itemType, this);
	}

	public override string ToString()
	{
		return "Weapon Kit: " + NameKey + " : " + Id;
	}
}
