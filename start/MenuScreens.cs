// The MainMenu scene's remaining screens and panels, as the scene file holds them: the librarium with the manual, the
// other games screen, the options' video, advanced video, gameplay and controls panels, the notice the video panel
// shows, and the store's buy labels of the new game and campaign select screens.
using System.Xml;
using EvteLio.SpaceHulk.GUI;
using EvteLio.Tx.View;
using GarroTix.Core;
using UnityEngine;

public static partial class GameScenes
{
	static readonly string[][] OtherGames = { new[] { "spaceHulk", "SH" }, new[] { "jaf", "JAF" }, new[] { "talisman", "T" }, new[] { "cw", "CW" },
		new[] { "killteam", "KT" }, new[] { "sov", "SOV" }, new[] { "bloodbowl", "BB" }, new[] { "whq", "WHQ" } };

	/// <summary>The librarium (its manual), other games, the default key bindings, the notice and the buy labels.</summary>
	static void MenuScreens(GameObject ui, MainMenuScreen menu)
	{
		new GameObject("InputSetup", typeof(DefaultInputSetup));
		// the notice's own panel (a pop-up over the screens: the refusals of a login or an account, the network errors)
		NetworkNotification notice = Child(ui, "NetworkNotification", typeof(UIPanel), typeof(NetworkNotification)).GetComponent<NetworkNotification>();
		Set(notice, "descriptionLabel", Label(notice, "descriptionLabel", null));
		Set(notice, "pressAnyKeyLabel", Label(notice, "pressAnyKeyLabel", null));
		// templates the screens instantiate (prefabs): active objects under an inactive holder
		GameObject prefabs = new GameObject("MenuPrefabs");
		prefabs.SetActive(false);

		LibrariumScreen librarium = Child(ui, "LibrariumScreen", typeof(LibrariumScreen)).GetComponent<LibrariumScreen>();
		Set(menu, "librariumScreen", librarium);
		GameObject left = Child(librarium, "leftPanel", typeof(UIPanel));
		Label(left, "mainHeading", null);
		Child(Child(left, "buttonsScrollView", typeof(UIScrollView)), "buttonsGrid", typeof(UIGrid));
		GameObject right = Child(librarium, "rightPanel", typeof(UIPanel));
		Label(right, "subHeading", null);
		Child(right, "subContent");
		Set(librarium, "backButton", AddButton(librarium, "BackButton", "MENU_BUTTON_BACK", librarium, "OnBackButtonPressed").gameObject);
		Set(librarium, "buttonPrefab", AddButton(prefabs.transform, "LibrariumButton", null, librarium, "OnButtonClicked"));
		Set(librarium, "manualScreen", Manual(right, menu).gameObject);
		// the pages the entries name (prefabs under Resources/Tutorials/US/Default): a panel with the entry's text
		foreach (XmlDocument doc in Storage.LoadXmlResources("Data/Librarium"))
			foreach (XmlNode item in doc.DocumentElement.SelectNodes("Item"))
			{
				string prefab = item.Attributes["prefab"].Value;
				GameObject page = Child(prefabs, prefab, typeof(UIPanel));
				Label(page, "Text", "LIB_PAGE_" + prefab.ToUpperInvariant());
				Resources.Register("Tutorials/US/Default/" + prefab, page);
			}

		OtherGamesScreen others = Child(ui, "OtherGamesScreen", typeof(OtherGamesScreen)).GetComponent<OtherGamesScreen>();
		Set(menu, "otherGamesScreen", others);
		GameObject grid = Child(Child(others, "leftPanel", typeof(UIPanel)), "buttonsGrid", typeof(UIGrid));
		GameObject panels = Child(others, "rightPanel", typeof(UIPanel));
		foreach (string[] game in OtherGames)
		{
			Set(others, game[0] + "Button", AddButton(grid.transform, game[0] + "Button", "MENU_BUTTON_OTHERGAMES_" + game[1], others, "OnButtonClicked"));
			GameObject panel = Child(panels, game[0] + "Screen");
			Label(panel, "Title", "MENU_BUTTON_OTHERGAMES_" + game[1]);
			Label(panel, "Text", "MENU_TEXT_OTHERGAMES_" + game[1]);
			AddButton(panel.transform, game[1] + "GameButton", "MENU_BUTTON_OTHERGAMES_SEEMORE", others, "OnSeeMore");
		}
		Set(others, "backButton", AddButton(others, "BackButton", "MENU_BUTTON_BACK", others, "OnButtonClicked").gameObject);

		BuyLabels(ui);
		librarium.gameObject.SetActive(false);
		others.gameObject.SetActive(false);
	}

