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
