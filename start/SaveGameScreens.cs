// The main menu's save lists (SaveLoadGameMenu in its load state, and in its save state for the hub's Escape menu): the slot
// list with its slot template, the name, delete and overwrite popup; the unlock notices that the main menu's notification manager reads.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>A save list in the given state ("Load" or "Save"): its save/load, delete and back buttons and its slots.</summary>
	static SaveLoadGameMenu SaveLoadScreen(GameObject ui, string name, string state)
	{
		SaveLoadGameMenu menu = Child(ui, name, typeof(SaveLoadGameMenu)).GetComponent<SaveLoadGameMenu>();
		AddButton(menu, "SaveLoadButton", "GAME_BUTTON_OPTIONS_" + state.ToUpperInvariant(), menu, "OnSaveLoadButtonPressed");
		AddButton(menu, "DeleteButton", "MENU_BUTTON_DELETE", menu, "OnDeleteButtonPressed");
		AddButton(menu, "BackButton", "MENU_BUTTON_BACK", menu, "OnBackButtonPressed");
		Set(menu, "state", System.Enum.Parse(typeof(SaveLoadGameMenu).GetNestedType("MenuState", System.Reflection.BindingFlags.NonPublic), state));
		Label(menu, "titleLabel", null);
		Child(menu, "scrollView", typeof(UIPanel), typeof(UIScrollView));
		Child(menu, "contentPanel");
		// the slot template: an active child of an inactive holder
		GameObject templates = Child(menu, "Templates");
		templates.SetActive(false);
		SaveGameSlot slot = Child(templates, "SaveGameSlot", typeof(BoxCollider), typeof(MenuButton), typeof(SaveGameSlot)).GetComponent<SaveGameSlot>();
		foreach (string label in new[] { "nameLabel", "dateLabel", "difficultyLabel", "campaignNamesLabel", "campaignProgressLabel" }) Label(slot, label, null);
		Child(slot, "chapterSprite", typeof(UISprite));
		Set(slot.GetComponent<MenuButton>(), "label", slot.transform.Find("nameLabel").GetComponent<UILabel>());
		Set(slot.GetComponent<MenuButton>(), "onReleased", new ForwardEvent { IncludeParameter = false });
		Set(menu, "saveGameSlotPrefab", slot);
		GameObject popup = Child(menu, "popupPanel");
		Label(popup, "popupPanelLabel", null);
		Label(popup, "popupPanelInputField", null).gameObject.AddComponent<UIInput>();
		AddButton(popup.transform, "YesButton", "MENU_BUTTON_YES", menu, "OnPopupYesButtonPressed");
		AddButton(popup.transform, "NoButton", "MENU_BUTTON_NO", menu, "OnPopupNoButtonPressed");
		return menu;
	}

	/// <summary>The notice that slides in for an unlock or a message.</summary>
	static void Notice(GameObject parent)
	{
		GlobalNotification notice = Child(parent, "GlobalNotification", typeof(UIPanel), typeof(GlobalNotification)).GetComponent<GlobalNotification>();
		foreach (string name in new[] { "headingLabel", "subHeadingLabel", "descriptionLabel" }) Label(notice, name, null);
		foreach (string name in new[] { "backSprite", "iconTexture", "typeIconSprite" }) Child(notice, name, typeof(UISprite));
	}
}
