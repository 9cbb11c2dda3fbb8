// The loading screen and the game scene, built as their scene files hold them: the loading screen's root with its brief and
// Play button; the game's managers, cameras, audio modules and the HUD with the objects the managers and panels bind.
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void RegisterGame()
	{
		SceneRegistry.Register(Scenes.Loading, Loading);
		SceneRegistry.Register(Scenes.Game, Game);
		SceneRegistry.Register("SinOfDamnation_Mission1", Mission1);
		SceneRegistry.Register("FallOfJotunheim_Mission1", () => MissionRoot("FallOfJotunheim_Mission1"));
		SceneRegistry.Register("OfMenAndHonour_Mission1", () => MissionRoot("OfMenAndHonour_Mission1"));
	}

	/// <summary>The loading screen: mission name, image and brief, the loading panel and the Play button shown when the game is ready.</summary>
	static void Loading()
	{
		GameObject root = new GameObject("Root", typeof(UIRoot), typeof(UIPanel), typeof(LevelLoadingController));
		Child(root, "Camera", typeof(Camera), typeof(UICamera));
		Label(root, "MissionNameLabel", null);
		Child(root, "MissionImageRenderer", typeof(MeshRenderer));
		Set(root.GetComponent<LevelLoadingController>(), "BriefScreen", Brief(root));
		AddButton(root.transform, "PlayButton", "MENU_BUTTON_PLAY", root.transform, "OnPlayButtonPressed");
		Label(Child(root, "LoadingPanel"), "Label", "MENU_TEXT_LOADING");
	}

	/// <summary>A mission brief: name, description, objectives, its page buttons, mission type icons and squad buttons.</summary>
	static MissionBriefScreen Brief(GameObject parent)
	{
		MissionBriefScreen brief = Child(parent, "BriefScreen", typeof(MissionBriefScreen)).GetComponent<MissionBriefScreen>();
		Label(brief, "nameLabel", null);
		Label(brief, "descriptionLabel", null);
		Label(brief, "objectivesLabel", null);
		AddButton(brief, "nextPageButton", "MENU_BUTTON_NEXT", brief, "OnNextPagePressed");
		AddButton(brief, "prevPageButton", "MENU_BUTTON_PREVIOUS", brief, "OnPrevPagePressed");
		Child(brief, "storyMissionIcon", typeof(UISprite));
		Child(brief, "flashMissionIcon", typeof(UISprite));
		Child(brief, "squad1Button", typeof(BoxCollider), typeof(MenuButton));
		Child(brief, "squad2Button", typeof(BoxCollider), typeof(MenuButton));
		return brief;
	}

	/// <summary>The game's managers, cameras and audio modules, and the HUD with the panels of the marines' turn and deployment.</summary>
	static void Game()
	{
		// the arrows a unit's facing is picked with, around the tile the move or turn goes to: the arrows, the unit and its
		// models, and the plane the pointer picks the direction on (scene UI, layer 19, three tiles wide)
		TurnUnitObject turn = new GameObject("TurnUnitObject", typeof(TurnUnitObject)).GetComponent<TurnUnitObject>();
		foreach (string arrow in new[] { "forward", "turnLeft", "turnRight", "turn180" })
			Set(turn, arrow, Child(turn, arrow, typeof(MeshRenderer)));
		GameObject plane = Child(turn, "TurnPlane", typeof(BoxCollider));
		plane.layer = 19;
		plane.GetComponent<BoxCollider>().size = new Vector3(6f, 0.1f, 6f);
		turn.turnPlane = plane;
		turn.tileInfo = Child(turn, "tileInfo", typeof(TileInfoView)).GetComponent<TileInfoView>();
		turn.gameObject.SetActive(false);
		GameObject managers = new GameObject("GameManager", typeof(GameManager), typeof(SceneManager), typeof(ActionManager), typeof(ViewManager),
			typeof(EventManager), typeof(InputManager), typeof(EffectsManager), typeof(CombatVFXModule), typeof(AmbientManager), typeof(HideRendererManager),
			typeof(EvteLio.Tx.View.DefaultInputSetup));
		GameObject lurkZone = Child(managers, "LurkZone", typeof(LurkZoneObject));
		Child(lurkZone, "indicatorPosition");
		managers.GetComponent<ViewManager>().lurkZonePrefab = lurkZone;
		Set(managers.GetComponent<ViewManager>(), "turnObject", turn);
		managers.GetComponent<ViewManager>().entryObjectPrefab = Child(managers, "EntryObject", typeof(GenestealerEntry));
		GameObject cameras = new GameObject("CameraManager", typeof(CameraManager));
		// each board camera under the container it pans and turns: the overview camera raised and tilted down on it (the pose its
		// zoom clip holds), the strategic camera looking straight down
		GameObject overviewRig = Child(cameras, "OverviewContainer");
		GameObject overview = Child(overviewRig, "OverviewCamera", typeof(Camera), typeof(Animation), typeof(OverviewCamera));
		overview.GetComponent<Animation>().AddClip(new AnimationClip { name = "OverviewZoom" }, "OverviewZoom");
		overview.transform.localPosition = new Vector3(0f, 24f, -14f);
		overview.transform.localEulerAngles = new Vector3(60f, 0f, 0f);
		overview.GetComponent<OverviewCamera>().Container = overviewRig.transform;
		GameObject strategicRig = Child(cameras, "StrategicContainer");
		GameObject strategic = Child(strategicRig, "StrategicCamera", typeof(Camera), typeof(StrategicCamera));
		strategic.transform.localPosition = new Vector3(0f, 25f, 0f);
		strategic.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		strategic.GetComponent<StrategicCamera>().Container = strategicRig.transform;
		Child(cameras, "POVCamera", typeof(Camera), typeof(EvteLio.SpaceHulk.CameraSystem.POVCamera));
		GameObject audio = new GameObject("Audio", typeof(AudioHandler), typeof(MusicHandler), typeof(CombatSFXModule), typeof(WeaponAttackSFXModule),
			typeof(FootstepModule), typeof(VoiceOverAudioManager), typeof(GUIAudio));
		audio.GetComponent<AudioHandler>().audioSourcePrefab = Child(audio, "AudioSource", typeof(AudioSource));
		// the quick save and quick load keys (F5, F9); the object stays over scene loads
		new GameObject("SaveLoadSystemTester", typeof(SaveLoadSystemTester));

		GameObject ui = new GameObject("GUI 2D", typeof(UIRoot), typeof(UIPanel), typeof(IngameGUIManager), typeof(CursorManager), typeof(GUIGlobalColorManager));
		IngameGUIManager gui = ui.GetComponent<IngameGUIManager>();
		GameObject uiCamera = Child(ui, "Camera", typeof(Camera), typeof(UICamera));
		GameObject hud = Child(uiCamera, "AllFactions");
		Set(gui, "hudRoot", hud);
		GameObject topRight = Child(hud, "TopRight");
		foreach (string name in new[] { "POVCamera", "CameraButtons", "toggleCamButton" }) Child(topRight, name);
		Set(gui, "endTurnButton", Child(hud, "EndTurnButton", typeof(BoxCollider), typeof(EndTurnButton)));
		gui.faction1Elements.UnitPanel = Child(hud, "UnitPanel", typeof(UIPanel), typeof(UnitPanel)).GetComponent<UnitPanel>();
		Animation stats = Child(gui.faction1Elements.UnitPanel, "UnitStatsScreen", typeof(Animation), typeof(UnitStatsScreenIngame)).GetComponent<Animation>();
		foreach (string clip in new[] { "StatusPanelIn", "StatusPanelOut" }) stats.AddClip(new AnimationClip { name = clip }, clip);
		Child(hud, "Tooltip", typeof(UIPanel), typeof(StatsTooltip));
		Child(hud, "EnemyStatsPanel", typeof(UIPanel), typeof(EnemyStatsPanel));

		SquadPanel squads = Child(hud, "SquadPanel", typeof(UIPanel), typeof(SquadPanel)).GetComponent<SquadPanel>();
		SquadButtonsContainer container = Child(squads, "unitButtons", typeof(UIPanel), typeof(SquadButtonsContainer)).GetComponent<SquadButtonsContainer>();
		for (int squad = 1; squad <= 2; squad++)
		{
			GameObject group = Child(container, "Squad" + squad);
			var buttons = new System.Collections.Generic.List<TerminatorUnitMenuButton>();
			for (int i = 1; i <= 5; i++)
			{
				AddButton(group.transform, "Unit " + i, null, squads, "OnUnitClicked");
				GameObject button = group.transform.Find("Unit " + i).gameObject;
				GameObject swap = Child(button, "swapButton", typeof(BoxCollider), typeof(MenuButton), typeof(TerminatorUnitSwapButton));
				buttons.Add(swap.GetComponent<TerminatorUnitSwapButton>().TerminatorButton = button.AddComponent<TerminatorUnitMenuButton>());
			}
			Set(container, "squad" + squad + "Container", group);
			Set(container, "squad" + squad + "UnitButtons", buttons);
		}

		RerollHud(hud, squads);

		DeployPanel deploy = Child(hud, "DeployPanel", typeof(UIPanel), typeof(DeployPanel)).GetComponent<DeployPanel>();
		GameObject row = Child(deploy, "buttonContainer");
		Button[] unitButtons = new Button[5];
		UISprite[] indicators = new UISprite[5];
		for (int i = 0; i < 5; i++)
		{
			unitButtons[i] = Child(row, "Unit " + (i + 1), typeof(BoxCollider), typeof(Button)).GetComponent<Button>();
			unitButtons[i].onReleased = new ForwardEvent { Target = deploy.gameObject, FunctionName = "OnUnitClicked" };
			indicators[i] = Child(unitButtons[i], "Indicator", typeof(UISprite)).GetComponent<UISprite>();
		}
		Set(deploy, "unitButtons", unitButtons);
		Set(deploy, "unitIndicators", indicators);
		LargeButton confirm = Child(deploy, "ConfirmButton", typeof(BoxCollider), typeof(LargeButton)).GetComponent<LargeButton>();
		Set(confirm, "label", Label(confirm, "Label", "GAME_BUTTON_DEPLOY_CONFIRM"));
		Set(confirm, "onReleased", new ForwardEvent { Target = deploy.gameObject, FunctionName = "ConfirmButtonClicked" });
		Set(deploy, "confirmBtn", confirm);

		// the templates of the HUD's markers over the board (a lurk zone's status icons, an action's cost), held inactive
		GameObject templates = Child(ui, "Templates");
		GUIFromWorldspace marker = Child(templates, "WorldPosition", typeof(UIPanel), typeof(GUIFromWorldspace)).GetComponent<GUIFromWorldspace>();
		marker.sprite = Child(marker, "Sprite", typeof(UISprite)).GetComponent<UISprite>();
		marker.label = Label(marker, "Label", null);
		gui.worldPositionPrefab = marker.gameObject;
		GUIFromWorldspaceCost cost = Child(templates, "TileCost", typeof(UIPanel), typeof(GUIFromWorldspaceCost)).GetComponent<GUIFromWorldspaceCost>();
		cost.sprite = Child(cost, "Sprite", typeof(UISprite)).GetComponent<UISprite>();
		cost.label = Label(cost, "Label", null);
		cost.apLabel = Label(cost, "apLabel", null);
		cost.cpLabel = Label(cost, "cpLabel", null);
		cost.iconSprite = Child(cost, "iconSprite", typeof(UISprite)).GetComponent<UISprite>();
		gui.tileCostPrefab = cost.gameObject;
		templates.SetActive(false);

		GameHud(uiCamera, hud);
		ActionsHud(hud, gui);
		MissionEnd(ui, uiCamera);
		GameCameras(hud);
		// shown on demand: the turn notice (input is off while it shows; outside the HUD, which hides meanwhile) and the item found screen
		GameNotification notification = Child(uiCamera, "GameNotification", typeof(UIPanel), typeof(GameNotification)).GetComponent<GameNotification>();
		Set(notification, "panel", notification.GetComponent<UIPanel>());
		Label(notification, "headingLabel", null);
		Set(notification, "continueButton", AddButton(notification, "YesButton", "MENU_BUTTON_YES", notification, "OnButtonClicked").transform);
		Set(notification, "cancelButton", AddButton(notification, "NoButton", "MENU_BUTTON_NO", notification, "OnButtonClicked").transform);
		notification.gameObject.SetActive(false);
		Child(hud, "ItemFoundScreen", typeof(ItemFoundScreen)).SetActive(false);
		GenestealerHud(uiCamera, hud);
	}
}
