/*
 * Builds and plays the results screen shown when a mission ends. Show(victory) reads the
 * end-of-mission figures from SHModel into private lists and dictionaries, sets the title, failure
 * text and button states, then starts the animation chain. That chain optionally submits an
 * endless-mode score, fades the screen in, and then steps through the menu buttons in order,
 * running each one's panel coroutine to reveal its rows. Every pause goes through YieldForSeconds,
 * so animationSpeed, which a background press lowers, scales the whole sequence. Once the sequence
 * ends, button input is enabled and the press handlers let the player reopen any panel.
 */
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.CameraSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Its serialized fields are assigned in the Unity inspector, and its private state is filled
    /// only by Show, before any of the coroutines read it.
    /// </summary>
    public class MissionEndScreen : MonoBehaviour
    {
        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UILabel missionNameLabel;
        [SerializeField]
        private UILabel missionInfoLabel;

        /// <summary>
        /// Written only by EndlessModeSubmitCoroutine, after an attempt to submit a completed
        /// endless run.
        /// </summary>
        [SerializeField]
        private UILabel endlessModeComplete;

        /// <summary>
        /// Its depth is raised to 50 in Show and dropped to -1 once the reveal sequence finishes.
        /// </summary>
        [SerializeField]
        private UIWidget backgroundPanel;

        [SerializeField]
        private MenuButton missionReportButton;
        [SerializeField]
        private MenuButton bonusObjectivesButton;
        [SerializeField]
        private MenuButton killsButton;
        [SerializeField]
        private MenuButton itemsFoundButton;
        [SerializeField]
        private MenuButton resupplyPhaseButton;
        /// <summary>
        /// Not in menuButtons, so the reveal loop never selects it and ActivateButtonInput never
        /// disables it; Show turns it on straight away.
        /// </summary>
        [SerializeField]
        private MenuButton continueButton;

        /// <summary>
        /// Hidden in Awake and faded in only after the optional leaderboard submission.
        /// </summary>
        [SerializeField]
        private NGUIAlphaFader fader;

        /// <summary>
        /// Indexed in step with squadButtons.AllUnitButtons in Show, so it needs at least one bar
        /// per unit button.
        /// </summary>
        [SerializeField]
        private MissionEndScreenXPBar[] xpBars;

        [SerializeField]
        private MissionReportPanel missionReportPanel;
        [SerializeField]
        private KillsPanel killsPanel;
        [SerializeField]
        private ResupplyPanel resupplyPanel;
        [SerializeField]
        private ItemsFoundPanel itemsFoundPanel;
        [SerializeField]
        private SquadButtonsContainer squadButtons;

        /// <summary>
        /// Set by Show and read later by the coroutines and by OnContinuePressed.
        /// </summary>
        private bool victoryScreen;

        /// <summary>
        /// Fixed order from Awake: report, bonus objectives, kills, items found, resupply.
        /// MainAnimationCoroutine maps each position to its panel coroutine by this order.
        /// </summary>
        private MenuButton[] menuButtons;

        /// <summary>
        /// Only click highlighting changes this. The automatic reveal tracks its own selection
        /// separately.
        /// </summary>
        private MenuButton selectedButton;

        /// <summary>
        /// The first entry of SHModel.Instance.FoundGains, or null when nothing was found. In
        /// Normal mode a null value leaves the items button Inactive, so the reveal skips its
        /// coroutine.
        /// </summary>
        private Gain foundItem;

        /// <summary>
        /// Holds the submitted endless total. GetEndlessModeCompleteText adds up its own local
        /// total instead of reading this.
        /// </summary>
        private int score;
        private bool endlessModeNewHighScore;

        /// <summary>
        /// Maps each active unit that was replaced to the GeneratedUnit that took its place. Read
        /// by ResupplyCoroutine.
        /// </summary>
        private Dictionary<SHUnit, GeneratedUnit> resuppliedUnits = new Dictionary<SHUnit, GeneratedUnit>();
        /// <summary>
        /// Holds only units whose bar Show turned on, which is why AddXpFor must check for the key.
        /// </summary>
        private Dictionary<SHUnit, MissionEndScreenXPBar> unitXpBars = new Dictionary<SHUnit, MissionEndScreenXPBar>();

        /// <summary>
        /// Rows for the report panel. On a victory in Normal mode ShowXP adds one row per
        /// objective; in Endless mode ShowPoints adds four fixed rows. On a defeat it stays empty.
        /// </summary>
        private List<StatAnimationData> objectiveStatDataList = new List<StatAnimationData>();
        private List<StatAnimationData> killsStatDataList = new List<StatAnimationData>();
        /// <summary>
        /// Keyed by the same row instances stored in objectiveStatDataList. The class has no Equals
        /// override, so lookups match by reference, and each key lists the per-unit XP awarded for
        /// that objective.
        /// </summary>
        private Dictionary<StatAnimationData, List<StatAnimationData>> objectiveUnitStatDataList = new Dictionary<StatAnimationData, List<StatAnimationData>>();

        /// <summary>
        /// Multiplier applied to every wait. For example, 1.0 second lasts 0.8 s by default and
        /// 0.153 s after OnBackgroundPressed.
        /// </summary>
        private float animationSpeed = 0.8f;

        /// <summary>
        /// Common shape of the four panels: a root object that resetStatPanel activates, and a set
        /// of row containers it clears and hides.
        /// </summary>
        public class StatScreenInspectorBase
        {
            public GameObject panel;
            public MissionEndScreenStatContainer[] statContainers;
        }

        [Serializable]
        public class MissionReportPanel : StatScreenInspectorBase
        {
            public UILabel turnsUsedAmount;
            public UILabel terminatorsLostAmount;
            public UILabel objectivesCompletedHeader;
            public UILabel totalPoints;
        }

        [Serializable]
        public class KillsPanel : StatScreenInspectorBase
        {
            public UILabel totalKillsAmount;
            public UILabel individualKillsHeader;
        }

        [Serializable]
        public class ItemsFoundPanel : StatScreenInspectorBase
        {
            public UISprite itemSprite;
            public UILabel itemNameLabel;
            public UILabel itemStatsLabel;
        }

        [Serializable]
        public class ResupplyPanel : StatScreenInspectorBase
        {

        }

        /// <summary>
        /// A general-purpose row whose fields mean different things per use. Objective rows use
        /// text1 as the title and value1 as XP or points. Unit rows use unit and value1 as XP. Kill
        /// rows use text1 as the name, value1 as the kill count and value2 as combat XP.
        /// </summary>
        class StatAnimationData
        {
            public string text1 = string.Empty;
            public string text2 = string.Empty;
            public int value1 = 0;
            public int value2 = 0;
            public int value3 = 0;
            public SHUnit unit = null;
        }

        /// <summary>
        /// Hides the fader and builds menuButtons, so it has to run before Show starts the reveal.
        /// </summary>
        void Awake()
        {
            fader.Hide();
            menuButtons = new MenuButton[]
            {
                missionReportButton,
                bonusObjectivesButton,
                killsButton,
                itemsFoundButton,
                resupplyPhaseButton
            };
        }

        /// <summary>
        /// Runs the leaderboard submission first, and only on a victory, so the completion text is
        /// ready before the screen becomes visible.
        /// </summary>
        private IEnumerator MainAnimationAfterFadeInCoroutine()
        {
            if(victoryScreen)
                yield return StartCoroutine(EndlessModeSubmitCoroutine());

            fader.FadeIn();
            // Yielding 1 waits one frame. Polling stops when the fade-in finishes.
            while (fader.FadingIn)
                yield return 1;
            // Started instead of yielded, so this coroutine finishes here while the reveal runs on
            // its own.
            StartCoroutine(MainAnimationCoroutine());
        }

        /// <summary>
        /// Each pass deselects the previous button, then selects the next active one and runs its
        /// panel coroutine, followed by a fixed pause. Inactive buttons are skipped without any
        /// pause. After the last button, input is enabled.
        /// </summary>
        private IEnumerator MainAnimationCoroutine()
        {
            int i = 0;
            MenuButton button = null;
            MenuButton lastButton = null;

            while (true)
            {
                // Plays on every pass, including the final one that exits the loop.
                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceImpactSfx);
                // On the final pass this runs before the break, so the last revealed button does
                // not stay highlighted.
                if (lastButton != null)
                {
                    lastButton.State = MenuButton.ButtonState.Active;
                }

                if (i >= menuButtons.Length)
                {
                    break;
                }

                button = menuButtons[i];
                ++i;
                // Clearing lastButton stops the next pass from resetting the state of a button
                // that was never selected.
                if (button.State == MenuButton.ButtonState.Inactive)
                {
                    lastButton = null;
                    continue;
                }

                lastButton = button;
                lastButton.State = MenuButton.ButtonState.Selected;
                HidePanels();

                // i has already been incremented, so 1 is the report, 3 is kills, 4 is items and 5
                // is resupply. Position 2, bonus objectives, runs nothing and only gets the pause
                // below.
                if (i == 1)
                {
                    yield return StartCoroutine(MissionReportCoroutine());
                }
                else if (i == 2)
                {
                }
                else if (i == 3)
                {
                    yield return StartCoroutine(KillsCoroutine());
                }
                else if (i == 4)
                {
                    yield return StartCoroutine(ItemsFoundCoroutine());
                }
                else if (i == 5)
                {
                    yield return StartCoroutine(ResupplyCoroutine());
                }

                // By default this is 2.33 × 0.8 = 1.864 s between panels.
                yield return YieldForSeconds(2.33f);
            }
            ActivateButtonInput(true);
            backgroundPanel.depth = -1;
            yield break;
        }

        /// <summary>
        /// Reveals turns used, terminators lost and then each objective row. In Normal mode each
        /// row also pushes that objective's per-unit XP into the bars.
        /// </summary>
        private IEnumerator MissionReportCoroutine()
        {
            MissionReportPanel panel = missionReportPanel;
            resetStatPanel(panel);

            panel.turnsUsedAmount.text = string.Empty;
            panel.terminatorsLostAmount.text = string.Empty;
            panel.objectivesCompletedHeader.gameObject.SetActive(false);

            yield return YieldForSeconds(1.0f);
            // Adding the int to an empty string turns it into text.
            panel.turnsUsedAmount.text = string.Empty + SHModel.TurnController.CurrentTurn;

            yield return YieldForSeconds(1.0f);
            panel.terminatorsLostAmount.text = string.Empty + SHModel.Instance.KilledSMCount;

            // Skipped when there are no rows, as on a defeat, so the header and totals stay
            // hidden.
            if (objectiveStatDataList.Count > 0)
            {
                yield return YieldForSeconds(1.0f);
                panel.objectivesCompletedHeader.gameObject.SetActive(true);

                // In Endless mode the header is switched to the points-scored key and refreshed
                // through Invalidate, and the total score is shown.
                if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
                {
                    var label = missionReportPanel.objectivesCompletedHeader.GetComponent<LocalizeUILabel>();
                    label.localizationKey = "GAME_TEXT_MISSIONENDSCREEN_POINTSSCORED";
                    label.Invalidate();

                    missionReportPanel.totalPoints.text = SHModel.Instance.EndlessModel.TotalScore.ToString();
                }
                else
                {
                    missionReportPanel.totalPoints.text = string.Empty;
                }
                
                yield return YieldForSeconds(1.0f);

                int index = 0;
                foreach (StatAnimationData objectiveStat in objectiveStatDataList)
                {
                    // Rows beyond the number of containers are not shown.
                    if (index > panel.statContainers.Length - 1)
                        break;

                    MissionEndScreenStatContainer objectiveContainer = panel.statContainers[index];
                    objectiveContainer.Show();

                    objectiveContainer.label1.text = objectiveStat.text1;
                   
                    AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);
                    yield return YieldForSeconds(0.35f);

                    int xpAmount = objectiveStat.value1;
                    // The same value is shown as XP in Normal mode and as points in any other
                    // mode.
                    if (SHModel.Instance.CurrentGameMode == GameMode.Normal)
                    {
                        objectiveContainer.label2.text = xpAmount + Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_XP");
                    }
                    else
                    {
                        objectiveContainer.label2.text = xpAmount + Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_POINTS");
                    }

                    AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);
                    

                    //Animate Xp for units if story mode
                    if (SHModel.Instance.CurrentGameMode == GameMode.Normal)
                    {
                        List<StatAnimationData> unitsList = objectiveUnitStatDataList[objectiveStat];

                        foreach (StatAnimationData unitData in unitsList)
                        {
                            AddXpFor(unitData.value1, unitData.unit);
                        }
                    }

                    yield return YieldForSeconds(0.51f);

                    index++;
                }    
            }

            yield return YieldForSeconds(1.0f);
        }

        /// <summary>
        /// Shows the team's kill total, then one row per active unit with its kills and a status or
        /// reward column.
        /// </summary>
        private IEnumerator KillsCoroutine()
        {
            KillsPanel panel = killsPanel;
            resetStatPanel(panel);

            panel.totalKillsAmount.text = string.Empty;
            panel.individualKillsHeader.gameObject.SetActive(false);

            yield return YieldForSeconds(1.0f);
            // Counts kills for the player that owns UnitFaction.Faction1.
            int totalKills = SHModel.Instance.KilledCount(SHModel.Instance.PlayerManagerInstance.GetPlayerByFaction(UnitFaction.Faction1).Id);
            panel.totalKillsAmount.text = string.Empty + totalKills;

            yield return YieldForSeconds(1.0f);
            panel.individualKillsHeader.gameObject.SetActive(true);

            yield return YieldForSeconds(1.0f);

            int index = 0;
            foreach (StatAnimationData statData in killsStatDataList)
            {
                // Row i uses container i, so the panel needs a container for every active unit.
                MissionEndScreenStatContainer statContainer = panel.statContainers[index];
                statContainer.Show();

                statContainer.label1.text = statData.text1;

                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);
                yield return YieldForSeconds(0.35f);

                int killCount = statData.value1;
                int totalXP = statData.value2;
                statContainer.label2.text = string.Empty + killCount;

                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);
                yield return YieldForSeconds(0.35f);

                // The first matching case wins: dead, then not deployed (did not exit the map and
                // is free), then the reward, which is shown only on a victory. Otherwise label3
                // stays empty after the reset.
                if (statData.unit.IsReallyDead())
                {
                    statContainer.label3.text = Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_DEAD");
                }
                else if (!statData.unit.ExitedMap && statData.unit.IsFree())
                {
                    statContainer.label3.text = Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_NOTDEPLOYED");
                }
                else if (victoryScreen)
                {
                    if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
                    {
                        // Endless mode shows 100 points per kill. For example, 7 kills shows 700
                        // followed by the points suffix.
                        statContainer.label3.text = (killCount * 100) + Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_POINTS");                        
                    }
                    else
                    {
                        // value2 is 0 when the unit gets no combat XP, so 0 XP is shown and added.
                        statContainer.label3.text = totalXP + Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_XP");
                        AddXpFor(totalXP, statData.unit);
                    }                    
                }

                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);

                index++;
                yield return YieldForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Does nothing in Endless mode. In Normal mode the reveal reaches this only when foundItem
        /// is set, because the button is otherwise Inactive.
        /// </summary>
        private IEnumerator ItemsFoundCoroutine()
        {
            if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
                yield break;

            ItemsFoundPanel panel = itemsFoundPanel;
            resetStatPanel(panel);

            panel.itemNameLabel.text = string.Empty;
            panel.itemStatsLabel.text = string.Empty;
            panel.itemSprite.alpha = 0;

            yield return YieldForSeconds(1.0f);
            panel.itemNameLabel.text = foundItem.GainBuff.Name;
            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);

            panel.itemSprite.alpha = 1;
            // Uses the gain's own icon, but a weapon buff replaces it with its weapon kit's relic
            // icon for the current chapter.
            panel.itemSprite.spriteName = foundItem.GainBuff.Icon;
            if (foundItem.GainType == GainType.WeaponBuff)
            {
                WeaponBuff WeaponBuff = foundItem.AsWeaponBuff();
                panel.itemSprite.spriteName = WeaponKitsLoader.Instance.GetWeaponKit(WeaponBuff.WeaponId).GetRelicIcon(WorldModel.Instance.Chapter);
            }

            yield return YieldForSeconds(1.4f);

            panel.itemStatsLabel.text = foundItem.GainBuff.Desc;
            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);

            // The longest pause in the sequence: 5.0 × 0.8 = 4 s by default.
            yield return YieldForSeconds(5.0f);
        }

        /// <summary>
        /// Goes through the active unit buttons in order and shows only the replaced ones. index
        /// counts only the rows shown, so they fill the containers from the top with no gaps.
        /// </summary>
        private IEnumerator ResupplyCoroutine()
        {
            if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
                yield break;

            ResupplyPanel panel = resupplyPanel;
            resetStatPanel(panel);

            yield return YieldForSeconds(1.0f);

            List<TerminatorUnitMenuButton> unitButtons = squadButtons.AllActiveUnitButtons;

            int index = 0;
            foreach (TerminatorUnitMenuButton unitButton in unitButtons)
            {
                if (!resuppliedUnits.ContainsKey(unitButton.ShUnit))
                {
                    continue;
                }

                GeneratedUnit resuppliedUnit = resuppliedUnits[unitButton.ShUnit];

                MissionEndScreenStatContainer statContainer = panel.statContainers[index];
                statContainer.Show();

                statContainer.label1.text = resuppliedUnit.Name;

                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);
                // Points the squad button at the replacement unit and clears its dead marker.
                unitButton.SetTerminator(resuppliedUnit);
                unitButton.HideDeadSprite();

                yield return YieldForSeconds(0.55f);

                int level = resuppliedUnit.Level;
                statContainer.label2.text = Localizer.GetText("GAME_TEXT_MISSIONENDSCREEN_LVL") + level;

                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.interfaceMinorImpactSfx);
                yield return YieldForSeconds(0.32f);

                index++;
            }
        }

        /// <summary>
        /// Submits the total score of a completed endless run and waits for the leaderboard to
        /// answer. It returns early outside Endless mode, when the leaderboard is not Ready, or
        /// when the run is not complete.
        /// </summary>
        private IEnumerator EndlessModeSubmitCoroutine()
        {
            // Cleared first so that an early exit never leaves an earlier high-score result
            // behind.
            endlessModeNewHighScore = false;

            if (SHModel.Instance.CurrentGameMode != GameMode.Endless)
                yield break;

            if (EndlessModeLeaderboard.Instance.State != EndlessModeLeaderboard.States.Ready)
                yield break;

            if (!SHModel.Instance.EndlessModel.Complete)
                yield break;

            score = SHModel.Instance.EndlessModel.AllMissionsTotalScore;
            // The score is submitted under the run's first seed.
            EndlessModeLeaderboard.Instance.SubmitScore(SHModel.Instance.EndlessModel.FirstSeed, score);

            // Polls once per frame until the leaderboard is back in Ready or reports Error.
            while (EndlessModeLeaderboard.Instance.State != EndlessModeLeaderboard.States.Ready
                && EndlessModeLeaderboard.Instance.State != EndlessModeLeaderboard.States.Error)
            {
                yield return 1;
            }

            if (EndlessModeLeaderboard.Instance.State == EndlessModeLeaderboard.States.Error)
            {
                Debug.LogError("Error submitting Leaderboard result to Steam");
                // The error is logged, the leaderboard's failure state is reset and the high-score
                // flag stays false. The completion text below is still written.
                EndlessModeLeaderboard.Instance.ResetFailure();
            }
            else
                endlessModeNewHighScore = EndlessModeLeaderboard.Instance.SubmittedNewScore;

            endlessModeComplete.text = GetEndlessModeCompleteText();

            yield break;
        }

        /// <summary>
        /// Each call builds a new wait from the current animationSpeed. A change in speed therefore
        /// affects only later waits, not one that is already running.
        /// </summary>
        private WaitForSeconds YieldForSeconds(float seconds)
        {
            return new WaitForSeconds(seconds * animationSpeed);
        }

        /// <summary>
        /// Bonus objectives has no panel of its own, so its handler just calls this.
        /// </summary>
        private void HidePanels()
        {
            missionReportPanel.panel.SetActive(false);
            killsPanel.panel.SetActive(false);
            resupplyPanel.panel.SetActive(false);
            itemsFoundPanel.panel.SetActive(false);
        }

        /// <summary>
        /// Does nothing when the requested panel is already open, so pressing the current button
        /// keeps its contents as they are.
        /// </summary>
        private void HideOtherPanels(GameObject openPanel)
        {
            if (openPanel.activeSelf)
            {
                return;
            }

            HidePanels();
            openPanel.SetActive(true);
        }

        /// <summary>
        /// Activates the panel and clears and hides every row container, so a coroutine can reveal
        /// rows one at a time from a blank state.
        /// </summary>
        private void resetStatPanel(StatScreenInspectorBase statScreen)
        {
            statScreen.panel.SetActive(true);

            for(int i = 0; i < statScreen.statContainers.Length; i++)
            {
                MissionEndScreenStatContainer statContainer = statScreen.statContainers[i];
                statContainer.Clear();
                statContainer.Hide();
            }
        }

        /// <summary>
        /// Changes only the five menu buttons. The continue button is not affected.
        /// </summary>
        private void ActivateButtonInput(bool active)
        {
            foreach (MenuButton button in menuButtons)
            {
                button.InputDeactivated = !active;
            }
        }

        /// <summary>
        /// Resets the previous selection to Active. A null argument only clears the highlight and
        /// leaves selectedButton pointing at the old button.
        /// </summary>
        private void SetHighlightedButton(MenuButton button)
        {
            if(selectedButton != null)
            {
                selectedButton.State = MenuButton.ButtonState.Active;
            }

            if(button != null)
            {
                selectedButton = button;
                selectedButton.State = MenuButton.ButtonState.Selected;
            }
        }

        /// <summary>
        /// Adds the same XP to every bar in unitXpBars. Does nothing in Endless mode.
        /// </summary>
        private void AddXpForAll(int xp)
        {
            if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
            {
                return;
            }

            foreach(MissionEndScreenXPBar xpBar in unitXpBars.Values)
            {
                xpBar.AddXp(xp);
            }
        }

        /// <summary>
        /// Does nothing in Endless mode, because Show hides every bar and registers none in that
        /// mode.
        /// </summary>
        private void AddXpFor(int xp, SHUnit unit)
        {
            if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
            {
                return;
            }

            // A missing entry is only logged and no XP is added for that unit.
            if (!unitXpBars.ContainsKey(unit))
            {
                Debug.LW("Unit xp bar not set");
                return;
            }

            unitXpBars[unit].AddXp(xp);
        }

        /// <summary>
        /// Turns SHModel.Instance.ObjectiveXP (objective id mapped to XP) into report rows. Id -1
        /// is the mission-completed row. Any other id takes its title from ObjectivesList, and an
        /// id with no data is logged and skipped.
        /// </summary>
        private void ShowXP()
        {
            foreach (KeyValuePair<int, int> objectiveXPPair in SHModel.Instance.ObjectiveXP)
            {
                int objectiveId = objectiveXPPair.Key;
                string title;
                if (objectiveId == -1)
                {
                    title = Localizer.GetText("GAME_TEXT_MISSION_COMPLETED");
                }
                else
                {
                    ObjectiveData objective = ObjectivesList.Instance.GetObjectiveData(objectiveId);
                    if (objective == null)
                    {
                        Debug.LW("Objetive xp in mission end screen. Something went wrong");
                        continue;
                    }
                    title = objective.Text;
                }

                StatAnimationData statData = new StatAnimationData();
                statData.text1 = title;
                statData.value1 = objectiveXPPair.Value;
                objectiveStatDataList.Add(statData);

                // Registered alongside the row so that MissionReportCoroutine can always look it
                // up.
                objectiveUnitStatDataList.Add(statData, new List<StatAnimationData>());

                //For each unit get the xp awarded
                foreach (TerminatorUnitMenuButton unitButton in squadButtons.AllActiveUnitButtons)
                {
                    EndMissionUnitStatsData unitData = SHModel.Instance.GetEndMissionUnitData(unitButton.ShUnit);
                    // A unit is left out when it does not receive objective XP or has no entry for
                    // this objective id.
                    if (!unitData.receivesObjectiveXP)
                    {
                        continue;
                    }

                    if (!unitData.ObjectiveXp.ContainsKey(objectiveId))
                    {
                        continue;
                    }

                    int unitObjectiveXp = unitData.ObjectiveXp[objectiveId];

                    StatAnimationData unitStatData = new StatAnimationData();
                    unitStatData.unit = unitButton.ShUnit;
                    unitStatData.value1 = unitObjectiveXp;

                    objectiveUnitStatDataList[statData].Add(unitStatData);

                }

            }
        }

        /// <summary>
        /// Adds four endless score rows in a fixed order: turns, kills, terminators, objectives. No
        /// per-unit lists are added, and the report coroutine does not read them outside Normal
        /// mode.
        /// </summary>
        private void ShowPoints()
        {
            StatAnimationData turns = new StatAnimationData();
            turns.text1 = "Turns score";
            turns.value1 = SHModel.Instance.EndlessModel.TurnsScore;
            objectiveStatDataList.Add(turns);

            StatAnimationData kills = new StatAnimationData();
            kills.text1 = "Kills score";
            kills.value1 = SHModel.Instance.EndlessModel.KillsScore;
            objectiveStatDataList.Add(kills);

            StatAnimationData terminators = new StatAnimationData();
            terminators.text1 = "Terminators score";
            terminators.value1 = SHModel.Instance.EndlessModel.TerminatorsScore;
            objectiveStatDataList.Add(terminators);

            StatAnimationData objectives = new StatAnimationData();
            objectives.text1 = "Objectives score";
            objectives.value1 = SHModel.Instance.EndlessModel.ObjectivesScore;
            objectiveStatDataList.Add(objectives);
        }

        /// <summary>
        /// Joins the per-mission scores with " * " and appends the sum. For example, scores 120, 80
        /// and 50 give "Scored in the missions: 120 * 80 * 50", then a new line with "TOTAL: 250",
        /// plus the high-score note when endlessModeNewHighScore is set.
        /// </summary>
        private string GetEndlessModeCompleteText()
        {
            string result = "Scored in the missions: ";

            int score = 0;

            // The separator is skipped after the last score, and an empty list gives a total of 0.
            for(int i = 0; i < SHModel.Instance.EndlessModel.MissionScores.Count; i++)
            {
                int missionScore = SHModel.Instance.EndlessModel.MissionScores[i];
                score += missionScore;
                result += missionScore;
                if (i < SHModel.Instance.EndlessModel.MissionScores.Count - 1)
                    result += " * ";
            }

            result += "\nTOTAL: " + score;

            if (endlessModeNewHighScore)
                result += ". New high score reached!";

            return result;
        }

        /// <summary>
        /// Entry point. It has to gather every stat list before starting the coroutine chain at the
        /// end, because the coroutines only read them. Calling it again on the same instance would
        /// pass existing keys to Dictionary.Add, which throws.
        /// </summary>
        public void Show(bool victory)
        {
            victoryScreen = victory;

            //Update unit widgets, model count may have changed due to resupply phase
            squadButtons.UpdateState();

            //Setup xp bars where each unit is
            int i = 0;
            // i walks xpBars in step with AllUnitButtons, including buttons that have no unit.
            foreach (TerminatorUnitMenuButton unitButton in squadButtons.AllUnitButtons)
            {
                MissionEndScreenXPBar xpBar = xpBars[i];

                // Bars are hidden in Endless mode, for empty slots, and for units that receive
                // neither objective nor combat XP.
                if (SHModel.Instance.CurrentGameMode == GameMode.Endless || unitButton.ShUnit == null)
                {
                    xpBar.Hide();
                }
                else
                {
                    EndMissionUnitStatsData data = SHModel.Instance.GetEndMissionUnitData(unitButton.ShUnit);
                    if (data.receivesObjectiveXP || data.receivesCombatXP)
                    {
                        xpBar.Show();
                        xpBar.SetStats(data.XpBefore, data.LvlBefore, data.MaxLvlBefore);
                        // Places the bar 0.06 world units above its squad button.
                        xpBar.transform.position = unitButton.transform.position + Vector3.up * 0.06f;

                        // Only units with a bar are added here; AddXpFor skips the others.
                        unitXpBars.Add(unitButton.ShUnit, xpBar);
                    }
                    else
                    {
                        xpBar.Hide();
                    }
                }
                i++;
            }

            if (victoryScreen)
            {
                missionInfoLabel.text = string.Empty;
                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.winMusic);
            }
            else
            {
                AudioHandler.Instance.PlayAudio(GUIAudio.Instance.lossMusic);

                // Checked in this order, so an earlier id takes priority when several failure
                // triggers currently hold.
                List<string> failureIDs = new List<string>() 
                {
                    "Trigger_GSWin1",
                    "Trigger_GSWin2",
                    "Trigger_GSWin3",
                    "Trigger_GSWin4",
                    "Trigger_GSWin5",

                    "Trigger_HeavyIsAlive",
                    "Trigger_HeavyAmmo",
                                   
                    "Trigger_GSWall1",
                    "Trigger_GSWall2",
                    "Trigger_GSWall3",
                    "Trigger_GSWall4",
                    "Trigger_GSWall5",
                    "Trigger_BulkheadDoorDestroyed"
                };

                List<Trigger> failureTriggers = MissionControlManager.Instance.FailureTriggers();

                string failureId = string.Empty;

                foreach(string target in failureIDs)
                {
                    foreach(Trigger trigger in failureTriggers)
                    {
                        // Matches by prefix, and the trigger's condition is checked without
                        // running the trigger.
                        if(trigger.Id.StartsWith(target) && trigger.ExecuteConditionOnly())
                        {
                            failureId = target;
                            break;
                        }
                    }

                    // Stops the outer loop once an id has been found.
                    if (failureId != string.Empty)
                        break;
                }

                if(failureId == string.Empty)
                {
                    Debug.LW("Failure ID not found!");
                    missionInfoLabel.text = string.Empty;
                }
                else
                {
                    // A GSWin1 failure is reported with the GSWin2 text whenever Faction1 still
                    // has living units.
                    if (failureId == "Trigger_GSWin1" && SHModel.Instance.GetAliveUnitsForFaction(UnitFaction.Faction1).Count > 0)
                        failureId = "Trigger_GSWin2";

                    // For example, "Trigger_HeavyAmmo" becomes the key
                    // GAME_TEXT_OBJECTIVE_FAILURE_TRIGGER_HEAVYAMMO.
                    missionInfoLabel.text = Localizer.GetText("GAME_TEXT_OBJECTIVE_FAILURE_" + failureId.ToUpper());
                }
            }

            //Fill kill stats, and show containers only for deployed units
            foreach (TerminatorUnitMenuButton unitButton in squadButtons.AllActiveUnitButtons)
            {
                EndMissionUnitStatsData data = SHModel.Instance.GetEndMissionUnitData(unitButton.ShUnit);
                StatAnimationData statData = new StatAnimationData();

                statData.unit = unitButton.ShUnit;
                statData.text1 = unitButton.ShUnit.LocalizedName;

                int killCount = data.KillsTotal;
                int totalXP = data.KillsXp;

                statData.value1 = killCount;
                // Left at 0 for units that do not receive combat XP, so KillsCoroutine shows and
                // adds 0 for them.
                if(data.receivesCombatXP)
                    statData.value2 = totalXP;

                killsStatDataList.Add(statData);
            }

            //Fill xp/point results

            if(victoryScreen)
            {
                if (SHModel.Instance.CurrentGameMode == GameMode.Normal)
                {
                    ShowXP();
                }
                else if(SHModel.Instance.CurrentGameMode == GameMode.Endless)
                {
                    ShowPoints();
                }
            }

            //Get Gain
            if (SHModel.Instance.FoundGains.Count > 0)
            {
                foundItem = SHModel.Instance.FoundGains[0];
            }

            //Get resupplied units
            bool no_units_resupplied = true;

            // Fills resuppliedUnits and records whether any unit was replaced, which decides the
            // resupply button state below.
            foreach (TerminatorUnitMenuButton unitButton in squadButtons.AllActiveUnitButtons)
            {
                EndMissionUnitStatsData data = SHModel.Instance.GetEndMissionUnitData(unitButton.ShUnit);
                if (data.WasReplaced == false)
                    continue;

                no_units_resupplied = false;
                resuppliedUnits.Add(unitButton.ShUnit, data.ReplacedWith);
            }

            //Set title and mission name
            string titleKey = "GAME_TEXT_MISSIONENDSCREEN_MISSIONFAILED";

            if (victoryScreen)
            {
                titleKey = "GAME_TEXT_MISSIONENDSCREEN_MISSIONCOMPLETED";
                if(SHModel.Instance.CurrentGameMode == GameMode.Endless && SHModel.Instance.EndlessModel.Complete)
                {
                    titleKey = "GAME_TEXT_MISSIONENDSCREEN_ENDLESSMODECOMPLETED";
                }
            }

            titleLabel.text = Localizer.GetText(titleKey);

            MissionData missionData = MissionController.Instance.GetMission(SHModel.Instance.LevelName);
            missionNameLabel.text = missionData.LocalizedName;

            //Hide buttons and activate screen
            IngameGUIManager.Instance.EndTurnButton.SetActive(false);
            POVCamera.Instance.enabled = false;

            // Normal mode: bonus objectives is always Inactive, items found depends on foundItem,
            // and resupply is Inactive when nothing was replaced. The other buttons keep their
            // state.
            if (SHModel.Instance.CurrentGameMode == GameMode.Normal)
            {
                bonusObjectivesButton.State = MenuButton.ButtonState.Inactive;
                itemsFoundButton.State = foundItem != null ? MenuButton.ButtonState.Active : MenuButton.ButtonState.Inactive;

                if (no_units_resupplied)
                {
                    resupplyPhaseButton.State = MenuButton.ButtonState.Inactive;
                }
            }
            else if (SHModel.Instance.CurrentGameMode == GameMode.Endless)
            {
                // Endless mode turns off the objects for the three buttons whose coroutines do
                // nothing in this mode.
                bonusObjectivesButton.gameObject.SetActive(false);
                itemsFoundButton.gameObject.SetActive(false);
                resupplyPhaseButton.gameObject.SetActive(false);
            }
            

            // Input stays off until MainAnimationCoroutine finishes the reveal.
            ActivateButtonInput(false);
            squadButtons.SetMissionOverMode();

            HidePanels();
            backgroundPanel.depth = 50;

            NGUITools.SetActive(continueButton.gameObject, true);

            StartCoroutine(MainAnimationAfterFadeInCoroutine());
        }

        /// <summary>
        /// Shortens every later wait to 0.153 of its nominal length, for example 2.33 s becomes
        /// about 0.36 s. It has no effect on a wait that is already running, and nothing here sets
        /// the speed back.
        /// </summary>
        public void OnBackgroundPressed()
        {
            animationSpeed = 0.153f;
        }

        /// <summary>
        /// Each press handler highlights its button and opens that button's panel alone.
        /// </summary>
        private void OnMissionReportPressed()
        {
            SetHighlightedButton(missionReportButton);
            HideOtherPanels(missionReportPanel.panel);
        }

        private void OnBonusObjectivesPressed()
        {
            SetHighlightedButton(bonusObjectivesButton);
            HidePanels();
        }

        private void OnKillsPressed()
        {
            SetHighlightedButton(killsButton);
            HideOtherPanels(killsPanel.panel);
        }

        private void OnItemsFoundPressed()
        {
            SetHighlightedButton(itemsFoundButton);
            HideOtherPanels(itemsFoundPanel.panel);
        }

        private void OnResupplyPhasePressed()
        {
            SetHighlightedButton(resupplyPhaseButton);
            HideOtherPanels(resupplyPanel.panel);
        }

        /// <summary>
        /// Normal mode always exits the game. In Endless mode a victory continues the run and a
        /// defeat exits endless mode.
        /// </summary>
        private void OnContinuePressed()
        {
            if(SHModel.Instance.CurrentGameMode == GameMode.Normal)
            {
                FadeScreenController.Instance.ExitGame();
            }
            else if(victoryScreen)
            {
                FadeScreenController.Instance.ContinueEndlessMode();
            }
            else
            {
                FadeScreenController.Instance.ExitEndlessModeGame();
            }    
        }
    }
}
