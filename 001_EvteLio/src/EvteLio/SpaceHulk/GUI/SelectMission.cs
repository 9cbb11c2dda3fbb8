/*
 * Drives the mission-selection screen: SetCampaign resets the world model for a campaign, shows or
 * hides the difficulty controls, rebuilds the mission button list and shows the first listed
 * mission's details. Each mission button sends its hover and release events back to this object by
 * method name, carrying the mission key. Hovering a button updates currentSelectedMission and the
 * info panel; clicking starts the selected mission. Outside network mode it goes to the briefing
 * screen; in network mode it goes through the static request/accept/decline path, which shares the
 * network notification with callers elsewhere. isStarting stops hover and click handling while a
 * local start is under way.
 */
using System.Collections.Generic;
using EvteLio.Helpers;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class SelectMission : GUIScreen
    {
        /// <summary>
        /// Campaign screen this one reads IsNetworkMode and MPModeType from; it is also hidden when
        /// a local game starts.
        /// </summary>
        [SerializeField]
        private CampaignScreen campaignScreen;

        /// <summary>
        /// Second campaign screen, only hidden here when a local game starts.
        /// </summary>
        [SerializeField]
        private GUIScreen mpCampaignScreen;

        [SerializeField]
        private UILabel campaignName;

        [SerializeField]
        private UILabel missionName;

        [SerializeField]
        private UILabel missionDescription;

        [SerializeField]
        private UITexture missionImage;

        /// <summary>
        /// Serialized but not read in this class; the mission image comes from Resources in
        /// ShowMissionInfo.
        /// </summary>
        [SerializeField]
        private List<Texture> missionImages;

        [SerializeField]
        private BriefingScreen briefingScreen;

        /// <summary>
        /// Mission info panel; ShowMissionInfo activates it on first use.
        /// </summary>
        [SerializeField]
        private GameObject middlePanel;

        /// <summary>
        /// Hidden whenever the campaign is played in network or hotseat mode, so difficulty is only
        /// chosen for single-player runs.
        /// </summary>
        [SerializeField]
        private GameObject difficultyPanel;

        [SerializeField]
        private SwitchBar difficultySwitcher;

        [SerializeField]
        private UILabel difficultyDescription;

        /// <summary>
        /// Grid that holds one generated MenuButton per listed mission; UpdateList destroys and
        /// rebuilds all its children.
        /// </summary>
        [SerializeField]
        private UIGrid missionListPanel;

        [SerializeField]
        private GameObject missionButtonPrefab;

        /// <summary>
        /// Local Y the mission list is moved to when a campaign has more than 8 missions; otherwise
        /// the Y cached in OnAwake is restored.
        /// </summary>
        [SerializeField]
        private float missionListPanelLowerPosY = 135f;

        /// <summary>
        /// Mission button currently shown as Selected; SwitchSelectedButton turns it back to Active
        /// before replacing it.
        /// </summary>
        private MenuButton currentSelectedButton;

        private MenuButton currentSelectedDifficultyButton;

        /// <summary>
        /// Key of the mission a click will start. UpdateList sets it to the first listed mission
        /// and ShowMissionInfo overwrites it on each hover, so a click starts the last hovered
        /// mission, not the clicked button's own parameter.
        /// </summary>
        private string currentSelectedMission = string.Empty;

        /// <summary>
        /// Set by OnButtonClicked before StartGame and cleared at StartGame's end; while true,
        /// hovers and clicks are ignored.
        /// </summary>
        private bool isStarting;

        /// <summary>
        /// Starting Y of the mission list taken at awake, used as the position for campaigns with 8
        /// or fewer missions.
        /// </summary>
        private float missionListPanelPosY;

        /// <summary>
        /// Caches the list's layout position once, before SetCampaign can move it to the lower
        /// position.
        /// </summary>
        protected override void OnAwake()
        {
            missionListPanelPosY = missionListPanel.transform.localPosition.y;
        }

	    /// <summary>
	    /// Refills the difficulty switcher on every enable with three localized labels (easy,
	    /// normal, hard), so switcher index 0..2 lines up with the GameDifficulty cast done in
	    /// SetCampaign and OnDifficultySwitcherChanged.
	    /// </summary>
	    private void OnEnable()
	    {
			List<string> difficultyStrings = new List<string> { Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EASY"), Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_NORMAL"), Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_HARD")};

            difficultySwitcher.SetOptions(difficultyStrings.ToArray(), SystemSettings.Instance.DefaultDifficultyIndex);
        }

        /// <summary>
        /// Debug-build-only overlay with a button that sets listed mission buttons to Active by
        /// mission key.
        /// </summary>
        private void OnGUI()
        {
            if (!Debug.isDebugBuild)
                return;

            // ActivateButton only matches children of the list that exists now, so this reaches
            // only the current campaign's buttons; keys for other campaigns find no match and do
            // nothing. Nothing is saved, so unlocks are lost when UpdateList rebuilds the list.
            if (GUILayout.Button("UNLOCK ALL"))
            {
                ActivateButton("Tutorial/Intro 1");
                ActivateButton("Tutorial/Intro 2");
                ActivateButton("Tutorial/Intro 3");
                ActivateButton("Tutorial/Intro 4");

                ActivateButton("MessengerOfPurgatory/Mission 1");
                ActivateButton("MessengerOfPurgatory/Mission 2");
                ActivateButton("MessengerOfPurgatory/Mission 3");

                ActivateButton("SinOfDamnation_SE/Mission 1");
                ActivateButton("SinOfDamnation_SE/Mission 2");
                ActivateButton("SinOfDamnation_SE/Mission 3");
                ActivateButton("SinOfDamnation_SE/Mission 4");
                ActivateButton("SinOfDamnation_SE/Mission 5");
                ActivateButton("SinOfDamnation_SE/Mission 6");
                ActivateButton("SinOfDamnation_SE/Mission 7");
                ActivateButton("SinOfDamnation_SE/Mission 8");
                ActivateButton("SinOfDamnation_SE/Mission 9");
                ActivateButton("SinOfDamnation_SE/Mission 10");
                ActivateButton("SinOfDamnation_SE/Mission 11");
                ActivateButton("SinOfDamnation_SE/Mission 12");
                ActivateButton("SinOfDamnation_SE/Mission 13");
                ActivateButton("SinOfDamnation_SE/Mission 14");
                ActivateButton("SinOfDamnation_SE/Mission 15");

                ActivateButton("FallOfJotunheim_SE/Mission 1");
                ActivateButton("FallOfJotunheim_SE/Mission 2");
                ActivateButton("FallOfJotunheim_SE/Mission 3");
                ActivateButton("FallOfJotunheim_SE/Mission 4");
                ActivateButton("FallOfJotunheim_SE/Mission 5");
                ActivateButton("FallOfJotunheim_SE/Mission 6");
                ActivateButton("FallOfJotunheim_SE/Mission 7");
                ActivateButton("FallOfJotunheim_SE/Mission 8");
                ActivateButton("FallOfJotunheim_SE/Mission 9");
                ActivateButton("FallOfJotunheim_SE/Mission 10");
                ActivateButton("FallOfJotunheim_SE/Mission 11");
                ActivateButton("FallOfJotunheim_SE/Mission 12");
                ActivateButton("FallOfJotunheim_SE/Mission 13");
                ActivateButton("FallOfJotunheim_SE/Mission 14");
                ActivateButton("FallOfJotunheim_SE/Mission 15");

                ActivateButton("OfMenAndHonour_SE/Mission 1");
                ActivateButton("OfMenAndHonour_SE/Mission 2");
                ActivateButton("OfMenAndHonour_SE/Mission 3");
                ActivateButton("OfMenAndHonour_SE/Mission 4");
                ActivateButton("OfMenAndHonour_SE/Mission 5");
                ActivateButton("OfMenAndHonour_SE/Mission 6");
                ActivateButton("OfMenAndHonour_SE/Mission 7");
                ActivateButton("OfMenAndHonour_SE/Mission 8");
                ActivateButton("OfMenAndHonour_SE/Mission 9");
                ActivateButton("OfMenAndHonour_SE/Mission 10");
                ActivateButton("OfMenAndHonour_SE/Mission 11");
                ActivateButton("OfMenAndHonour_SE/Mission 12");
                ActivateButton("OfMenAndHonour_SE/Mission 13");
                ActivateButton("OfMenAndHonour_SE/Mission 14");
                ActivateButton("OfMenAndHonour_SE/Mission 15");
        
                ActivateButton("BorrowedShield_DLC/Mission 1");
                ActivateButton("BorrowedShield_DLC/Mission 2");
                ActivateButton("BorrowedShield_DLC/Mission 3");
                ActivateButton("BorrowedShield_DLC/Mission 4");
                ActivateButton("BorrowedShield_DLC/Mission 5");
                ActivateButton("BorrowedShield_DLC/Mission 6");
                ActivateButton("BorrowedShield_DLC/Mission 7");
                ActivateButton("BorrowedShield_DLC/Mission 8");
                ActivateButton("BorrowedShield_DLC/Mission 9");
                ActivateButton("BorrowedShield_DLC/Mission 10");
                ActivateButton("BorrowedShield_DLC/Mission 11");
                ActivateButton("BorrowedShield_DLC/Mission 12");
                ActivateButton("BorrowedShield_DLC/Mission 13");
                ActivateButton("BorrowedShield_DLC/Mission 14");
                ActivateButton("BorrowedShield_DLC/Mission 15");
        
                ActivateButton("AshesToAshes_DLC/Mission 1");
                ActivateButton("AshesToAshes_DLC/Mission 2");
                ActivateButton("AshesToAshes_DLC/Mission 3");
                ActivateButton("AshesToAshes_DLC/Mission 4");
                ActivateButton("AshesToAshes_DLC/Mission 5");
                ActivateButton("AshesToAshes_DLC/Mission 6");
                ActivateButton("AshesToAshes_DLC/Mission 7");
                ActivateButton("AshesToAshes_DLC/Mission 8");
                ActivateButton("AshesToAshes_DLC/Mission 9");
                ActivateButton("AshesToAshes_DLC/Mission 10");
                ActivateButton("AshesToAshes_DLC/Mission 11");
                ActivateButton("AshesToAshes_DLC/Mission 12");
                ActivateButton("AshesToAshes_DLC/Mission 13");
                ActivateButton("AshesToAshes_DLC/Mission 14");
                ActivateButton("AshesToAshes_DLC/Mission 15");
                ActivateButton("AshesToAshes_DLC/Mission 16");
                ActivateButton("AshesToAshes_DLC/Mission 17");
                ActivateButton("AshesToAshes_DLC/Mission 18");
                ActivateButton("AshesToAshes_DLC/Mission 19");
                ActivateButton("AshesToAshes_DLC/Mission 20");
        
                ActivateButton("BringerOfSorrow_DLC/Mission 1");
                ActivateButton("BringerOfSorrow_DLC/Mission 2");
                ActivateButton("BringerOfSorrow_DLC/Mission 3");
                ActivateButton("BringerOfSorrow_DLC/Mission 4");
                ActivateButton("BringerOfSorrow_DLC/Mission 5");
                ActivateButton("BringerOfSorrow_DLC/Mission 6");
                ActivateButton("BringerOfSorrow_DLC/Mission 7");
                ActivateButton("BringerOfSorrow_DLC/Mission 8");
                ActivateButton("BringerOfSorrow_DLC/Mission 9");
                ActivateButton("BringerOfSorrow_DLC/Mission 10");
                ActivateButton("BringerOfSorrow_DLC/Mission 11");
                ActivateButton("BringerOfSorrow_DLC/Mission 12");
                ActivateButton("BringerOfSorrow_DLC/Mission 13");
                ActivateButton("BringerOfSorrow_DLC/Mission 14");
                ActivateButton("BringerOfSorrow_DLC/Mission 15");
                ActivateButton("BringerOfSorrow_DLC/Mission 16");
                ActivateButton("BringerOfSorrow_DLC/Mission 17");
                ActivateButton("BringerOfSorrow_DLC/Mission 18");
                ActivateButton("BringerOfSorrow_DLC/Mission 19");
                ActivateButton("BringerOfSorrow_DLC/Mission 20");
        
                ActivateButton("StrikeDeep_DLC/Mission 1");
                ActivateButton("StrikeDeep_DLC/Mission 2");
                ActivateButton("StrikeDeep_DLC/Mission 3");
                ActivateButton("StrikeDeep_DLC/Mission 4");
                ActivateButton("StrikeDeep_DLC/Mission 5");
                ActivateButton("StrikeDeep_DLC/Mission 6");

                ActivateButton("FlashMissions/Survival_01");
                ActivateButton("FlashMissions/Survival_02");
                ActivateButton("FlashMissions/Survival_03");
                ActivateButton("FlashMissions/Survival_04");
                ActivateButton("FlashMissions/Survival_05");
                ActivateButton("FlashMissions/Survival_06");
                ActivateButton("FlashMissions/Survival_07");
                ActivateButton("FlashMissions/Survival_08");
                ActivateButton("FlashMissions/Survival_09");
                ActivateButton("FlashMissions/Survival_10");
                ActivateButton("FlashMissions/Survival_11");
                ActivateButton("FlashMissions/Survival_12");
                ActivateButton("FlashMissions/Survival_13");
                ActivateButton("FlashMissions/Survival_14");
                ActivateButton("FlashMissions/Survival_15");
                ActivateButton("FlashMissions/Survival_16");
                ActivateButton("FlashMissions/Survival_17");
                ActivateButton("FlashMissions/Survival_18");
                ActivateButton("FlashMissions/Survival_19");
                ActivateButton("FlashMissions/Survival_20");
                ActivateButton("FlashMissions/Survival_21");
                ActivateButton("FlashMissions/Survival_22");
                ActivateButton("FlashMissions/Survival_23");
                ActivateButton("FlashMissions/Survival_24");
                ActivateButton("FlashMissions/Survival_25");
                ActivateButton("FlashMissions/Survival_26");
                ActivateButton("FlashMissions/Survival_27");
                ActivateButton("FlashMissions/Survival_28");
                ActivateButton("FlashMissions/Survival_29");
                ActivateButton("FlashMissions/Survival_30");

                ActivateButton("FlashMissions/Exit_01");
                ActivateButton("FlashMissions/Exit_02");
                ActivateButton("FlashMissions/Exit_03");
                ActivateButton("FlashMissions/Exit_04");
                ActivateButton("FlashMissions/Exit_05");
                ActivateButton("FlashMissions/Exit_06");
                ActivateButton("FlashMissions/Exit_07");
                ActivateButton("FlashMissions/Exit_08");
                ActivateButton("FlashMissions/Exit_09");
                ActivateButton("FlashMissions/Exit_10");
                ActivateButton("FlashMissions/Exit_11");
                ActivateButton("FlashMissions/Exit_12");
                ActivateButton("FlashMissions/Exit_13");
                ActivateButton("FlashMissions/Exit_14");
                ActivateButton("FlashMissions/Exit_15");
                ActivateButton("FlashMissions/Exit_16");
                ActivateButton("FlashMissions/Exit_17");
                ActivateButton("FlashMissions/Exit_18");
                ActivateButton("FlashMissions/Exit_19");
                ActivateButton("FlashMissions/Exit_20");
                ActivateButton("FlashMissions/Exit_21");
                ActivateButton("FlashMissions/Exit_22");
                ActivateButton("FlashMissions/Exit_23");
                ActivateButton("FlashMissions/Exit_24");
                ActivateButton("FlashMissions/Exit_25");
                ActivateButton("FlashMissions/Exit_26");
                ActivateButton("FlashMissions/Exit_27");
                ActivateButton("FlashMissions/Exit_28");
                ActivateButton("FlashMissions/Exit_29");
                ActivateButton("FlashMissions/Exit_30");

                ActivateButton("FlashMissions/Cleanse_01");
                ActivateButton("FlashMissions/Cleanse_02");
                ActivateButton("FlashMissions/Cleanse_03");
                ActivateButton("FlashMissions/Cleanse_04");
                ActivateButton("FlashMissions/Cleanse_05");
                ActivateButton("FlashMissions/Cleanse_06");
                ActivateButton("FlashMissions/Cleanse_07");
                ActivateButton("FlashMissions/Cleanse_08");
                ActivateButton("FlashMissions/Cleanse_09");
                ActivateButton("FlashMissions/Cleanse_10");
                ActivateButton("FlashMissions/Cleanse_11");
                ActivateButton("FlashMissions/Cleanse_12");
                ActivateButton("FlashMissions/Cleanse_13");
                ActivateButton("FlashMissions/Cleanse_14");
                ActivateButton("FlashMissions/Cleanse_15");
                ActivateButton("FlashMissions/Cleanse_16");
                ActivateButton("FlashMissions/Cleanse_17");
                ActivateButton("FlashMissions/Cleanse_18");
                ActivateButton("FlashMissions/Cleanse_19");
                ActivateButton("FlashMissions/Cleanse_20");
                ActivateButton("FlashMissions/Cleanse_21");
                ActivateButton("FlashMissions/Cleanse_22");
                ActivateButton("FlashMissions/Cleanse_23");
                ActivateButton("FlashMissions/Cleanse_24");
                ActivateButton("FlashMissions/Cleanse_25");
                ActivateButton("FlashMissions/Cleanse_26");
                ActivateButton("FlashMissions/Cleanse_27");
                ActivateButton("FlashMissions/Cleanse_28");
                ActivateButton("FlashMissions/Cleanse_29");
                ActivateButton("FlashMissions/Cleanse_30");

                ActivateButton("FlashMissions/Annihilate_01");
                ActivateButton("FlashMissions/Annihilate_02");
                ActivateButton("FlashMissions/Annihilate_03");
                ActivateButton("FlashMissions/Annihilate_04");
                ActivateButton("FlashMissions/Annihilate_05");
                ActivateButton("FlashMissions/Annihilate_06");
                ActivateButton("FlashMissions/Annihilate_07");
                ActivateButton("FlashMissions/Annihilate_08");
                ActivateButton("FlashMissions/Annihilate_09");
                ActivateButton("FlashMissions/Annihilate_10");
                ActivateButton("FlashMissions/Annihilate_11");
                ActivateButton("FlashMissions/Annihilate_12");
                ActivateButton("FlashMissions/Annihilate_13");
                ActivateButton("FlashMissions/Annihilate_14");
                ActivateButton("FlashMissions/Annihilate_15");
                ActivateButton("FlashMissions/Annihilate_16");
                ActivateButton("FlashMissions/Annihilate_17");
                ActivateButton("FlashMissions/Annihilate_18");
                ActivateButton("FlashMissions/Annihilate_19");
                ActivateButton("FlashMissions/Annihilate_20");
                ActivateButton("FlashMissions/Annihilate_21");
                ActivateButton("FlashMissions/Annihilate_22");
                ActivateButton("FlashMissions/Annihilate_23");
                ActivateButton("FlashMissions/Annihilate_24");
                ActivateButton("FlashMissions/Annihilate_25");
                ActivateButton("FlashMissions/Annihilate_26");
                ActivateButton("FlashMissions/Annihilate_27");
                ActivateButton("FlashMissions/Annihilate_28");
                ActivateButton("FlashMissions/Annihilate_29");
                ActivateButton("FlashMissions/Annihilate_30");
            }
        }

        /// <summary>
        /// Looks the button up by its GameObject name under a fixed hierarchy path. Generated
        /// buttons are named with a counter prefix (such as "999_" plus the key), so the name
        /// passed here must include that prefix; a missing child is ignored.
        /// </summary>
        private void DeactivateButton(string name)
        {
            Transform button = transform.FindChild("RightPanel/MissionList/" + name);

            if (button)
            {
                MenuButton targetButton = button.gameObject.GetComponent<MenuButton>();
                targetButton.State = MenuButton.ButtonState.Inactive;
            }
        }

        /// <summary>
        /// Unlike the name-based helpers, this matches on the mission key stored as the release
        /// handler's parameter, so the counter prefix in button names does not matter. Every child
        /// whose key matches is set Active, and children without a MenuButton are skipped.
        /// </summary>
        private void ActivateButton(string missionKey)
        {
            for (int i = 0; i < this.missionListPanel.transform.childCount; i++)
            {
                MenuButton element = this.missionListPanel.transform.GetChild(i).GetComponent<MenuButton>();

                if (element != null)
                {
                    if (element.onReleasedEventHandler.Parameter == missionKey)
                    {
                        element.State = MenuButton.ButtonState.Active;
                    }
                }
            }
        }

        /// <summary>
        /// Name-based lookup like DeactivateButton; a found button becomes the Selected one through
        /// SwitchSelectedButton.
        /// </summary>
        private void SelectButton(string name)
        {
            Transform button = transform.FindChild("RightPanel/MissionList/" + name);

            if (button)
            {
                MenuButton targetButton = button.gameObject.GetComponent<MenuButton>();
                SwitchSelectedButton(targetButton);
            }
        }

        /// <summary>
        /// Changes a button's text by name; both a missing child and a child without a MenuButton
        /// are silently skipped.
        /// </summary>
        private void SetButtonText(string name, string text)
        {
            Transform button = transform.FindChild("RightPanel/MissionList/" + name);

            if (button)
            {
                MenuButton targetButton = button.gameObject.GetComponent<MenuButton>();

                if (targetButton)
                {
                    targetButton.Text = text;
                }
            }
        }

        /// <summary>
        /// Keeps at most one mission button Selected: the previous one returns to Active, whatever
        /// state it had before being selected. newButton must not be null, because its state is set
        /// without a check.
        /// </summary>
        private void SwitchSelectedButton(MenuButton newButton)
        {
            if (currentSelectedButton != null)
            {
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            }

            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        /// <summary>
        /// Same one-selected rule as SwitchSelectedButton, tracked separately for difficulty
        /// buttons.
        /// </summary>
        private void SwitchSelectedDifficultyButton(MenuButton newButton)
        {
            if (currentSelectedDifficultyButton != null)
            {
                currentSelectedDifficultyButton.State = MenuButton.ButtonState.Active;
            }

            currentSelectedDifficultyButton = newButton;
            currentSelectedDifficultyButton.State = MenuButton.ButtonState.Selected;
        }

        /// <summary>
        /// The level name and a new GUI state are set before any screen is hidden or the briefing
        /// is shown. The briefing runs from GameStartData, so changing this order can start it
        /// without a level. The loading notification is shown and hidden within this same call, and
        /// isStarting is reset at the end so this screen reacts to input again if it is shown
        /// later.
        /// </summary>
        private void StartGame(string levelName)
        {
            GameStartData.LevelName = levelName;
            GUIScreenManager.Instance.CreateNewState();

            Hide();
            this.campaignScreen.Hide();
            mpCampaignScreen.Hide();

            NetworkNotification.Show(Localizer.GetText("MENU_TEXT_CAMPAIGN_MISSION_LOADINGMISSIONBRIEFING"), false);
            this.briefingScreen.Show();

            this.briefingScreen.RunBriefing();
            NetworkNotification.HideCurrent();
            isStarting = false;
        }

        /// <summary>
        /// Wires a freshly created button back to this object. Release and hover are both routed by
        /// method name ("OnButtonClicked", "OnButtonHover") with the mission key as parameter, so
        /// renaming either handler silently breaks the buttons. Locked missions are created
        /// Inactive. The Y scale is halved to 0.5 for each button.
        /// </summary>
        private void SetButtonInfo(MenuButton button, string name, string text, string parameter, bool isOpen)
        {
            button.name = name;
            button.Text = text;
            button.onReleasedEventHandler.Parameter = parameter;
            button.onReleasedEventHandler.Target = gameObject;
            button.onReleasedEventHandler.IncludeParameter = true;
            button.onReleasedEventHandler.FunctionName = "OnButtonClicked";
            button.onHoverEventHandler.Parameter = parameter;
            button.onHoverEventHandler.Target = gameObject;
            button.onHoverEventHandler.IncludeParameter = true;
            button.onHoverEventHandler.FunctionName = "OnButtonHover";
            button.State = isOpen ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;
            button.transform.localScale = new Vector3(1.0f, 0.5f, 1.0f);

			// The text set above is already the localized mission name, so a LocalizeMenuButton on
			// the prefab is turned off and does not run on this button.
			LocalizeMenuButton localizer = button.GetComponent<LocalizeMenuButton>();
			if (localizer != null)
			{
				localizer.enabled = false;
			}
        }

        /// <summary>
        /// Rebuilds the mission buttons for a campaign. Missions come from a SortedDictionary, so
        /// they are visited in ascending key order. In network mode, missions not flagged
        /// Multiplayer are left out. Each kept mission gets a button whose name starts with a
        /// counter going down from 999. With three missions the names are "999_A", "998_B" and
        /// "997_C", where A, B and C stand for the mission keys.
        /// </summary>
        private void UpdateList(string campaignKey)
        {
            CampaignData campaign = MissionController.Instance.GetCampaign(campaignKey);
            SortedDictionary<int, MissionData> missionList = campaign.Missions;
            // Cleared before the loop so the first mission that passes the filter becomes the
            // default selection; if none pass, it stays empty.
            currentSelectedMission = string.Empty;

            // Old buttons are destroyed first, so the list never mixes campaigns and
            // ActivateButton only ever sees the current campaign.
            TransformHelper.DestroyAllChildren(this.missionListPanel.transform, true);
            int num = 999;
            foreach (MissionData mission in missionList.Values)
            {
				if (campaignScreen.IsNetworkMode && !mission.Multiplayer)
				{
					continue;
				}

                MenuButton missionButton = NGUITools.AddChild(this.missionListPanel.gameObject, this.missionButtonPrefab).GetComponent<MenuButton>();
                // A button is open in network mode, in hotseat mode, or when the mission reports
                // itself unlocked; locking only applies to local single-player runs.
                SetButtonInfo(missionButton, num + "_" + mission.MissionKey, mission.LocalizedName.ToUpper(), mission.MissionKey, campaignScreen.IsNetworkMode || campaignScreen.MPModeType == CampaignScreen.MPMode.Hotseat || mission.IsUnlocked());
                num--;

                if (currentSelectedMission == string.Empty)
                {
                    currentSelectedMission = mission.MissionKey;
                }
            }

            // Asks the grid to lay out the new children rather than calling Reposition directly,
            // as SetCampaign does for the move.
            this.missionListPanel.repositionNow = true;
        }

        /// <summary>
        /// Fills the info panel for a mission and makes it the click target. Called on hover and
        /// once by SetCampaign for the default mission.
        /// </summary>
        private void ShowMissionInfo(string missionKey)
        {
            // Activate the panel with info (hidden at first)
            if (!middlePanel.activeSelf)
            {
                middlePanel.SetActive(true);
            }

            MissionData mission = MissionController.Instance.GetMission(missionKey);
            missionName.text = mission.LocalizedName.ToUpper();
            // Loads the image by name from Resources using the mission's TextureKey. The "as" cast
            // gives null when nothing loads or the asset is not a Texture2D, and that null is
            // assigned as the texture.
            missionImage.mainTexture = Resources.Load("Levels/Textures/MissionImage_" + mission.TextureKey) as Texture2D;
            missionDescription.text = mission.LocalizedDescription;
            // This assignment is what makes the hovered mission the one OnButtonClicked starts.
            currentSelectedMission = missionKey;
        }

        /// <summary>
        /// Entry point for showing a campaign; the world model is reset and its units generated
        /// before any list or panel is built.
        /// </summary>
        public void SetCampaign(string campaignKey)
        {
            CampaignData campaign = MissionController.Instance.GetCampaign(campaignKey);
			Debug.LW("IMPORTANT Campaign key is " + campaignKey);
            WorldModel.Instance.Reset();
            WorldModel.Instance.CurrentCampaignKey = campaignKey;

            WorldModel.Instance.GenerateUnits();

            campaignName.text = campaign.LocalizedCampaignName.ToUpper();
            
            // Network and hotseat play share one rule here: no difficulty choice, and in
            // UpdateList every listed mission is open.
            bool inMultiplayerMode = campaignScreen.IsNetworkMode || campaignScreen.MPModeType == CampaignScreen.MPMode.Hotseat;

            difficultyPanel.SetActive(!inMultiplayerMode);
			if (!inMultiplayerMode)
			{
	            // The switcher and GameStartData are both set from the saved default index, so the
	            // stored difficulty matches the screen even if the player never touches the
	            // switcher. Index 0 casts to the first GameDifficulty value, and so on.
	            difficultySwitcher.SetCurrentIndex(SystemSettings.Instance.DefaultDifficultyIndex);
	            GameStartData.GameDifficulty = (GameDifficulty)SystemSettings.Instance.DefaultDifficultyIndex;

				UpdateDifficultyText(GameStartData.GameDifficulty);
			}
			
			// Mission count decides the list position: a campaign with 10 missions moves the list
			// to missionListPanelLowerPosY (135 unless changed in the inspector), one with 8
			// restores the cached Y. The count is taken before UpdateList's network filter, so it
			// can include missions that will not be listed.
			Vector3 localPosition = missionListPanel.transform.localPosition;
			if (campaign.Missions.Values.Count > 8)
			{
				localPosition.y = missionListPanelLowerPosY;
			}
			else
			{
				localPosition.y = missionListPanelPosY;
			}

			this.missionListPanel.transform.localPosition = localPosition;
			this.missionListPanel.Reposition();

            // UpdateList must run before ShowMissionInfo, because it sets currentSelectedMission
            // to the first listed mission, which is then shown.
            UpdateList(campaignKey);
            ShowMissionInfo(currentSelectedMission);
        }

        public override void Show()
        {
            base.Show();
        }

        public override void Hide()
        {
            base.Hide();
        }

        /// <summary>
        /// Invoked by name from each mission button's hover handler; the parameter is the mission
        /// key set in SetButtonInfo.
        /// </summary>
        private void OnButtonHover(ForwardEvent.SenderParameters parameters)
        {
            if (!isStarting)
            {
                ShowMissionInfo(parameters.Parameter);
            }
        }

        /// <summary>
        /// Invoked by name from each button's release handler. The event's parameter is not used;
        /// the mission comes from currentSelectedMission, which the last hover set.
        /// </summary>
        public void OnButtonClicked(ForwardEvent.SenderParameters parameters)
        {
            if (!isStarting)
            {
                // isStarting is only raised on the local path; the network path leaves input open
                // while the request is handled.
                if (!campaignScreen.IsNetworkMode)
                {
                    isStarting = true;
                    StartGame(currentSelectedMission);
                }
                else
                {
                    SelectMPMission(campaignScreen, currentSelectedMission);
                }
            }
        }

        /// <summary>
        /// Static so it can be called without this screen, with the campaign screen passed in for
        /// its mode. Only Random and Friend modes send a request; Random sends an empty friend
        /// name, Friend sends the slot screen's FriendEmail, and any other mode only logs an error.
        /// </summary>
        public static void SelectMPMission(CampaignScreen campaignScreen, string currentSelectedMission)
        {
            bool online = SelectMultiplayerSlotScreen.Instance.IsAlwaysOnline();
            // Without an always-online connection, the menus are cleared and the multiplayer
            // screen is shown before the request is sent.
            if (!online)
            {
                GUIScreenManager.Instance.ClearAllScreens(false);
                MultiplayerScreen.Instance.Show();
            }

            if (campaignScreen.MPModeType == CampaignScreen.MPMode.Random)
            {
                // 7200 is passed as the revokeMinutes value, which is 120 hours.
                RequestGame(string.Empty, currentSelectedMission, 7200, online);
            }
            else if (campaignScreen.MPModeType == CampaignScreen.MPMode.Friend)
            {
                RequestGame(SelectMultiplayerSlotScreen.Instance.FriendEmail, currentSelectedMission, 7200, online);
            }
            else
            {
                Debug.LogError("Trying to start MP game in wrong mode: " + campaignScreen.MPModeType);
            }
        }

        /// <summary>
        /// Reacts only while a network notification is up, which RequestGame shows for online
        /// requests. A game with this id that is flagged Online goes straight to the briefing; an
        /// unknown id or an offline game does nothing.
        /// </summary>
        public static void CheckOnlineGameAccepted(int gameId)
        {
            if (!NetworkNotification.IsShown())
                return;

            dk.evtelio.sh.data.GameData game = MultiplayerManager.Instance.Data.GetGame(gameId);
            if (game != null && game.Online)
            {
                StartMPBriefing(game);
            }
        }

        /// <summary>
        /// Also gated on a notification being shown, so a decline with nothing pending does not
        /// clear the screens; otherwise it closes the notification and returns to the multiplayer
        /// menu.
        /// </summary>
        public static void CheckOnlineGameDeclined()
        {
            if (!NetworkNotification.IsShown())
                return;

            NetworkNotification.HideCurrent();
            WaitingForOnlineRequestDone();
        }

        /// <summary>
        /// The notification is hidden and the menu manager reset before GameStartData is filled.
        /// The level name comes from the game's Mission field, and all screens are cleared before
        /// the briefing is shown and run through the shared screen references.
        /// </summary>
        public static void StartMPBriefing(dk.evtelio.sh.data.GameData multiplayerGame)
        {
            NetworkNotification.HideCurrent();
            MultiplayerMenuManager.Instance.Reset();
            GameStartData.MPGame = multiplayerGame;
            GameStartData.MPScreen = SelectMultiplayerSlotScreen.Instance;
            GameStartData.LevelName = multiplayerGame.Mission;
            GUIScreenManager.Instance.ClearAllScreens(true);
            ScreenReferences.Instance.BriefingScreen.Show();
            ScreenReferences.Instance.BriefingScreen.RunBriefing();
        }

        /// <summary>
        /// Online requests show a cancellable wait notification and start the request through
        /// MultiplayerMenuManager with the chosen faction. Offline requests go to the slot screen's
        /// own RequestGame with its online flag false. The notification is what lets
        /// CheckOnlineGameAccepted and CheckOnlineGameDeclined act later.
        /// </summary>
        private static void RequestGame(string friendName, string missionName, int revokeMinutes, bool online)
        {
			Debug.Log(4, "RequestGame");
            if (online)
            {
                // WaitingForOnlineRequestDone is passed as the notification's continue delegate,
                // so leaving the wait runs the same return-to-menu step as a decline.
                NetworkNotification.ShowCancel(Localizer.GetText("MENU_TEXT_CAMPAIGN_MISSION_REQUESTGAME"), true, new NetworkNotification.OnContinueDelegate(WaitingForOnlineRequestDone));
                MultiplayerMenuManager.Instance.StartGameRequest(friendName, missionName, SelectMultiplayerSlotScreen.Instance.GetSelectedFaction(), revokeMinutes, true);
            }
            else
            {
                SelectMultiplayerSlotScreen.Instance.RequestGame(friendName, missionName, revokeMinutes, false);
            }
        }

        /// <summary>
        /// Shared exit for a cancelled or declined online request: clears screens, resets pending
        /// menu state and shows the multiplayer screen.
        /// </summary>
        private static void WaitingForOnlineRequestDone()
        {
            GUIScreenManager.Instance.ClearAllScreens(false);
            MultiplayerMenuManager.Instance.Reset();
            MultiplayerScreen.Instance.Show();
        }

        /// <summary>
        /// Maps each of the four difficulty values to its localized description; any other value
        /// leaves the current text unchanged. The switcher offers only three options, so Impossible
        /// is only shown if it arrives from elsewhere.
        /// </summary>
        private void UpdateDifficultyText(GameDifficulty difficulty)
        {
            if (difficulty == GameDifficulty.Easy)
            {
                this.difficultyDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_EASY");
            }
            else if (difficulty == GameDifficulty.Normal)
            {
                this.difficultyDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_NORMAL");
            }
            else if (difficulty == GameDifficulty.Hard)
            {
                this.difficultyDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_HARD");
            }
            else if (difficulty == GameDifficulty.Impossible)
            {
                this.difficultyDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_IMPOSSIBLE");
            }
        }

        /// <summary>
        /// Reached when the switcher reports a change. The switcher index is cast straight to
        /// GameDifficulty, so option order must match the enum order.
        /// </summary>
        private void OnDifficultySwitcherChanged(MonoBehaviour sender)
        {
            int currentIndex = difficultySwitcher.GetCurrentIndex();
            GameStartData.GameDifficulty = (GameDifficulty)currentIndex;

            UpdateDifficultyText(GameStartData.GameDifficulty);

        	// The choice is stored as the default and saved at once, so OnEnable and SetCampaign
        	// start from it the next time.
        	SystemSettings.Instance.DefaultDifficultyIndex = currentIndex;
        	SystemSettings.Instance.SaveOptions();
        }
    }
}
