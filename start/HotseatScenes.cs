// Hotseat, as the scene files hold it. In the MainMenu scene: the hotseat slot screen the Hotseat button opens (its slot
// buttons, the new game and existing game panels), the campaign screen with its campaign and mission lists, the
// multiplayer campaign frame and the mission briefing that starts the game. In the game scene: the genestealer player's
// HUD (the unit list by entry zone, the current unit's panel with its actions, the radial menu of attacks).
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The hotseat slot screen, the campaign and mission selection it leads to and the briefing.</summary>
	static void HotseatScreens(GameObject ui, MainMenuScreen menu)
	{
		ScreenReferences refs = Object.FindObjectOfType<ScreenReferences>();
		refs.MainMenuScreen = menu;
		refs.ShopItemScreen = Child(ui, "ShopItemScreen", typeof(ShopItemScreen)).GetComponent<ShopItemScreen>();
		refs.ShopItemScreen.gameObject.SetActive(false);
		menu.hotseatButton = menu.transform.Find("HotseatButton").GetComponent<MenuButton>();

		// the slots (Slot1..Slot3, a running game shows its mission), the panel of an empty slot and the one of a saved game
		SelectHotseatSlotScreen hotseat = Child(ui, "HotseatScreen", typeof(SelectHotseatSlotScreen)).GetComponent<SelectHotseatSlotScreen>();
		Set(menu, "hotseatScreen", hotseat);
		Label(hotseat, "Title", "MENU_BUTTON_MAINMENU_HOTSEAT");
		var slots = new List<NetworkSlotButton>();
		for (int i = 1; i <= 3; i++)
		{
			NetworkSlotButton slot = Child(hotseat, "Slot" + i, typeof(BoxCollider), typeof(NetworkSlotButton)).GetComponent<NetworkSlotButton>();
			Set(slot, "onReleased", new ForwardEvent { Target = hotseat.gameObject, FunctionName = "OnButtonClicked" });
			GameObject empty = Child(slot, "emptyContent");
			Label(empty, "Label", "MENU_TEXT_MP_HOTSEAT_EMPTYSLOT");
			GameObject game = Child(slot, "gameContent");
			foreach (string label in new[] { "missionNameLabel", "otherNameLabel", "lastActivityLabel" }) Set(slot, label, Label(game, label, null));
			Set(slot, "emptyContent", empty);
			Set(slot, "gameContent", game);
			Set(slot, "label", empty.GetComponentInChildren<UILabel>());
			slots.Add(slot);
		}
		Set(hotseat, "slots", slots);
		GameObject create = Child(hotseat, "middlePanelNewHotseat");
		Label(create, "Label", "MENU_TEXT_MP_HOTSEAT_NEWGAME");
		AddButton(create.transform, "CreateHotseatButton", "MENU_BUTTON_MP_HOTSEAT_CREATE", hotseat, "OnButtonClicked");
		GameObject existing = Child(hotseat, "middlePanelExisting");
		Label(existing, "existingGameSlotLabel", null);
		AddButton(existing.transform, "PlaySelectedSlotButton", "MENU_BUTTON_PLAY", hotseat, "OnButtonClicked");
		AddButton(existing.transform, "DeleteSelectedSlotButton", "MENU_BUTTON_DELETE", hotseat, "OnButtonClicked");
		AddButton(hotseat, "BackButton", "MENU_BUTTON_BACK", hotseat, "OnButtonClicked");

		// the multiplayer campaign frame (the game mode) holding the campaign screen: its left panel, the campaign list, then
		// the campaign's missions
		MPCampaignScreen mpCampaign = Child(ui, "MPCampaignScreen", typeof(MPCampaignScreen)).GetComponent<MPCampaignScreen>();
		refs.MPCampaignScreen = mpCampaign;
		Label(mpCampaign, "gameModeLabel", null);
		CampaignScreen campaign = Child(mpCampaign, "CampaignScreen", typeof(CampaignScreen)).GetComponent<CampaignScreen>();
		refs.CampaignScreen = campaign;
		Set(menu, "campaignScreen", campaign);
		AddButton(Child(campaign, "LeftPanel").transform, "SelectMissionButton", "MENU_BUTTON_CAMPAIGN_SELECTMISSION", campaign, "OnButtonClicked");
		SelectCampaign campaigns = Child(campaign, "SelectCampaignScreen", typeof(SelectCampaign)).GetComponent<SelectCampaign>();
		Set(campaign, "selectCampaignScreen", campaigns);
		Set(campaigns, "campaignListPanel", Child(Child(campaigns, "RightPanel"), "CampaignList", typeof(UIGrid)).GetComponent<UIGrid>());
		GameObject info = Child(campaigns, "middlePanel");
		Label(info, "campaignName", null);
		Label(info, "campaignDescription", null);
		Child(info, "campaignImage", typeof(UITexture));
		SelectMission missions = Child(campaign, "SelectMissionScreen", typeof(SelectMission)).GetComponent<SelectMission>();
		Set(campaign, "selectMissionScreen", missions);
		Set(campaigns, "selectMissionScreen", missions);
		Set(missions, "missionListPanel", Child(Child(missions, "RightPanel"), "MissionList", typeof(UIGrid)).GetComponent<UIGrid>());
		Label(missions, "campaignName", null);
		info = Child(missions, "middlePanel");
		Label(info, "missionName", null);
		Label(info, "missionDescription", null);
		Child(info, "missionImage", typeof(UITexture));
		UIPanel difficulty = Child(missions, "difficultyPanel", typeof(UIPanel)).GetComponent<UIPanel>();
		Set(missions, "difficultySwitcher", Bar(difficulty, "difficultySwitcher", "MENU_TEXT_CAMPAIGN_DIFFICULTY"));
		Label(difficulty, "difficultyDescription", null);
		// the list buttons (prefabs): active children of an inactive holder; the campaign button's icon becomes its status image
		GameObject templates = Child(campaign, "Templates");
		templates.SetActive(false);
		MenuButton campaignButton = AddButton(templates.transform, "CampaignButton", null, campaign, "OnButtonClicked");
		Set(campaignButton, "icon", Child(campaignButton, "Icon", typeof(UISprite)).GetComponent<UISprite>());
		Set(campaigns, "campaignButtonPrefab", campaignButton.gameObject);
		Set(missions, "missionButtonPrefab", AddButton(templates.transform, "MissionButton", null, campaign, "OnButtonClicked").gameObject);

		// the mission briefing with Back and Continue
		Set(missions, "mpCampaignScreen", mpCampaign);
		BriefingScreen briefing = Child(ui, "BriefingScreen", typeof(BriefingScreen)).GetComponent<BriefingScreen>();
		refs.BriefingScreen = briefing;
		foreach (string label in new[] { "header", "mainbrief", "objective", "maptext" }) Label(briefing, label, null);
		Child(briefing, "objectiveHeader");
		Child(briefing, "missionMapAnchor");
		Set(briefing, "backButton", AddButton(briefing, "BackButton", "MENU_BUTTON_BACK", briefing, "OnButtonClicked"));
		AddButton(briefing, "ContinueButton", "MENU_BUTTON_CONTINUE", briefing, "OnButtonClicked");
		foreach (GUIScreen screen in new GUIScreen[] { hotseat, campaigns, missions, mpCampaign, briefing }) screen.gameObject.SetActive(false);
	}
}

