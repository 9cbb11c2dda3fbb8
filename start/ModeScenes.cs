// The MainMenu scene's objects of the tutorial and the endless mode, as the scene file and its prefabs hold them: the tutorial
// popups TutorialManager loads (Resources Tutorials/US/Default/<key>: a panel with the step's text and its close button), the
// Game mode screen (EndlessModeScreen with its seed input and squad buttons), the endless mode's UI manager and its continuation
// (EndlessModeContinue).
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	/// <summary>The tutorial steps of the missions (TutorialManager.Update, the level's Tutorial.ShowIndex), of the hub (GameScreen.UpdateTutorial)
	/// and the hint of a hotseat or online game's first turn (TutorialManager.Update).</summary>
	static readonly string[] TutorialKeys = { "Tut-Deploy", "Tut-Deployment", "Tut-MovementNap", "Tut-MovementTurn", "Tut-DeployMore", "Tut-Cleanse",
		"Tut-Bulkhead", "Tut-Menu-AfterLevel1", "Tut-Menu-AfterLevel2", "Tut-Menu-AfterLevel3", "Tut-Menu-AfterLevel4", "Tut-Menu-AttributesInfo",
		"Tut-Menu-AttributesDescription", "Tut-Menu-MissionInfo", "Tut-Menu-PsykerSwap", "Turn0-Multiplayer" };

	static void ModeScreens(GameObject ui, MainMenuScreen menu)
	{
		// prefabs are assets: made once and kept over scene loads
		GameObject prefabs = Resources.Load("Tutorials/US/Default/" + TutorialKeys[0]) != null ? null : new GameObject("TutorialPrefabs");
		if (prefabs != null) { prefabs.SetActive(false); Object.DontDestroyOnLoad(prefabs); }
		foreach (string key in prefabs != null ? TutorialKeys : new string[0])
		{
			GameObject popup = Child(prefabs, key, typeof(UIPanel), typeof(TutorialPopup));
			Label(popup, "Text", "TUTORIAL_" + key.Replace("Tut-", "").Replace("-", "_").ToUpperInvariant());
			AddButton(popup.transform, "CloseTutorialButton", "MENU_BUTTON_CONTINUE", popup.transform, "OnCloseButtonPressed");
			Resources.Register("Tutorials/US/Default/" + key, popup);
		}

		new GameObject("EndlessModeUIManager", typeof(EndlessModeUIManager));
		// starts the run's next level when the scene loads after a won endless mission (FadeScreenController.ContinueEndlessMode)
		new GameObject("EndlessModeContinue", typeof(EndlessModeContinue));
		EndlessModeScreen endless = Child(ui, "EndlessModeScreen", typeof(EndlessModeScreen)).GetComponent<EndlessModeScreen>();
		Set(menu, "gamemodeScreen", endless);
		Label(endless, "Title", "MENU_TEXT_ENDLESS_TITLE");
		Label(endless, "SeedTitle", "MENU_TEXT_ENDLESS_SEED");
		UIInput seed = TextInput(endless.gameObject, "SeedInput");
		seed.onChange.Add(new EventDelegate(endless, "OnInputChange"));
		Set(endless, "seedInput", seed);
		Child(endless, "saveSlotsContentPanel");
		// the save slots list the load game screen's slot template (the same prefab)
		Set(endless, "saveGameSlotPrefab", ui.transform.Find("LoadGameScreen/Templates/SaveGameSlot").GetComponent<SaveGameSlot>());
		Set(endless, "squad1Button", AddButton(endless, "Squad1Button", null, endless, "OnSquad1ButtonClicked"));
		Set(endless, "squad2Button", AddButton(endless, "Squad2Button", null, endless, "OnSquad2ButtonClicked"));
		AddButton(endless, "RandomSquadButton", "MENU_BUTTON_ENDLESS_RANDOMSQUAD", endless, "OnRandomSquadButtonClicked");
		AddButton(endless, "BackButton", "MENU_BUTTON_BACK", endless, "OnBackButtonClicked");
		endless.gameObject.SetActive(false);
	}
}
