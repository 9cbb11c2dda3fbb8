// The hub's unit screens (stats, loadout, skills, appearance and name) and the reserve, as the MainMenu scene file holds them.
using System.Collections.Generic;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>
	/// Each name here yields one attribute circle, in this order, in the stats tab's circle array.
	/// For example, "Toughness" gives the child "ToughnessCircle", the name key
	/// "MENU_TEXT_ATTRIBUTE_TOUGHNESS" and the description key
	/// "MENU_TEXT_ATTRIBUTE_TOUGHNESS_DESC".
	/// </summary>
	static readonly string[] AttributeNames = { "WeaponSkill", "BallisticSkill", "Toughness", "Agility", "Perception", "Willpower" };

	/// <summary>UnitScreen with its tab buttons, name panel, tooltip and tabs; the level-up notification it clears (its appear/disappear clips on its own Animation).</summary>
	static void UnitScreens(GameScreen hub)
	{
		// The hub must already have a child named "In front of everything", because Transform.Find
		// returns null when no such child exists.
		LevelUpNotification notification = Child(hub.transform.Find("In front of everything"), "LevelUpNotification", typeof(UIPanel), typeof(Animation), typeof(LevelUpNotification)).GetComponent<LevelUpNotification>();
		Set(notification, "panel", notification.GetComponent<UIPanel>());
		foreach (string label in new[] { "titleLabel", "descriptionLabel" }) Label(notification, label, null);
		Child(notification, "iconSprite", typeof(UISprite));
		UnitScreen unit = Child(hub, "UnitScreen", typeof(UnitScreen)).GetComponent<UnitScreen>();
		Set(hub, "unitScreen", unit);
		// Each triple holds a child name, a text key suffix and a handler. For example,
		// "SkillsButton" shows "GAME_UNITLOADOUT_BUTTON_SKILLS" and calls OnSkillButtonPressed on
		// the unit screen.
		foreach (string[] b in new[] { new[] { "StatsButton", "STATS", "OnStatsButtonPressed" }, new[] { "LoadoutButton", "LOADOUT", "OnLoadoutButtonPressed" },
			new[] { "SkillsButton", "SKILLS", "OnSkillButtonPressed" }, new[] { "EquipmentButton", "EQUIPMENT", "OnEquipmentButtonPressed" },
			new[] { "PSIButton", "PSI", "OnPSIButtonPressed" }, new[] { "AppearanceButton", "APPEARANCE", "OnAppearanceButtonPressed" } })
			AddButton(unit, b[0], "GAME_UNITLOADOUT_BUTTON_" + b[1], unit, b[2]);
		UnitNameScreen names = Child(unit, "NamePanel", typeof(UnitNameScreen)).GetComponent<UnitNameScreen>();
		foreach (string label in new[] { "nameLabel", "classLabel", "rankLabel", "levelLabel", "chapterLabel" }) Label(names, label, null);
		Child(names, "xpSlider", typeof(UISlider));

		// one tooltip for the tabs: title and text shown, the hidden copy measures the text
		StatsTooltip tooltip = Child(unit, "Tooltip", typeof(UIPanel), typeof(StatsTooltip)).GetComponent<StatsTooltip>();
		Set(tooltip, "titleLabel", Label(tooltip, "Title", null));
		Set(tooltip, "textLabel", Label(tooltip, "Text", null));
		Set(tooltip, "textLabelHidden", Label(tooltip, "TextHidden", null));
		// The hidden label is deactivated only after it has been stored, so the tooltip keeps a
		// reference to an inactive label.
		tooltip.transform.Find("TextHidden").gameObject.SetActive(false);
		Set(tooltip, "background", Child(tooltip, "Background", typeof(UISprite)).GetComponent<UISprite>());
		Set(tooltip, "buttonsPanel", Child(tooltip, "Buttons", typeof(UIWidget)).GetComponent<UIWidget>());
		Set(tooltip, "panelFadeSpeed", 5f);

		// the screen opens on the loadout tab: the stats tab is off, it wakes (and follows the marine's changes) when first opened
		GameObject statsTab = Child(unit, "StatsTab");
		// The object must be inactive before AddComponent, because Unity delays Awake on an
		// inactive object. Swapping these two lines would wake the stats screen before its tooltip
		// and circles are set.
		statsTab.SetActive(false);
		UnitStatsScreen stats = statsTab.AddComponent<UnitStatsScreen>();
		Set(stats, "tooltip", tooltip);
		Set(stats, "allowLevelUp", true);
		Label(stats, "skillPointsLabel", null);
		// ToArray runs the lazy Select now, so all six circles are created here, in AttributeNames
		// order.
		Set(stats, "attributeCircles", AttributeNames.Select(name =>
		{
			AttributeCircle circle = Child(stats, name + "Circle", typeof(AttributeCircle)).GetComponent<AttributeCircle>();
			circle.nameId = "MENU_TEXT_ATTRIBUTE_" + name.ToUpperInvariant();
			circle.descriptionId = circle.nameId + "_DESC";
			Set(circle, "attributeName", Label(circle, name, circle.nameId));
			Set(circle, "attributeNumber", Label(circle, name + "Value", null));
			return circle;
		}).ToArray());

		// The loadout tab passes no slot field to SlotTab, so it gets only its six inventory slots
		// there. Its three hand and shoulder slots are built next, directly under contents.
		UnitLoadoutScreen loadout = Child(unit, "LoadoutTab", typeof(UnitLoadoutScreen)).GetComponent<UnitLoadoutScreen>();
		GameObject contents = SlotTab(loadout, tooltip, null, null, 6);
		Set(loadout, "rightHandSlot", Slot(contents, "Slot1", loadout, "OnSlotButtonPressed"));
		Set(loadout, "leftHandSlot", Slot(contents, "Slot2", loadout, "OnSlotButtonPressed"));
		Set(loadout, "shoulderSlot", Slot(contents, "Slot3", loadout, "OnSlotButtonPressed"));
		UnitSkillsScreen skills = Child(unit, "SkillsTab", typeof(UnitSkillsScreen)).GetComponent<UnitSkillsScreen>();
		// The skills tab has no container name, so Slot1 to Slot3 sit directly under contents, and
		// the page buttons are added after them.
		contents = SlotTab(skills, tooltip, "skillSlots", null, 6);
		AddButton(contents.transform, "pageLeftButton", null, skills, "OnPageLeftPressed");
		AddButton(contents.transform, "pageRightButton", null, skills, "OnPageRightPressed");
		SlotTab(Child(unit, "EquipmentTab", typeof(UnitEquipmentScreen)).GetComponent<UnitEquipmentScreen>(), tooltip, "equipmentSlots", "equipmentSlotsContainer", 6);
		SlotTab(Child(unit, "PSITab", typeof(UnitPSIScreen)).GetComponent<UnitPSIScreen>(), tooltip, "psiSlots", "psiSlotsContainer", 6);
		// The appearance tab receives the stats screen that was built above.
		AppearanceTab(unit, stats);
		// The whole unit screen is deactivated only after all of its children exist, so it starts
		// hidden.
		unit.gameObject.SetActive(false);
	}

	/// <summary>A tab's contents with its inventory slots and, if named, its own numbered slots (the code reads the number from "SlotN").</summary>
	static GameObject SlotTab(MonoBehaviour tab, StatsTooltip tooltip, string slotsField, string slotsContainer, int inventory)
	{
		GameObject contents = Child(tab, "contents");
		GameObject inventoryContainer = Child(contents, "inventorySlotsContainer");
		// Range(1, inventory) names the slots Item1 to ItemN; with 6, that is Item1 to Item6.
		// ToList builds them immediately, and an inventory of 0 gives an empty list.
		Set(tab, "inventorySlots", Enumerable.Range(1, inventory).Select(i => Slot(inventoryContainer, "Item" + i, tab, "OnInventorySlotButtonPressed")).ToList());
		Set(tab, "tooltip", tooltip);
		// With no slot field, the container name is ignored and no numbered slots are made.
		if (slotsField == null) return contents;
		GameObject slots = slotsContainer == null ? contents : Child(contents, slotsContainer);
		// Exactly three numbered slots are always made, Slot1 to Slot3, each reporting to
		// OnSlotButtonPressed on the tab.
		Set(tab, slotsField, Enumerable.Range(1, 3).Select(i => Slot(slots, "Slot" + i, tab, "OnSlotButtonPressed")).ToList());
		return contents;
	}

	/// <summary>A loadout slot: a menu button whose release, hover and leave report to the tab.</summary>
	static UnitLoadoutSlot Slot(GameObject parent, string name, MonoBehaviour tab, string function)
	{
		// The button has no text key. Its release calls the given function on the tab.
		MenuButton button = AddButton(parent.transform, name, null, tab, function);
		// Hover and leave always go to the tab's OnSlotEnter and OnSlotLeave, whichever function
		// handles the release.
		Set(button, "onHover", new ForwardEvent { Target = tab.gameObject, FunctionName = "OnSlotEnter" });
		Set(button, "onLeave", new ForwardEvent { Target = tab.gameObject, FunctionName = "OnSlotLeave" });
		// The slot component sits on the button's own object, and that component is what callers
		// store.
		return button.gameObject.AddComponent<UnitLoadoutSlot>();
	}

	/// <summary>The appearance tab: head, body and adornment switch bars, and the name input with its edit and done buttons.</summary>
	static void AppearanceTab(UnitScreen unit, UnitStatsScreen stats)
	{
		UnitAppearanceScreen appearance = Child(unit, "AppearanceTab", typeof(UnitAppearanceScreen)).GetComponent<UnitAppearanceScreen>();
		GameObject contents = Child(appearance, "contents");
		// Each pair gives a field prefix and a display name. For example, "head" and "Head" give
		// "headPanel", the label "Head", the buttons "HeadPrevious" and "HeadNext", the change
		// handler "OnChangeHead" and the field "headSwitchBar".
		foreach (string[] part in new[] { new[] { "head", "Head" }, new[] { "body", "Body" }, new[] { "adornments", "Adornments" } })
		{
			GameObject panel = Child(contents, part[0] + "Panel");
			SwitchBar bar = panel.AddComponent<SwitchBar>();
			Set(bar, "label", Label(panel, part[1], null));
			// The previous and next buttons both call the same OnButtonClicked on the bar.
			Set(bar, "previousButton", AddButton(panel.transform, part[1] + "Previous", null, bar, "OnButtonClicked"));
			Set(bar, "nextButton", AddButton(panel.transform, part[1] + "Next", null, bar, "OnButtonClicked"));
			Set(bar, "onChange", new ForwardEvent { Target = appearance.gameObject, FunctionName = "OnChange" + part[1] });
			Set(appearance, part[0] + "SwitchBar", bar);
		}
		GameObject input = Child(contents, "NameInput", typeof(BoxCollider), typeof(UIInput));
		Label(input, "Label", null);
		Set(appearance, "inputLabel", input.GetComponent<UIInput>());
		Set(appearance, "editNameButton", AddButton(contents.transform, "EditNameButton", "MENU_BUTTON_UNITAPPEARANCE_EDITNAME", appearance, "OnEditButtonClicked"));
		Set(appearance, "doneButton", AddButton(contents.transform, "DoneButton", "MENU_BUTTON_UNITAPPEARANCE_DONE", appearance, "OnDoneButtonClicked"));
		Set(appearance, "statsScreen", stats);
		// The name input and the Done button are hidden only after they are stored, so the screen
		// opens showing just the Edit button.
		input.SetActive(false);
		contents.transform.Find("DoneButton").gameObject.SetActive(false);
	}
}