	/// <summary>The manual: chapter buttons for its selectors, each selector's chapter buttons and pages.</summary>
	static ManualScreen Manual(GameObject parent, MainMenuScreen menu)
	{
		ManualScreen manual = Child(parent, "manualScreen", typeof(ManualScreen)).GetComponent<ManualScreen>();
		Set(manual, "mainMenuScreen", menu);
		foreach (string chapter in new[] { "Rules", "Units", "Weapons", "Story" })
			AddButton(manual, chapter + "Button", "MANUAL_BUTTON_" + chapter.ToUpperInvariant(), manual, "OnButtonClicked");
		// each chapter button (named as the selector dispatches), the page field it shows and the librarium entry's text on it
		RulesChapterSelector rules = Selector<RulesChapterSelector>(manual, "rulesScreen", new[] { new[] { "1Navigation", "navigation", "RULES_NAVIGATION" },
			new[] { "3ActionPoints", "movementap", "RULES_ACTIONPOINTS" }, new[] { "8Overwatch", "overwatchguard", "RULES_OVERWATCH" } });
		Set(rules, "navigationButton", rules.transform.Find("1Navigation").GetComponent<MenuButton>());
		UnitsChapterSelector units = Selector<UnitsChapterSelector>(manual, "unitsScreen", new[] { new[] { "1TerminatorArmourWeapons", "Terminators", "UNITS_TERMINATOR" },
			new[] { "4Genestealers", "Genestealers", "UNITS_GENESTEALER" } });
		Set(units, "TerminatorButton", units.transform.Find("1TerminatorArmourWeapons").GetComponent<MenuButton>());
		WeaponsChapterSelector weapons = Selector<WeaponsChapterSelector>(manual, "weaponsScreen", new[] { new[] { "1StormBolter", "stormBolter", "WEAPONS_STORMBOLTER" },
			new[] { "5HeavyFlamer", "heavyFlamer", "WEAPONS_HEAVYFLAMER" } });
		Set(weapons, "stormBolterButton", weapons.transform.Find("1StormBolter").GetComponent<MenuButton>());
		StoryChapterSelector story = Child(manual, "storyScreen", typeof(StoryChapterSelector)).GetComponent<StoryChapterSelector>();
		Set(story, "storyLabel", Label(story, "storyLabel", "MANUAL_TEXT_STORY"));
		foreach (GUIScreen screen in new GUIScreen[] { rules, units, weapons, story }) screen.gameObject.SetActive(false);
		return manual;
	}

	/// <summary>A manual chapter: its buttons (reporting to it), each with the page it shows (a field of the selector) and the page's text.</summary>
	static T Selector<T>(ManualScreen manual, string field, string[][] chapters) where T : GUIScreen
	{
		T selector = Child(manual, field, typeof(T)).GetComponent<T>();
		Set(manual, field, selector);
		foreach (string[] chapter in chapters)
		{
			AddButton(selector, chapter[0], "LIB_" + chapter[2], selector, "OnButtonClicked");
			GameObject page = Child(selector, chapter[1]);
			Label(page, "Text", "LIB_PAGE_LIB" + chapter[2].Replace("_", ""));
			Set(selector, chapter[1], page);
		}
		return selector;
	}