public static partial class GameScenes
{
	/// <summary>The genestealer player's HUD: the unit list of an entry zone (or of the units on the board) with its
	/// group arrows, the current unit's panel (name, AP pips, actions, end of the unit's turn, unit arrows), the radial menu
	/// of attacks; and the turn notice's press-any-key line, which the hand-over of a hotseat game shows.</summary>
	static void GenestealerHud(GameObject uiCamera, GameObject hud)
	{
		GSUnitsPanel units = Child(hud, "GSUnitsPanel", typeof(UIPanel), typeof(GSUnitsPanel)).GetComponent<GSUnitsPanel>();
		Set(units, "headingLabel", Label(units, "headingLabel", null));
		Set(units, "emptyLabel", Label(units, "emptyLabel", null));
		Set(units, "topFrame", Child(units, "topFrame", typeof(UISprite)).transform);
		Set(units, "lurkZoneSelector", Child(units, "lurkZoneSelector", typeof(UISprite)));
		Set(units, "prevNextButtons", Arrows(units, "PreviousGroupClicked", "NextGroupClicked"));
		// two rows of five unit buttons (the panel reads the row height from the sixth); a click selects the unit by its id
		GameObject row = Child(units, "unitButtons");
		UnitButton[] buttons = new UnitButton[10];
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i] = Child(row, "Unit " + (i + 1), typeof(BoxCollider), typeof(UnitButton)).GetComponent<UnitButton>();
			buttons[i].transform.localPosition = new Vector3(i % 5 * 46f, -(i / 5) * 46f, 0f);
			Set(buttons[i], "icon", Child(buttons[i], "icon", typeof(UISprite)).GetComponent<UISprite>());
			Set(buttons[i], "actionPointsLabel", Label(buttons[i], "actionPointsLabel", null));
			buttons[i].extraTurn = Child(buttons[i], "extraTurn", typeof(UISprite)).GetComponent<UISprite>();
			buttons[i].asyncIndicator = Child(buttons[i], "asyncIndicator", typeof(UISprite)).GetComponent<UISprite>();
			buttons[i].onReleased = new ForwardEvent { Target = units.gameObject, FunctionName = "OnUnitClicked", IncludeParameter = true };
		}
		Set(units, "unitButtons", buttons);

		// the current unit's panel beside the list (it stays while the list hides for a unit that has acted)
		GSCurrentUnitPanel current = Child(hud, "GSCurrentUnitPanel", typeof(UIPanel), typeof(GSCurrentUnitPanel)).GetComponent<GSCurrentUnitPanel>();
		Set(units, "currentUnitPanel", current);
		Set(current, "nameLabel", Label(current, "nameLabel", null));
		Set(current, "nameLabelBack", Child(current, "nameLabelBack", typeof(UISprite)).GetComponent<UISprite>());
		GameObject actions = Child(current, "buttonContainer");
		Set(current, "buttonContainer", actions.transform);
		// the actions, told apart by their names
		foreach (string[] a in new[] { new[] { "primaryWeaponButton", "attack" }, new[] { "interactButton", "interact" }, new[] { "revealButton", "reveal" },
			new[] { "revealBroodlordButton", "revealBroodlord" }, new[] { "exitLurkButton", "exitLurk" }, new[] { "useLadderButton", "useLadder" } })
			Set(current, a[0], Action(actions, a[1], current));
		UISprite[] pips = new UISprite[4];
		for (int i = 0; i < pips.Length; i++) pips[i] = Child(current, "AP" + (i + 1), typeof(UISprite), typeof(BlinkSprite)).GetComponent<UISprite>();
		Set(current, "actionPointsSprites", pips);
		LargeButton end = Child(current, "EndUnitTurnButton", typeof(BoxCollider), typeof(LargeButton)).GetComponent<LargeButton>();
		Set(end, "label", Label(end, "Label", "GAME_TEXT_UNITPANEL_GS_ENDUNITTURN"));
		Set(end, "onReleased", new ForwardEvent { Target = current.gameObject, FunctionName = "OnButtonClicked", IncludeParameter = true, Parameter = "EndUnitTurn" });
		Set(current, "endUnitTurnButton", end);
		Set(current, "modalPreventer", Child(current, "modalPreventer", typeof(BoxCollider)).GetComponent<BoxCollider>());
		Set(current, "prevNextButtons", Arrows(current, "PreviousUnitClicked", "NextUnitClicked"));

		// the radial menu of a genestealer's attacks around its target, shown on demand
		GSRadialMenu radial = Child(hud, "GSRadialMenu", typeof(GSRadialMenu)).GetComponent<GSRadialMenu>();
		Set(radial, "background", Child(radial, "background", typeof(UISprite)).GetComponent<UISprite>());
		foreach (string[] a in new[] { new[] { "primaryWeaponButton", "PrimaryWeapon" }, new[] { "primaryWeaponCombiBolterButton", "PrimaryWeaponCombiBolter" },
			new[] { "primaryWeaponExtendedModeButton", "PrimaryWeaponExtendedMode" }, new[] { "secondaryWeaponButton", "SecondaryWeapon" } })
			Set(radial, a[0], Action(radial.gameObject, a[1], radial));
		radial.gameObject.SetActive(false);
		// shown by the HUD in the genestealer player's turn
		units.gameObject.SetActive(false);
		current.gameObject.SetActive(false);

		// a lurk zone's entry (the template the views instantiate, held inactive): the genestealer player clicks it to place a
		// blip, so it is a scene UI object (layer 19) with a collider
		GameObject entry = Object.FindObjectOfType<ViewManager>().entryObjectPrefab;
		GameObject holder = new GameObject("EntryTemplates");
		holder.SetActive(false);
		entry.transform.SetParent(holder.transform, false);
		entry.AddComponent<BoxCollider>().size = new Vector3(2f, 0.1f, 2f);
		entry.layer = 19;

		Transform notice = uiCamera.transform.Find("GameNotification");
		Set(notice.GetComponent<GameNotification>(), "descriptionLabel", Label(notice, "descriptionLabel", null));
		Set(notice.GetComponent<GameNotification>(), "pressAnyKeyLabel", Label(notice, "pressAnyKeyLabel", "MP_TEXT_NOTIFICATION_PRESSANYKEY"));
	}

	/// <summary>An action button whose release sends ActionButtonClicked(button) to the panel.</summary>
	static ActionButton Action(GameObject parent, string name, Component panel)
	{
		ActionButton button = Child(parent, name, typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>();
		Set(button, "icon", Child(button, "icon", typeof(UISprite)).GetComponent<UISprite>());
		button.onReleased = new ForwardEvent { Target = panel.gameObject, FunctionName = "ActionButtonClicked" };
		return button;
	}

	/// <summary>The previous and next arrows, whose releases send previous and next to the panel.</summary>
	static PrevNextButtons Arrows(Component panel, string previous, string next)
	{
		PrevNextButtons arrows = Child(panel, "prevNextButtons", typeof(PrevNextButtons)).GetComponent<PrevNextButtons>();
		foreach (string[] b in new[] { new[] { "previousButton", previous }, new[] { "nextButton", next } })
		{
			Button button = Child(arrows, b[0], typeof(BoxCollider), typeof(Button)).GetComponent<Button>();
			button.onReleased = new ForwardEvent { Target = panel.gameObject, FunctionName = b[1] };
			Set(arrows, b[0], button.transform);
		}
		return arrows;
	}
}
