// The MainMenu scene's new game screens and the campaign hub (GameScreen with its sub-screens), as the scene file holds them.
using System;
using System.Linq;
using System.Reflection;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>
	/// The ten chapters in their on-screen order. Each name yields a button object
	/// "&lt;name&gt;Button" and a localisation key: "UltraMarines" gives "UltraMarinesButton" and
	/// "MENU_BUTTON_CHAPTER_ULTRAMARINES". The description list below repeats the same ten in the
	/// same order under short codes.
	/// </summary>
	static readonly string[] ChapterButtons = { "UltraMarines", "BloodAngels", "SpaceWolves", "ImperialFists", "Salamanders", "DarkAngels",
		"CrimsonFists", "NovaMarines", "FleshTearers", "AngelsOfRedemption" };

	/// <summary>The menu environment and fader, the new game screen (chapter, difficulty) and the campaign hub.</summary>
	static void NewGameAndHub(GameObject ui, MainMenuScreen menu)
	{
		// Created at the scene root, not under the UI object, so it stays active when the screens
		// are hidden at the end.
		new GameObject("MenuEnvironment", typeof(AscensionMenuEnvironment));
		Child(ui, "Fader", typeof(FadeScreenController));

		// The new game screen is built under the UI object and registered with the main menu under
		// the name newGameScreen.
		ChapterScreenAscension newGame = Child(ui, "NewGameScreen", typeof(ChapterScreenAscension)).GetComponent<ChapterScreenAscension>();
		Set(menu, "newGameScreen", newGame);
		Label(newGame, "titlePanelLabel", null);
		GameObject chapters = Child(newGame, "chapterButtonsPanel");
		GameObject descriptions = Child(newGame, "chapterDescriptionPanel");
		foreach (string chapter in ChapterButtons)
		{
			// Every chapter button sends its click to the screen's one OnButtonClicked handler and
			// its hover to OnButtonHover.
			MenuButton button = AddButton(chapters.transform, chapter + "Button", "MENU_BUTTON_CHAPTER_" + chapter.ToUpperInvariant(), newGame, "OnButtonClicked");
			Set(button, "onHover", new ForwardEvent { Target = newGame.gameObject, FunctionName = "OnButtonHover" });
		}
		// Each pair gives the label's short suffix and the key's long suffix: "SAL" becomes the
		// label chapterDescriptionSAL, showing MENU_TEXT_CHAPTER_DESCRIPTION_SALAMANDERS.
		foreach (string[] d in new[] { new[] { "UM", "ULTRAMARINES" }, new[] { "BA", "BLOODANGELS" }, new[] { "SW", "SPACEWOLVES" }, new[] { "IF", "IMPERIALFISTS" },
			new[] { "SAL", "SALAMANDERS" }, new[] { "DA", "DARKANGELS" }, new[] { "CF", "CRIMSONFISTS" }, new[] { "NM", "NOVAMARINES" }, new[] { "FT", "FLESHTEARERS" },
			new[] { "AOR", "ANGELSOFREDEMPTION" } })
			Label(descriptions, "chapterDescription" + d[0], "MENU_TEXT_CHAPTER_DESCRIPTION_" + d[1]);
		GameObject difficulty = Child(newGame, "selectDifficultyPanel");
		foreach (string level in new[] { "Easy", "Normal", "Hard", "Impossible", "Custom" })
		{
			// The difficulty buttons are named by the bare level name, such as "Normal". The Find
			// call below depends on that name; if it changes, Find returns null and the
			// GetComponent call after it throws.
			MenuButton button = AddButton(difficulty.transform, level, "MENU_BUTTON_DIFFICULTY_" + level.ToUpperInvariant(), newGame, "OnDifficultyButtonClicked");
			Set(button, "onHover", new ForwardEvent { Target = newGame.gameObject, FunctionName = "OnDifficultyHover" });
		}
		Set(newGame, "normalDifficultyButton", difficulty.transform.Find("Normal").GetComponent<MenuButton>());
		// These labels get a null key; their text is left for the screen to fill.
		foreach (string label in new[] { "diffHeader", "diffDescription", "diffEffect" }) Label(difficulty, label, null);
		AddButton(newGame, "BackButton", "MENU_BUTTON_BACK", newGame, "OnButtonClicked");
		// The screen is given both the confirm button and its label. The label is the first
		// UILabel found on the button or under it.
		MenuButton confirm = AddButton(newGame, "ContinueButton", "MENU_BUTTON_TEXT_CONFIRM", newGame, "OnButtonClicked");
		Set(newGame, "continueButton", confirm);
		Set(newGame, "continueButtonLabel", confirm.GetComponentInChildren<UILabel>());
		// The panel carries its own UIPanel, which the next line hands to the
		// CustomDifficultyScreen.
		CustomDifficultyScreen custom = Child(newGame, "customDifficultyPanel", typeof(UIPanel), typeof(CustomDifficultyScreen)).GetComponent<CustomDifficultyScreen>();
		Set(custom, "panel", custom.GetComponent<UIPanel>());
		// The order of these names sets the toggle groups: a row's index plus one.
		// SpawnRateOptions is group 1 and ReinforcementOptions is group 4. Group 0 stays free for
		// the save checkbox, which belongs to no group.
		string[] rows = { "SpawnRateOptions", "CTHOptions", "APOptions", "ReinforcementOptions" };
		foreach (string options in rows)
		{
			GameObject row = Child(custom, options);
			// Each row name must match a non-public instance field of CustomDifficultyScreen. The
			// row object is created from that field's declared type, and true allows a non-public
			// constructor. If no such field exists, GetField returns null and FieldType throws.
			// For example, CTHOptions gets the boxes CTHOptions0 to CTHOptions3 in group 2.
			object boxes = Activator.CreateInstance(typeof(CustomDifficultyScreen).GetField(options, BindingFlags.Instance | BindingFlags.NonPublic).FieldType, true);
			// a row is one choice: its four boxes share a group of their own
			Set(boxes, "checkBoxes", Enumerable.Range(0, 4).Select(i => Toggle(row, options + i, Array.IndexOf(rows, options) + 1)).ToArray());
			// The row object is stored only after its checkBoxes are filled.
			Set(custom, options, boxes);
		}
		// Group 0 makes this a standalone checkbox that no other box switches off.
		Set(custom, "DisableSaveCheckbox", Toggle(custom.gameObject, "DisableSaveCheckbox", 0));

		// One hub object is shared: both the new game screen and the main menu hold it under
		// gameScreen.
		GameScreen hub = Child(ui, "GameScreen", typeof(GameScreen)).GetComponent<GameScreen>();
		Set(newGame, "gameScreen", hub);
		Set(menu, "gameScreen", hub);
		Child(hub, "In front of everything");
		GUIScreen mainButtons = Child(hub, "MainButtons", typeof(GUIScreen)).GetComponent<GUIScreen>();
		Set(hub, "mainButtons", mainButtons);
		// Each entry is an object name, a key suffix and a hub field name. The banner button is
		// built and wired but not stored in any hub field.
		foreach (string[] b in new[] { new[] { "1 CustomizeBannerButton", "BANNER", "bannerButton" }, new[] { "3 CampaignButton", "CAMPAIGN", "campaignButton" },
			new[] { "5 SquadsButton", "SQUADS", "squadButton" }, new[] { "6 MissionsButton", "MISSIONS", "missionButton" }, new[] { "7 TutorialButton", "TUTORIAL", "tutorialButton" } })
		{
			MenuButton button = AddButton(mainButtons, b[0], "MENU_BUTTON_GAME_" + b[1], hub, "OnButtonClicked");
			if (b[2] != "bannerButton") Set(hub, b[2], button);
		}
		GUIScreen squads = Child(hub, "SquadButtons", typeof(GUIScreen)).GetComponent<GUIScreen>();
		Set(hub, "squadButtons", squads);
		// Unit buttons are numbered across both squads. SquadA holds Unit1 to Unit5 and SquadB
		// holds Unit6 to Unit10; for squad 1 and i 2, the name is Unit8. The fields are squad1…
		// and squad2….
		for (int squad = 0; squad < 2; squad++)
		{
			GameObject panel = Child(squads, squad == 0 ? "SquadA" : "SquadB");
			Set(hub, "squad" + (squad + 1) + "NameLabel", Label(panel, "SquadName", null));
			TerminatorUnitMenuButton[] buttons = new TerminatorUnitMenuButton[5];
			for (int i = 0; i < 5; i++) buttons[i] = UnitButton(panel, "Unit" + (squad * 5 + i + 1), hub, "OnUnitButtonClicked");
			Set(hub, "squad" + (squad + 1) + "UnitButtons", buttons);
		}
		SquadLoadoutScreen reserve = Child(hub, "ReserveScreen", typeof(SquadLoadoutScreen)).GetComponent<SquadLoadoutScreen>();
		Set(hub, "reserveUnitsScreen", reserve);
		// as many as the largest roster's reserve: 17 units less the two squads' 10
		TerminatorUnitMenuButton[] reserveButtons = new TerminatorUnitMenuButton[7];
		// The buttons are named Reserve1 to Reserve7 and report to the hub's reserve handler, not
		// the squad one.
		for (int i = 0; i < reserveButtons.Length; i++) reserveButtons[i] = UnitButton(reserve.gameObject, "Reserve" + (i + 1), hub, "OnUnitReserveButtonClicked");
		Set(reserve, "UnitButtons", reserveButtons);
		GameObject models = new GameObject("TerminatorModels", typeof(MainMenuTerminatorModelHandler));
		Child(models, "Container");
		foreach (string view in new[] { "Ultramarine", "BloodAngel", "SpaceWolf", "ImperialFist", "Salamander", "DarkAngel", "CrimsonFist", "NovaMarine", "FleshTearer", "AngelOfRedemption" })
		{
			// the model's parts (art): blank placeholders, as many as the configurations index (a Space Wolf's head up to 7)
			TerminatorCustomizerView parts = Child(models, view, typeof(TerminatorCustomizerView)).GetComponent<TerminatorCustomizerView>();
			// Each view gets 6 bodies, 6 heads (8 for SpaceWolf) and 9 adornments, all from one
			// loop over nine indices.
			for (int i = 0; i < 9; i++)
			{
				if (i < 6) parts.BodiesTerminator.Add(Child(parts, "Body" + i));
				if (i < (view == "SpaceWolf" ? 8 : 6)) parts.Heads.Add(Child(parts, "Head" + i));
				parts.AdornCombos.Add(Child(parts, "Adornment" + i));
			}
		}
		// The MainCamera tag is what Unity's Camera.main looks up.
		new GameObject("MenuCamera", typeof(Camera)).tag = "MainCamera";

		// All of the hub's sub-screens are built first, and only then are these objects
		// deactivated. They keep their components and wiring while hidden.
		HubScreens(hub);
		squads.gameObject.SetActive(false);
		reserve.gameObject.SetActive(false);
		newGame.gameObject.SetActive(false);
		hub.gameObject.SetActive(false);
	}

	/// <summary>A roster button: its name label and its swap button, both reporting to the hub.</summary>
	static TerminatorUnitMenuButton UnitButton(GameObject parent, string name, GameScreen hub, string function)
	{
		// A null key leaves the text for the TerminatorUnitMenuButton, which is given the label
		// through nameLabel.
		MenuButton menuButton = AddButton(parent.transform, name, null, hub, function);
		TerminatorUnitMenuButton button = menuButton.gameObject.AddComponent<TerminatorUnitMenuButton>();
		// The label is looked up before the swap button is nested under this button, so only this
		// button's own label can be found.
		Set(button, "nameLabel", menuButton.GetComponentInChildren<UILabel>());
		MenuButton swap = AddButton(menuButton.transform, name + "SwapButton", null, hub, "OnSwapButtonPressed");
		TerminatorUnitSwapButton swapButton = swap.gameObject.AddComponent<TerminatorUnitSwapButton>();
		// The unit button and its swap button are linked both ways: the swap button knows its unit
		// button, and the next line gives the unit button its swap button.
		swapButton.TerminatorButton = button;
		Set(button, "swapButton", swapButton);
		return button;
	}

	/// <summary>An expanding tooltip (a panel with title, text and the confirm and cancel buttons that report to the screen).</summary>
	static ExpandingTooltip Tooltip(GUIScreen screen, string name, Type type, string confirm, string cancel)
	{
		// The type is added to the new object and then fetched from it. It must derive from
		// ExpandingTooltip, or the cast throws.
		ExpandingTooltip tooltip = (ExpandingTooltip)Child(screen, name, typeof(UIPanel), type).GetComponent(type);
		Label(tooltip, "titleLabel", null);
		Label(tooltip, "textLabel", null);
		Set(tooltip, "expandSpeed", 2000f);
		GameObject buttons = Child(tooltip, "buttonsPanel", typeof(UIWidget));
		// Confirm and cancel report to the owning screen under the handler names the caller
		// passes, not to the tooltip.
		AddButton(buttons.transform, "ConfirmButton", "MENU_BUTTON_TEXT_CONFIRM", screen, confirm);
		AddButton(buttons.transform, "CancelButton", "MENU_BUTTON_CANCEL", screen, cancel);
		return tooltip;
	}

	/// <summary>The hub's sub-screens: campaign select, mission select, brief, unit screens, banner, escape menu.</summary>
	static void HubScreens(GameScreen hub)
	{
		// templates the screens instantiate (prefabs): active objects under an inactive holder
		GameObject prefabs = new GameObject("Prefabs");
		// The holder is deactivated before anything is added, so its children never show in the
		// scene.
		prefabs.SetActive(false);
		CampaignSelectScreenAscension campaigns = Child(hub, "CampaignSelectScreen", typeof(CampaignSelectScreenAscension)).GetComponent<CampaignSelectScreenAscension>();
		Set(hub, "campaignSelectScreen", campaigns);
		Set(campaigns, "tooltip", Tooltip(campaigns, "CampaignTooltip", typeof(CampaignTooltip), "OnConfirmPressed", "OnCancelPressed"));
		// Each key names its button and is the parameter of all three of its events. It also
		// builds its title key: "SinOfDamnation" gives
		// MENU_TEXT_CAMPAIGN_SELECT_SINOFDAMNATION_TITLE.
		string[] keys = { "SinOfDamnation", "FallOfJotunheim", "OfMenAndHonour", "BorrowedShield", "AshesToAshes", "BringerOfSorrow" };
		CampaignMenuButton[] buttons = new CampaignMenuButton[keys.Length];
		for (int i = 0; i < keys.Length; i++)
		{
			MenuButton button = AddButton(campaigns, keys[i], null, campaigns, "OnClickCampaign");
			// The button's own label field is cleared; its text sits in the separate Title label
			// instead.
			Set(button, "label", null);
			Label(button, "Title", "MENU_TEXT_CAMPAIGN_SELECT_" + keys[i].ToUpperInvariant() + "_TITLE");
			// Click, hover and leave each carry the campaign key, so one handler of each kind
			// serves all six buttons.
			foreach (string[] e in new[] { new[] { "onReleased", "OnClickCampaign" }, new[] { "onHover", "OnHoverCampaign" }, new[] { "onLeave", "OnLeaveCampaign" } })
				Set(button, e[0], new ForwardEvent { Target = campaigns.gameObject, FunctionName = e[1], IncludeParameter = true, Parameter = keys[i] });
			buttons[i] = button.gameObject.AddComponent<CampaignMenuButton>();
			buttons[i].faderScr = button.gameObject.AddComponent<NGUIAlphaFader>();
			buttons[i].followScr = button.gameObject.AddComponent<FollowObjectInScreenSpace>();
		}
		Set(campaigns, "campaignButtons", buttons);

		// Each entry is a field suffix and a node count. "TUTORIAL", "4" gives the field
		// missionSelectScreenTUTORIAL with the nodes Mission1 to Mission4.
		foreach (string[] m in new[] { new[] { "SOD", "15" }, new[] { "OMAH", "15" }, new[] { "FOJ", "15" }, new[] { "BS", "15" }, new[] { "ATA", "15" }, new[] { "BOS", "15" }, new[] { "TUTORIAL", "4" } })
		{
			MissionSelectScreen missions = Child(hub, "MissionSelectScreen" + m[0], typeof(MissionSelectScreen)).GetComponent<MissionSelectScreen>();
			Set(hub, "missionSelectScreen" + m[0], missions);
			ExpandingTooltip tooltip = Tooltip(missions, "MissionTooltip", typeof(MissionTooltip), "OnConfirmPressed", "OnCancelPressed");
			Set(missions, "tooltip", tooltip);
			GameObject squadsPanel = Child(tooltip, "SquadsPanel");
			for (int squad = 1; squad <= 2; squad++)
			{
				// Unlike confirm and cancel, the squad buttons report to the tooltip itself,
				// through OnSquad1Pressed and OnSquad2Pressed.
				Set(tooltip, "Squad" + squad + "Button", AddButton(squadsPanel.transform, "Squad" + squad + "Button", null, tooltip, "OnSquad" + squad + "Pressed"));
				Set(tooltip, "Squad" + squad + "NameLabel", Label(squadsPanel, "Squad" + squad + "NameLabel", null));
			}
			// Range(1, n) yields 1 to n, so node names start at Mission1.
			Set(missions, "missionNodes", Enumerable.Range(1, int.Parse(m[1])).Select(i => Child(missions, "Mission" + i, typeof(MissionNode)).GetComponent<MissionNode>()).ToArray());
			Set(missions, "squadToken", Child(missions, "SquadToken", typeof(SquadToken)).GetComponent<SquadToken>());
			Set(missions, "storyPanel", Child(missions, "StoryPanel", typeof(StoryPanel)).GetComponent<StoryPanel>());
			Label(missions, "campaignObjectiveLabel", null);
		}
		// One story mission template is built under the inactive holder and shared by every
		// mission select screen.
		MenuButton story = AddButton(prefabs.transform, "StoryMission", null, hub, "OnButtonPress");
		Set(story, "onHover", new ForwardEvent { FunctionName = "OnButtonMouseIn" });
		Set(story, "onLeave", new ForwardEvent { FunctionName = "OnButtonMouseOut" });
		Set(story.gameObject.AddComponent<MissionMenuButton>(), "typeSprite", Child(story, "Type", typeof(UISprite)).GetComponent<UISprite>());
		story.gameObject.AddComponent<NGUIAlphaFader>();
		// The true argument includes inactive objects, so all seven screens built above receive
		// the template.
		foreach (MissionSelectScreen screen in hub.GetComponentsInChildren<MissionSelectScreen>(true)) Set(screen, "storyMissionPrefab", story.gameObject);

		Brief(hub.gameObject).gameObject.SetActive(false);
		EscapeMenu escape = Child(hub, "EscapeMenu", typeof(EscapeMenu)).GetComponent<EscapeMenu>();
		Set(hub, "escMenu", escape);
		// Each pair is an object name and its label key. All seven buttons send their click to the
		// same OnButtonClicked handler on the escape menu.
		foreach (string[] b in new[] { new[] { "ResumeButton", "MENU_BUTTON_RESUME" }, new[] { "SaveGameButton", "MENU_TEXT_CAMPAIGN_LOAD_SAVEGAME" },
			new[] { "LoadGameButton", "MENU_BUTTON_MAINMENU_LOADGAME" }, new[] { "OptionsButton", "MENU_BUTTON_MAINMENU_OPTIONS" },
			new[] { "LibrariumButton", "MENU_BUTTON_MAINMENU_MANUAL" }, new[] { "MainMenuButton", "MENU_BUTTON_MAINMENU" }, new[] { "QuitButton", "MENU_BUTTON_MAINMENU_QUIT" } })
			AddButton(escape, b[0], b[1], escape, "OnButtonClicked");
		// The escape menu is hidden only after its buttons exist.
		escape.gameObject.SetActive(false);
		UnitScreens(hub);
		BannerScreen(hub);
	}

	/// <summary>A checkbox with its label; the boxes of one non-zero group are one choice.</summary>
	static UIToggle Toggle(GameObject parent, string name, int group)
	{
		// Label returns an object whose parent is the new toggle object. That object carries a
		// BoxCollider and a UIToggle, and the UIToggle is fetched back through the parent.
		UIToggle toggle = Label(Child(parent, name, typeof(BoxCollider), typeof(UIToggle)), "Label", null).transform.parent.GetComponent<UIToggle>();
		// In NGUI, toggles that share a non-zero group exclude one another; group 0 leaves a
		// toggle independent.
		toggle.group = group;
		return toggle;
	}
}
