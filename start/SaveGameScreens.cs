// The main menu's save list (SaveLoadGameMenu in its load state): the slot list with its slot template, the name, delete and
// overwrite popup; the unlock notices that the main menu's notification manager reads.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void SaveLoadSlots(SaveLoadGameMenu menu)
	{
		Set(menu, "state", System.Enum.Parse(typeof(SaveLoadGameMenu).GetNestedType("MenuState", System.Reflection.BindingFlags.NonPublic), "Load"));
		Label(menu, "titleLabel", null);
		Child(menu, "scrollView", typeof(UIPanel), typeof(UIScrollView));
		Child(menu, "contentPanel");
		// the slot template: an active child of an inactive holder
		GameObject templates = Child(menu, "Templates");
		templates.SetActive(false);
		SaveGameSlot slot = Child(templates, "SaveGameSlot", typeof(BoxCollider), typeof(MenuButton), typeof(SaveGameSlot)).GetComponent<SaveGameSlot>();
		foreach (string name in new[] { "nameLabel", "dateLabel", "difficultyLabel", "campaignNamesLabel", "campaignProgressLabel" }) Label(slot, name, null);
		Child(slot, "chapterSprite", typeof(UISprite));
		Set(slot.GetComponent<MenuButton>(), "label", slot.transform.Find("nameLabel").GetComponent<UILabel>());
		Set(slot.GetComponent<MenuButton>(), "onReleased", new ForwardEvent { IncludeParameter = false });
		Set(menu, "saveGameSlotPrefab", slot);
		GameObject popup = Child(menu, "popupPanel");
		Label(popup, "popupPanelLabel", null);
		Label(popup, "popupPanelInputField", null).gameObject.AddComponent<UIInput>();
		AddButton(popup.transform, "YesButton", "MENU_BUTTON_YES", menu, "OnPopupYesButtonPressed");
		AddButton(popup.transform, "NoButton", "MENU_BUTTON_NO", menu, "OnPopupNoButtonPressed");
	}

	/// <summary>The notice that slides in for an unlock or a message.</summary>
	static void Notice(GameObject parent)
	{
		GlobalNotification notice = Child(parent, "GlobalNotification", typeof(UIPanel), typeof(GlobalNotification)).GetComponent<GlobalNotification>();
		foreach (string name in new[] { "headingLabel", "subHeadingLabel", "descriptionLabel" }) Label(notice, name, null);
		foreach (string name in new[] { "backSprite", "iconTexture", "typeIconSprite" }) Child(notice, name, typeof(UISprite));
	}
}