	/// <summary>The labels the new game and campaign select screens show while a pack is not owned.</summary>
	static void BuyLabels(GameObject ui)
	{
		Transform newGame = ui.transform.Find("NewGameScreen");
		foreach (string[] b in new[] { new[] { "ifBuyLabel", "IF" }, new[] { "salBuyLabel", "SAL" }, new[] { "daBuyLabel", "DA" } })
			Set(newGame.GetComponent<ChapterScreenAscension>(), b[0], Label(newGame.Find("chapterButtonsPanel"), b[0], "MENU_TEXT_CHAPTER_BUY_" + b[1]).gameObject);
		Transform campaigns = ui.transform.Find("GameScreen/CampaignSelectScreen");
		foreach (string[] b in new[] { new[] { "ifBuyLabel", "BS" }, new[] { "salBuyLabel", "ATA" }, new[] { "daBuyLabel", "BOS" } })
			Set(campaigns.GetComponent<CampaignSelectScreenAscension>(), b[0], Label(campaigns, b[0], "MENU_TEXT_CAMPAIGN_BUY_" + b[1]).gameObject);
	}

	/// <summary>The options' video, advanced video, gameplay and controls panels with their controls, Apply and Default.</summary>
	static void OptionsPanels(GameObject right)
	{
		VideoPanel video = Child(right, "VideoPanel", typeof(VideoPanel)).GetComponent<VideoPanel>();
		Bar(video, "resolutionBar", "MENU_TEXT_OPTIONS_VIDEO_RESOLUTION");
		Check(video, "fullScreenCheckBox", "MENU_TEXT_OPTIONS_VIDEO_FULLSCREEN");
		Bar(video, "qualityBar", "MENU_TEXT_OPTIONS_VIDEO_QUALITY");
		Bar(video, "vsyncBar", "MENU_TEXT_OPTIONS_VIDEO_VSYNC");
		Check(video, "vfxCheckBox", "MENU_TEXT_OPTIONS_VIDEO_VFX");
		Check(video, "disableVolLightCheckBox", "MENU_TEXT_OPTIONS_VIDEO_DISABLEVOLLIGHT");
		Check(video, "disableOverwatchConesCheckBox", "MENU_TEXT_OPTIONS_VIDEO_DISABLEOVERWATCHCONES");
		ApplyAndDefault(video);

		VideoAdvancedPanel advanced = Child(right, "VideoAdvancedPanel", typeof(VideoAdvancedPanel)).GetComponent<VideoAdvancedPanel>();
		foreach (string effect in new[] { "Gamma", "Vignette", "ColorCorrection", "Bloom", "NoiseGrain" })
			Slider(advanced, char.ToLowerInvariant(effect[0]) + effect.Substring(1) + "Slider", "MENU_TEXT_OPTIONS_VIDEOADVANCED_" + effect.ToUpperInvariant(), effect + "Changed");
		ApplyAndDefault(advanced);

		GameplayPanel gameplay = Child(right, "GameplayPanel", typeof(GameplayPanel)).GetComponent<GameplayPanel>();
		Bar(gameplay, "animationSpeed", "MENU_TEXT_OPTIONS_GAMEPLAY_ANIMATIONSPEED");
		SwitchBar plasma = Bar(gameplay, "plasmaColorBar", "MENU_TEXT_OPTIONS_GAMEPLAY_PLASMACOLOR");
		// the colours the bar offers, and the sample's colour for each
		Set(plasma, "options", new[] { "Blue", "Green", "Red", "White" });
		Set(gameplay, "plasmaColorList", new[] { Color.blue, Color.green, Color.red, Color.white });
		Set(gameplay, "plasmaColorSprite", Child(plasma, "plasmaColorSprite", typeof(UISprite)).GetComponent<UISprite>());
		Bar(gameplay, "genestealerSkinBar", "MENU_TEXT_OPTIONS_GAMEPLAY_GENESTEALERSKIN");
		Check(gameplay, "genestealerSkinOverride", "MENU_TEXT_OPTIONS_GAMEPLAY_OVERRIDESKIN");
		Check(gameplay, "battleLogCheckBox", "MENU_TEXT_OPTIONS_GAMEPLAY_BATTLELOG");
		Check(Child(gameplay, "shoulderCameraContainer"), "shoulderCameraCheckBox", "MENU_TEXT_OPTIONS_GAMEPLAY_SHOULDERCAMERA");
		Check(gameplay, "timerCheckBox", "MENU_TEXT_OPTIONS_GAMEPLAY_TIMER");
		Check(gameplay, "objectivesCheckBox", "MENU_TEXT_OPTIONS_GAMEPLAY_OBJECTIVES");
		Check(gameplay, "endTurnCheckBox", "MENU_TEXT_OPTIONS_GAMEPLAY_ENDTURN");
		Check(gameplay, "showObjectiveMarkers", "MENU_TEXT_OPTIONS_GAMEPLAY_OBJECTIVEMARKERS");
		ApplyAndDefault(gameplay);

		InputPanel input = Child(right, "InputPanel", typeof(InputPanel)).GetComponent<InputPanel>();
		Child(Child(input, "scrollView", typeof(UIScrollView)), "keyBindButtonsContainer");
		Label(input, "helpText", "MENU_TEXT_OPTIONS_INPUT_HELP");
		GameObject holder = new GameObject("KeyBindPrefabs");
		holder.SetActive(false);
		KeyBindButton row = Child(holder, "KeyBindButton", typeof(KeyBindButton)).GetComponent<KeyBindButton>();
		Set(row, "NameLabel", Label(row, "NameLabel", null));
		Set(row, "PrimaryBindLabel", AddButton(row, "PrimaryBind", null, row, "OnPrimaryBindPressed").transform.Find("Label").GetComponent<UILabel>());
		Set(row, "SecondaryBindLabel", AddButton(row, "SecondaryBind", null, row, "OnSecondaryBindPressed").transform.Find("Label").GetComponent<UILabel>());
		Set(input, "keyBindButtonPrefab", row);
		AddButton(input, "DefaultButton", "MENU_BUTTON_OPTIONS_DEFAULT", input, "OnDefaultPressed");
	}

