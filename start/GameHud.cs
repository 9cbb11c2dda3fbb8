// The game scene's HUD beyond the unit, squad and deploy panels: the objectives list, the battle log and the in-mission menu.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void GameHud(GameObject uiCamera, GameObject hud)
	{
		// the templates the HUD instantiates: active children of an inactive holder
		GameObject templates = Child(uiCamera, "Templates");
		templates.SetActive(false);
		GameObject objective = Child(templates, "ObjectiveHudItem", typeof(ObjectiveHudItem));
		Label(objective, "label", null);
		Child(objective, "checkmark", typeof(UISprite));
		GameObject saveSlot = Child(templates, "SaveSlotButton", typeof(BoxCollider), typeof(MenuButton));
		Set(saveSlot.GetComponent<MenuButton>(), "label", Label(saveSlot, "Label", null));
		Set(saveSlot.GetComponent<MenuButton>(), "onReleased", new ForwardEvent { IncludeParameter = true });

		// the objectives list (IngameGUIManager.objectivesList): the mission's texts, a header and one line per objective
		ObjectivesList objectives = Child(hud, "ObjectivesList", typeof(UIPanel), typeof(ObjectivesList)).GetComponent<ObjectivesList>();
		GameObject contents = Child(objectives, "contents");
		Label(contents, "briefingStartLabel", null);
		Label(contents, "missionInfoLabel", null);
		Label(contents, "requirementsLabel", null);
		Label(contents, "objectivesHeader", "GAME_TEXT_OBJECTIVES_HEADER");
		Child(contents, "objectivesContainer");
		Label(contents, "additionalInfoLabel", null);
		Label(contents, "briefingEndLabel", null);
		Set(objectives, "objectiveHudItemPrefab", objective.GetComponent<ObjectiveHudItem>());

		// the battle log (a Panel: it switches itself off with its parent, so it stays out of the HUD root): the game log in a
		// scroll view, the log and chat buttons, the quit button of network games
		BattleLogPanel log = Child(uiCamera, "BattleLogPanel", typeof(UIPanel), typeof(BattleLogPanel), typeof(ScaleUI)).GetComponent<BattleLogPanel>();
		Label(Child(log, "scrollView", typeof(ScrollView)), "label", null);
		foreach (string[] b in new[] { new[] { "chatButton", "ChatButton", null }, new[] { "logButton", "LogButton", "MENU_TEXT_OPTIONS_GAMEPLAY_BATTLELOG" } })
		{
			Button button = Child(log, b[0], typeof(BoxCollider), typeof(Button)).GetComponent<Button>();
			Label(button, "Label", b[2]);
			button.onReleased = new ForwardEvent { Target = log.gameObject, FunctionName = "OnButtonClicked", IncludeParameter = true, Parameter = b[1] };
		}
		AddButton(log, "quitButton", "MENU_BUTTON_MAINMENU_QUIT", log, "OnQuitButtonClicked");
		BattleLogNetwork(log);
		GameObject chatOnly = Child(log, "chatOnly");
		UIInput chatInput = TextInput(chatOnly, "ChatInput");
		chatInput.onSubmit.Add(new EventDelegate(log, "OnSubmit"));
		Set(log, "inputField", chatInput);

		// the in-mission menu (Escape): its buttons, the options, save, load and confirm panels, the input blocker behind it
		GameObject blocker = Child(uiCamera, "CaptureMouseEvents", typeof(BoxCollider), typeof(CaptureMouseEvents));
		Child(uiCamera, "GUIManager", typeof(GUIManager));
		IngameMenu menu = Child(uiCamera, "IngameMenu", typeof(IngameMenu)).GetComponent<IngameMenu>();
		foreach (string[] b in new[] { new[] { "ResumeButton", "MENU_BUTTON_RESUME" }, new[] { "SaveButton", "GAME_BUTTON_OPTIONS_SAVE" },
			new[] { "LoadButton", "GAME_BUTTON_OPTIONS_LOAD" }, new[] { "OptionsButton", "MENU_BUTTON_MAINMENU_OPTIONS" },
			new[] { "RestartButton", "GAME_BUTTON_OPTIONS_RESTART" }, new[] { "QuitButton", "MENU_BUTTON_MAINMENU_QUIT" } })
			AddButton(menu, b[0], b[1], menu, "OnButtonClicked");
		Label(Child(menu, "optionsPanel"), "Title", "MENU_TEXT_OPTIONS_TITLE");
		GameObject savePanel = Child(menu, "savePanel");
		Child(savePanel, "saveGameSlotContainer", typeof(UIPanel), typeof(UIScrollView));
		Label(savePanel, "saveEmptyLabel", null);
		WithParameter(AddButton(savePanel.transform, "CreateNewButton", "GAME_BUTTON_OPTIONS_SAVE", menu, "OnSaveLoadGameButtonClick"), "createNew");
		WithParameter(AddButton(savePanel.transform, "saveGameOverwriteButton", "MENU_BUTTON_OVERWRITE", menu, "OnSaveLoadGameButtonClick"), "overwrite");
		GameObject loadPanel = Child(menu, "loadPanel");
		Child(loadPanel, "loadGameSlotContainer", typeof(UIPanel), typeof(UIScrollView));
		Label(loadPanel, "loadEmptyLabel", null);
		WithParameter(AddButton(loadPanel.transform, "loadGameButton", "GAME_BUTTON_OPTIONS_LOAD", menu, "OnSaveLoadGameButtonClick"), "load");
		GameObject sure = Child(menu, "areYouSurePanel");
		Label(sure, "areYouSureLabel", null);
		AddButton(sure.transform, "YesButton", "MENU_BUTTON_YES", menu, "OnButtonClicked");
		sure.SetActive(false);
		Set(menu, "saveSlotButtonPrefab", saveSlot);
		menu.gameObject.SetActive(false);
	}

	/// <summary>The button's release sends its sender with the parameter.</summary>
	static void WithParameter(MenuButton button, string parameter)
	{
		button.onReleasedEventHandler.IncludeParameter = true;
		button.onReleasedEventHandler.Parameter = parameter;
	}
}
