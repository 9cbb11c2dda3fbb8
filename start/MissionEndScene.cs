// The game scene's mission end, built as the scene file holds it: the mission end screen (title, mission name and result,
// its section buttons with their panels and rows, one XP bar per squad button) and the debriefing panel (heading,
// statistics, unlocks, replay, next mission and main menu buttons, the campaign banner, the players' banners); the unlock notices over them.
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void MissionEnd(GameObject ui, GameObject uiCamera)
	{
		MissionEndScreen end = Child(ui, "MissionEndScreen", typeof(UIPanel), typeof(MissionEndScreen)).GetComponent<MissionEndScreen>();
		foreach (string name in new[] { "titleLabel", "missionNameLabel", "missionInfoLabel", "endlessModeComplete" }) Label(end, name, null);
		Set(end, "backgroundPanel", Child(end, "Background", typeof(UISprite)).GetComponent<UISprite>());
		Set(end, "fader", Child(end, "fader", typeof(NGUIAlphaFader)).GetComponent<NGUIAlphaFader>());
		foreach (string[] b in new[] { new[] { "MissionReport", "GAME_TEXT_MISSIONENDSCREEN_MISSIONREPORT" }, new[] { "BonusObjectives", "GAME_TEXT_MISSIONENDSCREEN_BONUSOBJECTIVES" },
			new[] { "Kills", "GAME_TEXT_MISSIONENDSCREEN_KILLS" }, new[] { "ItemsFound", "GAME_TEXT_MISSIONENDSCREEN_ITEMSFOUND" },
			new[] { "ResupplyPhase", "GAME_TEXT_MISSIONENDSCREEN_RESUPPLYPHASE" }, new[] { "Continue", "MENU_BUTTON_CONTINUE" } })
			Set(end, char.ToLower(b[0][0]) + b[0].Substring(1) + "Button", AddButton(end, b[0] + "Button", b[1], end, "On" + b[0] + "Pressed"));
		// one XP bar per squad button (the HUD's squad buttons, which the screen puts in mission over mode)
		var bars = new MissionEndScreenXPBar[10];
		for (int i = 0; i < bars.Length; i++)
		{
			bars[i] = Child(end, "XPBar" + (i + 1), typeof(MissionEndScreenXPBar)).GetComponent<MissionEndScreenXPBar>();
			Set(bars[i], "xpBar", Child(bars[i], "xpBar", typeof(UISlider)).GetComponent<UISlider>());
			Set(bars[i], "levelUpIcon", Label(bars[i], "levelUpIcon", "GAME_TEXT_MISSIONENDSCREEN_LEVELUP").gameObject);
			Set(bars[i], "maxLabel", Label(bars[i], "maxLabel", "GAME_TEXT_MISSIONENDSCREEN_MAX").gameObject);
		}
		Set(end, "xpBars", bars);
		var report = new MissionEndScreen.MissionReportPanel();
		StatPanel(end, "MissionReportPanel", report, 4, "GAME_TEXT_MISSIONENDSCREEN_TURNSUSED", "GAME_TEXT_MISSIONENDSCREEN_TERMINATORSLOST");
		report.turnsUsedAmount = Label(report.panel, "turnsUsedAmount", null);
		report.terminatorsLostAmount = Label(report.panel, "terminatorsLostAmount", null);
		report.objectivesCompletedHeader = Label(report.panel, "objectivesCompletedHeader", "GAME_TEXT_MISSIONENDSCREEN_OBJECTIVESCOMPLETED");
		report.totalPoints = Label(report.panel, "totalPoints", null);
		Set(end, "missionReportPanel", report);
		var kills = new MissionEndScreen.KillsPanel();
		StatPanel(end, "KillsPanel", kills, 10, "GAME_TEXT_MISSIONENDSCREEN_TOTALKILLS");
		kills.totalKillsAmount = Label(kills.panel, "totalKillsAmount", null);
		kills.individualKillsHeader = Label(kills.panel, "individualKillsHeader", "GAME_TEXT_MISSIONENDSCREEN_INDIVIDUALKILLS");
		Set(end, "killsPanel", kills);
		var items = new MissionEndScreen.ItemsFoundPanel();
		StatPanel(end, "ItemsFoundPanel", items, 0);
		items.itemSprite = Child(items.panel, "itemSprite", typeof(UISprite)).GetComponent<UISprite>();
		items.itemNameLabel = Label(items.panel, "itemNameLabel", null);
		items.itemStatsLabel = Label(items.panel, "itemStatsLabel", null);
		Set(end, "itemsFoundPanel", items);
		var resupply = new MissionEndScreen.ResupplyPanel();
		StatPanel(end, "ResupplyPanel", resupply, 10);
		Set(end, "resupplyPanel", resupply);
		end.gameObject.SetActive(false);

		DebriefingPanel debriefing = Child(ui, "DebriefingPanel", typeof(UIPanel), typeof(DebriefingPanel)).GetComponent<DebriefingPanel>();
		Set(debriefing, "headingUILabel", Label(debriefing, "headingUILabel", null));
		Label(debriefing, "subCaption", null);
		GameObject buttons = Child(debriefing, "buttonsContainer");
		foreach (string[] b in new[] { new[] { "statsButton", "GAME_BUTTON_DEBRIEFING_STATS" }, new[] { "unlocksButton", "GAME_BUTTON_DEBRIEFING_UNLOCKS" },
			new[] { "replayButton", "GAME_BUTTON_DEBRIEFING_REPLAY" }, new[] { "nextMissionButton", "GAME_BUTTON_DEBRIEFING_NEXTMISSION" },
			new[] { "MainMenuButton", "MENU_BUTTON_MAINMENU" } })
			AddButton(buttons.transform, b[0], b[1], debriefing, "OnButtonClicked");
		Child(debriefing, "debriefingPanelBottomRight").SetActive(false);
		Child(debriefing, "campaignBanner");
		var statistics = new DebriefingPanel.StatisticsView { rootContainer = Child(debriefing, "Statistics") };
		foreach (string[] s in new[] { new[] { "CompletionTime", "GAME_TEXT_DEBRIEFING_TIME" }, new[] { "Kills", "GAME_TEXT_DEBRIEFING_KILLS" },
			new[] { "Survivors", "GAME_TEXT_DEBRIEFING_SURVIVORS" }, new[] { "Turns", "GAME_TEXT_DEBRIEFING_TURNS" } })
		{
			Label(statistics.rootContainer, s[0] + "Title", s[1]);
			Set(statistics, s[0], Label(statistics.rootContainer, s[0], null));
		}
		Set(debriefing, "statisticsView", statistics);
		var multiplayer = new DebriefingPanel.Multiplayer { rootContainer = Child(debriefing, "Multiplayer") };
		multiplayer.mePlayerName = Label(multiplayer.rootContainer, "mePlayerName", null);
		multiplayer.otherPlayerName = Label(multiplayer.rootContainer, "otherPlayerName", null);
		Set(debriefing, "multiplayer", multiplayer);
		var unlocks = new DebriefingPanel.UnlocksView { rootContainer = Child(debriefing, "Unlocks") };
		Label(unlocks.rootContainer, "Label", "GAME_TEXT_DEBRIEFING_UNLOCKS");
		Set(debriefing, "unlocksView", unlocks);
		// the players' banner models on the debriefing's two sides (three slots a side: a versus game shows the middle ones)
		foreach (string side in new[] { "left", "right" })
			Set(debriefing, side + "PersonalBanners", Enumerable.Range(0, 3).Select(i => BannerModel(debriefing.gameObject, side + "PersonalBanner" + i)).ToArray());
		debriefing.gameObject.SetActive(false);

		// the unlock notices (a campaign banner, a banner part) queue through the notification manager
		uiCamera.AddComponent<NotificationManager>();
		Notice(uiCamera);
	}

	/// <summary>A section panel of the mission end screen with its title labels and its rows (three labels each).</summary>
	static void StatPanel(MissionEndScreen end, string name, MissionEndScreen.StatScreenInspectorBase panel, int rows, params string[] titles)
	{
		panel.panel = Child(end, name);
		foreach (string title in titles) Label(panel.panel, title.Substring(title.LastIndexOf('_') + 1), title);
		panel.statContainers = new MissionEndScreenStatContainer[rows];
		for (int i = 0; i < rows; i++)
		{
			MissionEndScreenStatContainer row = panel.statContainers[i] = Child(panel.panel, "Row" + (i + 1), typeof(MissionEndScreenStatContainer)).GetComponent<MissionEndScreenStatContainer>();
			row.label1 = Label(row, "label1", null);
			row.label2 = Label(row, "label2", null);
			row.label3 = Label(row, "label3", null);
		}
		panel.panel.SetActive(false);
	}
}