	/// <summary>A switch bar: its title, the label of the current option, previous and next buttons reporting to it.</summary>
	static SwitchBar Bar(MonoBehaviour panel, string name, string key)
	{
		SwitchBar bar = Child(panel, name, typeof(SwitchBar)).GetComponent<SwitchBar>();
		Label(bar, "Title", key);
		Set(bar, "label", Label(bar, "label", null));
		Set(bar, "previousButton", AddButton(bar, "previousButton", "MENU_BUTTON_PREVIOUS", bar, "OnButtonClicked"));
		Set(bar, "nextButton", AddButton(bar, "nextButton", "MENU_BUTTON_NEXT", bar, "OnButtonClicked"));
		return bar;
	}

	/// <summary>A check box (clicked on itself) with its check mark and label.</summary>
	static void Check(Component parent, string name, string key) { Check(parent.gameObject, name, key); }

	static void Check(GameObject parent, string name, string key)
	{
		Checkbox box = Child(parent, name, typeof(BoxCollider), typeof(Checkbox)).GetComponent<Checkbox>();
		Set(box, "checkmark", Child(box, "checkmark", typeof(UISprite)).GetComponent<UISprite>());
		Set(box, "label", Label(box, "label", key));
	}

	/// <summary>A panel's Apply button (OnButtonClicked with the button) and Default button (OnDefaultPressed).</summary>
	static void ApplyAndDefault(MonoBehaviour panel)
	{
		Set(panel, "applyButton", AddButton(panel, "ApplyButton", "MENU_BUTTON_OPTIONS_APPLY", panel, "OnButtonClicked").gameObject);
		AddButton(panel, "DefaultButton", "MENU_BUTTON_OPTIONS_DEFAULT", panel, "OnDefaultPressed");
	}
}
