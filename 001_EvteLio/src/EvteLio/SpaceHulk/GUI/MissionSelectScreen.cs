/*
 * Runs the campaign map screen. InitMap creates the markers under the MissionNode slots once and
 * schedules the lines for rebuilding. SetMapToCampaign then binds campaign missions to the
 * markers, registers them by HashIndex, builds lines if due, refreshes their state and places the
 * squad token. Hovering a marker selects it, shows its tooltip and a dotted line from the current
 * mission, and fades the other next-mission markers; pressing expands the tooltip, and confirming
 * moves the token and starts the mission. InitMap must precede SetMapToCampaign, which must
 * precede showing the screen.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Vectrosity;

namespace EvteLio.SpaceHulk.GUI
{
    public class MissionSelectScreen : GUIScreen
    {
        [SerializeField]
        private MissionTooltip tooltip;

        [SerializeField]
        private StoryPanel storyPanel;

        [SerializeField]
        private GameObject campaignObjective;

        [SerializeField]
        private UILabel campaignObjectiveLabel;

        /// <summary>
        /// Each story slot gets a marker. Flash slots are reached through their story slot's list,
        /// so non-story entries here are skipped.
        /// </summary>
        [SerializeField]
        private MissionNode[] missionNodes;

        [SerializeField]
        private SquadToken squadToken;

        [SerializeField] 
        private GameObject flashMissionPrefab;

        [SerializeField]
        private GameObject storyMissionPrefab;

        /// <summary>
        /// The last hovered mission and its marker. ResetAllVisualEffects leaves them set, and they
        /// are what confirming and completing act on.
        /// </summary>
        private MissionModel selectedMissionModel = null;

        private MissionMenuButton selectedMissionButton;

        private string currentCampaignKey = null;

        /// <summary>
        /// Story markers in slot order; the marker at index i is bound to the campaign's i-th
        /// mission.
        /// </summary>
        private List<MissionMenuButton> missions = new List<MissionMenuButton>();

        /// <summary>
        /// Holds both story and flash markers, keyed by their model's HashIndex. It is also the
        /// only route ClearMissionButtonLines uses to reach markers.
        /// </summary>
        private Dictionary<int, MissionMenuButton> missionButtonsTable = new Dictionary<int, MissionMenuButton>();

        /// <summary>
        /// Set by InitMap so that the next SetMapToCampaign rebuilds lines for the newly bound
        /// models; cleared once they are built.
        /// </summary>
        private bool LinesNotDone = true;

        protected override void OnAwake()
        {
        }

        /// <summary>
        /// Markers are instantiated only on the first call; later calls just reset the lines and
        /// the table. Story markers are created in a first pass so the second pass can link each
        /// flash marker to an existing story marker through GetChild(0), which assumes the
        /// instantiated marker is the slot's first child. Each marker's button events are aimed at
        /// this screen's GameObject.
        /// </summary>
        public void InitMap()
        {
            if (missions.Count == 0)
            {
                foreach (MissionNode node in missionNodes)
                {
                    if (node.isStoryMission)
                    {
                        GameObject storyMission = Instantiate(storyMissionPrefab) as GameObject;
                        storyMission.transform.parent = node.transform;
                        storyMission.transform.localPosition = Vector3.zero;
                        storyMission.transform.localRotation = Quaternion.identity;
                        storyMission.transform.localScale = Vector3.one;

                        storyMission.GetComponent<MenuButton>().onReleasedEventHandler.Target = gameObject;
                        storyMission.GetComponent<MenuButton>().onHoverEventHandler.Target = gameObject;
                        storyMission.GetComponent<MenuButton>().onLeaveEventHandler.Target = gameObject;
                        missions.Add(storyMission.GetComponent<MissionMenuButton>());
                    }
                }

                foreach (MissionNode missionNode in missionNodes)
                {
                    if (missionNode.isStoryMission)
                    {
                        MissionMenuButton storyMission = missionNode.transform.GetChild(0).GetComponent<MissionMenuButton>();

                        foreach (MissionNode flashNode in missionNode.flashMissionButtons)
                        {
                            GameObject flashMission = Instantiate(flashMissionPrefab) as GameObject;
                            flashMission.transform.parent = flashNode.transform;
                            flashMission.transform.localPosition = Vector3.zero;
                            flashMission.transform.localRotation = Quaternion.identity;
                            flashMission.transform.localScale = Vector3.one;

                            flashMission.GetComponent<MenuButton>().onReleasedEventHandler.Target = gameObject;
                            flashMission.GetComponent<MenuButton>().onHoverEventHandler.Target = gameObject;
                            flashMission.GetComponent<MenuButton>().onLeaveEventHandler.Target = gameObject;

                            MissionNode next = flashNode.flashMissionNextMissionButton;
                            if (next != null)
                            {
                                flashMission.GetComponent<MissionMenuButton>().FlashMissionNextMissionButton =
                                    next.transform.GetChild(0).GetComponent<MissionMenuButton>();
                            }
                            storyMission.FlashMissionButtons.Add(flashMission.GetComponent<MissionMenuButton>());
                        }
                    }
                }            
            }
            
            // Lines are destroyed here while missionButtonsTable still holds the markers, and they
            // are rebuilt on the next SetMapToCampaign.
            LinesNotDone = true;
            transform.localScale = Vector3.one;
            CleanUpAllData();

            squadToken.SetChapter();
        }

        private void Update()
        {
        }

        /// <summary>
        /// Flash markers are refreshed through their story marker, since only story markers are in
        /// the missions list.
        /// </summary>
        private void UpdateMissionButtonsToCampaignState()
        {
            foreach (var button in missions)
            {
                button.UpdateState(this);
                foreach (var flashButton in button.FlashMissionButtons)
                {
                    flashButton.UpdateState(this);
                }
            }
        }

        private void CreateMissionButtonLines()
        {
            foreach (var button in missions)
            {
                button.CreateLines(missions);
            }
        }

        private void CleanUpAllData()
        {
            ClearMissionButtonLines();
            missionButtonsTable.Clear();
        }

        private void ClearMissionButtonLines()
        {
            foreach (var button in missionButtonsTable.Values)
            {
                button.ClearLines();
            }
        }

        /// <summary>
        /// Reads currentCampaignKey, so SetMapToCampaign must have run first. The story briefing is
        /// shown once per campaign, and the story debriefing once after the last mission is
        /// completed; each flag is set before its panel opens. The mission debriefing is requested
        /// first, so one call may request several panels.
        /// </summary>
        protected override void OnShowHandler()
        {
            tooltip.gameObject.SetActive(true);
            tooltip.SetAutomaticYOffsetCalculation(true);

            tooltip.OnCancelEvent = OnCancelPressed;
            tooltip.OnConfirmEvent = OnConfirmPressed;

            CampaignModel campaign = WorldModel.Instance.GetCampaign(currentCampaignKey);
            CampaignData campaignData = campaign.Data;

            ShowMissionDebriefing(campaign);

            if (campaignData.HasBriefings)
            {
                if (!campaign.StoryBriefingShown)
                {
                    campaign.StoryBriefingShown = true;
                    storyPanel.ShowPanel(campaignData.CampaignNameKey, campaignData.StoryBriefing, true, campaignData.CampaignKey);
                }

                if (campaign.LastMissionCompleted &&
                    !campaign.StoryDebriefingShown)
                {
                    campaign.StoryDebriefingShown = true;
                    storyPanel.ShowPanel(campaignData.CampaignNameKey, campaignData.StoryDebriefing, false, campaignData.CampaignKey);
                }
            }

            campaignObjective.SetActive(true);
            campaignObjectiveLabel.text = campaignData.LocalizedCampaignDescription;
        }

        /// <summary>
        /// Closes the tooltip and undoes hover effects before the tooltip is deactivated and reset.
        /// The story panel is hidden only if it is present and not already out.
        /// </summary>
        protected override void OnHideHandler()
        {
            OnCancelPressed();

            tooltip.gameObject.SetActive(false);
            tooltip.ResetTooltip();
            ResetAllVisualEffects();

            if (storyPanel && ScreenStates.Out != storyPanel.State)
            {
                storyPanel.Hide();
            }

            campaignObjective.SetActive(false);
        }

        /// <summary>
        /// Only acts on a selected mission that is not yet completed. The dotted line is hidden
        /// before the campaign is changed, so it is looked up from the same current mission it was
        /// shown from.
        /// </summary>
        private void CompleteCurrentMission()
        {
            if (selectedMissionModel != null)
            {
                if (selectedMissionModel.Completed == false)
                {
                    HideDottedLine(selectedMissionModel);

                    //Complete mission (all unlocks).
                    WorldModel.Instance.CurrentCampaign.CompleteMission(selectedMissionModel.HashIndex);

                    //Update visually.
                    UpdateMissionButtonsToCampaignState();
                }
            }
        }

        /// <summary>
        /// The dotted line belongs to the marker of the campaign's current mission and points at
        /// the target. Nothing happens without a current mission or a target.
        /// </summary>
        private void ShowDottedLine(MissionModel target)
        {
            MissionModel startingMission = WorldModel.Instance.CurrentCampaign.CurrentMission;

            if (startingMission == null || target == null)
            {
                return;
            }

            MissionMenuButton missionButton = GetMissionButton(startingMission);
            missionButton.ShowDottedLine(target);
        }

        private void HideDottedLine(MissionModel target)
        {
            MissionModel startingMission = WorldModel.Instance.CurrentCampaign.CurrentMission;

            if (startingMission == null || target == null)
            {
                return;
            }

            MissionMenuButton missionButton = GetMissionButton(startingMission);
            missionButton.HideDottedLine(target);
        }

        /// <summary>
        /// Fades every next-mission marker of the current mission except the target and, for a
        /// flash target, the story marker it leads to, so the hovered route stays visible; fadeIn
        /// true reverses this. Example: with next markers A and B and flash F leading to B,
        /// hovering F fades only A.
        /// </summary>
        private void FadeOtherPaths(MissionMenuButton targetButton, bool fadeIn)
        {
            MissionModel startingMission = WorldModel.Instance.CurrentCampaign.CurrentMission;

            if (startingMission == null)
            {
                return;
            }

            MissionMenuButton missionButton = GetMissionButton(startingMission);
            List<MissionMenuButton> nextMissions = GetNextMissionButtons(missionButton);

            MissionMenuButton nextFlashMissionButton = null;
            if (targetButton.Model.IsFlashMission)
            {
                nextFlashMissionButton = targetButton.FlashMissionNextMissionButton;
            }

            foreach (MissionMenuButton mission in nextMissions)
            {
                if (mission != targetButton && mission != nextFlashMissionButton)
                {
                    if (fadeIn)
                    {
                        mission.FadeIn();
                    }
                    else
                    {
                        mission.FadeOut();
                    }
                }
            }
        }

        /// <summary>
        /// Collects the markers of the parent's story unlocks, looked up in the current campaign,
        /// plus the parent's flash markers that received a model.
        /// </summary>
        private List<MissionMenuButton> GetNextMissionButtons(MissionMenuButton parentButton)
        {
            List<MissionMenuButton> nextMissions = new List<MissionMenuButton>();

            //Story mission.
            foreach (string nextMission in parentButton.Model.Data.MissionUnlocks)
            {
                MissionMenuButton mission = GetMissionButton(WorldModel.Instance.CurrentCampaign.GetMission(nextMission));
                nextMissions.Add(mission);
            }

            //Or flash mission.
            foreach (var flashMission in parentButton.FlashMissionButtons)
            {
                if (flashMission.Model != null)
                {
                    nextMissions.Add(flashMission);
                }
            }

            return nextMissions;
        }

        /// <summary>
        /// Input stays locked from here on; nothing in this path unlocks it before the mission
        /// starts.
        /// </summary>
        private void MoveSquad()
        {
            GameScreen.Instance.LockInput(true);
            squadToken.MoveToPosition(selectedMissionButton.transform);
            StartCoroutine(WaitUntilSquadMoved());
        }

        /// <summary>
        /// Does not poll the token. With the campaign's debug unlock flag set the mission starts at
        /// once; otherwise it starts after a fixed half second.
        /// </summary>
        private IEnumerator WaitUntilSquadMoved()
        {
            if (WorldModel.Instance.CurrentCampaign.missionsUnlockedDEBUG)
            {
                StartMissionAfterFade();
                yield break;
            }

            yield return new WaitForSeconds(0.5f);
            StartMissionAfterFade();

            yield return true;
        }

        private void MoveSquadTemp()
        {
            GameScreen.Instance.LockInput(true);
            squadToken.MoveToPosition(selectedMissionButton.transform);
            StartCoroutine(WaitUntilSquadMovedTemp());
        }

        /// <summary>
        /// Waits for the token to stop, then completes the selected mission on the map and gives
        /// input back, instead of starting the mission.
        /// </summary>
        private IEnumerator WaitUntilSquadMovedTemp()
        {
            while (squadToken.Moving)
            {
                yield return null;
            }

            CompleteCurrentMission();
            GameScreen.Instance.LockInput(false);

            yield return true;
        }

        /// <summary>
        /// StartMission is handed to the fade controller as its callback.
        /// </summary>
        private void StartMissionAfterFade()
        {
            FadeScreenController.Instance.FadeOutBlockInput(StartMission);
        }

        private void StartMission()
        {
            WorldModel.Instance.CurrentCampaign.StartMission(selectedMissionModel);
        }

        /// <summary>
        /// A later marker whose model shares a HashIndex replaces the earlier entry.
        /// </summary>
        private void SetMissionButton(MissionModel model, MissionMenuButton missionButton)
        {
            missionButtonsTable[model.HashIndex] = missionButton;
        }

        /// <summary>
        /// Shows the debriefing only when the campaign's current mission is completed and
        /// CheckShowDebriefing agrees.
        /// </summary>
        private void ShowMissionDebriefing(CampaignModel campaignModel)
        {
            MissionModel completedMission = campaignModel.CurrentMission;
            if (completedMission == null ||
                completedMission.Completed == false)
            {
                return;
            }

            if (completedMission.CheckShowDebriefing())
            {
                storyPanel.ShowPanel("GAME_TEXT_MISSIONENDSCREEN_DEBRIEFING", 
                    completedMission.Data.Debriefing, false, campaignModel.Data.CampaignKey);
            }
        }
       
        /// <summary>
        /// Returns null for a null model or an unregistered HashIndex.
        /// </summary>
        public MissionMenuButton GetMissionButton(MissionModel model)
        {
            if (model == null)
            {
                return null;
            }

            MissionMenuButton missionButton;
            if (!missionButtonsTable.TryGetValue(model.HashIndex, out missionButton))
            {
                return null;
            }
            
            return missionButton;
        }

        /// <summary>
        /// Binds marker i to the campaign's mission i; markers beyond the campaign's mission count
        /// are left as they are. Flash markers are bound by their story marker and registered only
        /// when they got a model. Lines are built only on the first call after InitMap. Then every
        /// marker is refreshed, and the squad token is placed on the current mission's marker, or
        /// on the first story marker when there is no current mission.
        /// </summary>
        public void SetMapToCampaign(string campaignKey)
        {
            currentCampaignKey = campaignKey;
            CampaignModel campaign = WorldModel.Instance.GetCampaign(campaignKey);
            CampaignData data = campaign.Data;

            for (int i = 0; i < missions.Count; i++)
            {
                var missionButton = missions[i];
                if (i < data.Missions.Values.Count)
                {
                    MissionModel model = campaign.GetMission(data.Missions[i].MissionKey);
                    missionButton.Init(model);
                    SetMissionButton(model, missionButton);
                }
                else
                {
                    Debug.LW("There are more mission buttons than there are campaign missions in " + campaignKey);
                }
            }

            foreach (var button in missions)
            {
                button.InitFlashMissions();

                foreach (var flashButton in button.FlashMissionButtons)
                {
                    if (flashButton.Model != null)
                    {
                        SetMissionButton(flashButton.Model, flashButton);
                    }
                }
            }

            if (LinesNotDone)
            {
                LinesNotDone = false;
                CreateMissionButtonLines();
            }

            UpdateMissionButtonsToCampaignState();

            MissionModel firstMissionModel = WorldModel.Instance.CurrentCampaign.CurrentMission;

            MissionMenuButton firstMissionButton = missions[0];
            if (firstMissionModel != null)
            {
                firstMissionButton = GetMissionButton(firstMissionModel);
            }

            squadToken.SetToPosition(firstMissionButton.transform);
        }

        /// <summary>
        /// Reselects the newly pressed mission through the hover handler, then presses it to expand
        /// the tooltip.
        /// </summary>
        private IEnumerator ExpandTooltipAfterFade(MonoBehaviour button)
        {
            OnButtonMouseIn(button);
            OnButtonPress(button);

            yield return true;
        }

        /// <summary>
        /// Locked and completed missions never expand. With the tooltip already expanded, pressing
        /// the same mission does nothing, while pressing another one collapses, resets and
        /// reselects. Otherwise the tooltip expands for the mission chosen on hover.
        /// </summary>
        private void OnButtonPress(MonoBehaviour button)
        {
            MissionModel mission = button.GetComponent<MissionMenuButton>().Model;

            if (!mission.Unlocked)
            {
                return;
            }

            if (mission.Completed)
            {
                return;
            }

            if (tooltip.Expanded)
            {
                if (selectedMissionModel != mission)
                {
                    tooltip.HideTooltip();
                    ResetAllVisualEffects();

                    //Make sure everything is hidden before showing again.
                    StartCoroutine(ExpandTooltipAfterFade(button));
                }
            }
            else
            {
                tooltip.ExpandTooltip();
            }
        }

        /// <summary>
        /// Hover is ignored while an expanded tooltip is not fading out, which keeps a pressed
        /// selection in place. Re-hovering a completed mission whose tooltip is already open is
        /// also ignored. Completed missions get a tooltip but no dotted line and no fading.
        /// </summary>
        private void OnButtonMouseIn(MonoBehaviour button)
        {
            if (!tooltip.FadingOut && tooltip.Expanded)
            {
                return;
            }

            MissionMenuButton buttonCast = button.GetComponent<MissionMenuButton>();
            MissionModel mission = buttonCast.Model;

            bool isSame = (selectedMissionModel != null && selectedMissionModel == mission);
            bool ishaveBeenSelected = tooltip.Open;
            bool stillFadingTheTooltip = tooltip.FadingOut;

            if (!stillFadingTheTooltip 
                && ishaveBeenSelected 
                && isSame 
                && mission.Completed)
            {
                return;
            }

            selectedMissionButton = buttonCast;
            selectedMissionModel = mission;

            tooltip.ShowTooltip(mission);
            tooltip.SetNextToPermanent(button.gameObject);

            if (mission.Completed)
            {
                return;
            }

            ShowDottedLine(selectedMissionModel);
            FadeOtherPaths(selectedMissionButton, false);
        }

        /// <summary>
        /// An expanded tooltip stays open when the pointer leaves.
        /// </summary>
        private void OnButtonMouseOut(MonoBehaviour button)
        {
            if (tooltip.Expanded)
            {
                return;
            }

            tooltip.HideTooltip();
            ResetAllVisualEffects();
        }

        /// <summary>
        /// When nothing has ever been hovered there is nothing to undo. Otherwise it hides the
        /// dotted line and fades the other paths back in.
        /// </summary>
        private void ResetAllVisualEffects()
        {
            if (selectedMissionButton == null)
            {
                return;
            }

            HideDottedLine(selectedMissionModel);
            FadeOtherPaths(selectedMissionButton, true);
        }

        private void OnConfirmPressed()
        {
            MoveSquad();
        }

        /// <summary>
        /// The tooltip and squad overlays are hidden even when nothing is selected.
        /// </summary>
        private void OnCancelPressed()
        {
            tooltip.HideTooltip();
            tooltip.HideSquadOverlays();

            if (selectedMissionButton == null)
            {
                return;
            }

            ResetAllVisualEffects();
        }

        public void InputPanelPressed()
        {
            OnCancelPressed();
        }

        /// <summary>
        /// Unlocks through the campaign model, then refreshes the markers so they show the new
        /// state.
        /// </summary>
        public void UnlockMissions()
        {
            WorldModel.Instance.CurrentCampaign.UnlockMissions();
            UpdateMissionButtonsToCampaignState();
        }
    }
}
