/*
 * Fills a mission tooltip from a MissionModel and, when it expands, lets the player pick which
 * squad deploys. ShowTooltip(MissionModel) must run first: it stores the mission data, sets the
 * icons, difficulty, title, description and completion status, and decides whether the squad panel
 * appears. ExpandTooltip then adds the parsed objectives and either assigns both squads (index -1)
 * or defaults to squad 1. The squad button handlers write the player's choice into the current
 * campaign with SetInGameSquadIndex. The expansion hooks fade the text out when growing starts and
 * back in with the buttons when it ends.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using Game.Model;

namespace EvteLio.SpaceHulk.GUI
{
    public class MissionTooltip : ExpandingTooltip
    {
        [SerializeField]
        GameObject iconStoryMission;

        [SerializeField]
        GameObject iconFlashMission;

        [SerializeField]
        GameObject iconDifficultyNormal;
        [SerializeField]
        GameObject iconDifficultyHard;
        [SerializeField]
        GameObject iconDifficultyVeryHard;
        [SerializeField]
        GameObject iconDifficultyImpossible;

        [SerializeField]
        UILabel statusLabel;

        [SerializeField]
        UILabel difficultyLabel;

        [SerializeField]
        GameObject SquadsPanel;

        [SerializeField]
        MenuButton Squad1Button;

        [SerializeField]
        MenuButton Squad2Button;

        [SerializeField]
        UISprite Squad1ButtonSelected;

        [SerializeField]
        UISprite Squad2ButtonSelected;

        [SerializeField]
        UISprite Squad1Overlay;

        [SerializeField]
        UISprite Squad2Overlay;

        [SerializeField]
        UILabel Squad1NameLabel;

        [SerializeField]
        UILabel Squad2NameLabel;

        [SerializeField]
        GameObject SquadsNameLabel;

        /// <summary>
        /// Set by ShowTooltip(MissionModel) and read by ExpandTooltip and both squad handlers, so
        /// none of those may run before a mission has been shown.
        /// </summary>
        private MissionData missionData;

        protected override void OnAwake()
        {
            normalContentHeight = 10;
            expandedContentHeight = 100;
            extraHeightOutsideOfBackground = 30;
        }

        protected override void OnExpandBegin()
        {
            FadeTextOut();
        }

        /// <summary>
        /// Counterpart of OnExpandBegin: the text that faded out when expansion began comes back,
        /// together with the squad buttons, once the tooltip has finished growing.
        /// </summary>
        protected override void OnExpandComplete()
        {
            HideText();
            FadeTextIn();
            FadeButtonsIn();
        }

        /// <summary>
        /// true shows the single label for both squads and hides the two per-squad names; false
        /// does the reverse.
        /// </summary>
        private void ShowBothSquadsAssigned(bool show)
        {
            SquadsNameLabel.SetActive(show);
            Squad1NameLabel.gameObject.SetActive(!show);
            Squad2NameLabel.gameObject.SetActive(!show);
        }

        public void HideSquadOverlays()
        {
            Squad1Overlay.enabled = false;
            Squad2Overlay.enabled = false;
        }

        public void ShowTooltip(MissionModel model)
        {
            // Before tutorial phase 4 the squad choice is hidden and expansion adds no height. The
            // else branch restores 100 because the field keeps whatever the previous call set.
            if (WorldModel.Instance.TutorialOn && WorldModel.Instance.TutorialPhase < 4)
            {
                SquadsPanel.SetActive(false);
                expandedContentHeight = 0;
            }
            else
            {
                SquadsPanel.SetActive(true);
                expandedContentHeight = 100;
            }

            ShowTooltip();
            missionData = model.Data;

            if (model.IsFlashMission)
            {
                iconStoryMission.gameObject.SetActive(false);
                iconFlashMission.gameObject.SetActive(true);
            }
            else
            {
                iconStoryMission.gameObject.SetActive(true);
                iconFlashMission.gameObject.SetActive(false);
            }

            SetDifficultyLabel(model.Data.Difficulty);

            // Names come from layout slots 0 and 1, which match the indices that OnSquad1Pressed
            // and OnSquad2Pressed pass to SetInGameSquadIndex.
            Squad1NameLabel.text = WorldModel.Instance.SquadLayout.GetSquadName(0);
            Squad2NameLabel.text = WorldModel.Instance.SquadLayout.GetSquadName(1);

            SetTitle(model.Data.LocalizedName);
            SetText(missionData.LocalizedDescription, true);
            statusLabel.text = Localizer.GetText(model.Completed ? "MENU_TEXT_MISSION_COMPLETE" : "MENU_TEXT_MISSION_INCOMPLETE");
        }

        public void ExpandTooltip()
        {
            // Parsing runs on each expansion, before ObjectivesTextParsed is read.
            missionData.ParseObjectiveText();
            string objectivesTextParsed = missionData.ObjectivesTextParsed;
            // The result is the description, a blank line, "Objectives:", and then the parsed
            // objectives on the following lines.
            string fullText = missionData.LocalizedDescription + "\n\nObjectives:\n" + objectivesTextParsed;
            ExpandTooltip(fullText, true);

            // missions with 2 premade squads are always deployed in both squads
            if (missionData.Squads == 2)
            {
                ShowBothSquadsAssigned(true);
                // -1 is the index used when both squads deploy. The squad handlers return early
                // for such missions, so a click cannot overwrite it.
                WorldModel.Instance.CurrentCampaign.SetInGameSquadIndex(-1);
            }
            else
            {
                // defaulting to squad 1
                OnSquad1Pressed();
            }
        }

        /// <summary>
        /// Selects squad 1: it marks squad 1's button and highlight, covers squad 2 with its
        /// overlay, and stores index 0 in the current campaign.
        /// </summary>
        void OnSquad1Pressed()
        {
            if (missionData.Squads == 2)
            {
                return;
            }

            ShowBothSquadsAssigned(false);
            Squad1Button.State = MenuButton.ButtonState.Selected;
            Squad1ButtonSelected.enabled = true;

            Squad2ButtonSelected.enabled = false;
            Squad1Overlay.enabled = false;
            Squad2Overlay.enabled = true;

            // Squad 2 is demoted to Active only if it was Selected, so any other state it holds is
            // left untouched.
            if (Squad2Button.State == MenuButton.ButtonState.Selected)
            {
                Squad2Button.State = MenuButton.ButtonState.Active;
            }

            WorldModel.Instance.CurrentCampaign.SetInGameSquadIndex(0);
        }

        void OnSquad2Pressed()
        {
            if (missionData.Squads == 2)
            {
                return;
            }

            ShowBothSquadsAssigned(false);
            Squad2Button.State = MenuButton.ButtonState.Selected;

            Squad1ButtonSelected.enabled = false;
            Squad2ButtonSelected.enabled = true;
            Squad1Overlay.enabled = true;
            Squad2Overlay.enabled = false;

            if (Squad1Button.State == MenuButton.ButtonState.Selected)
            {
                Squad1Button.State = MenuButton.ButtonState.Active;
            }

            WorldModel.Instance.CurrentCampaign.SetInGameSquadIndex(1);
        }

        /// <summary>
        /// Maps the numeric difficulty to one label and one icon. All four icons are switched off
        /// first so that exactly one ends up visible. Ranges are 0–3 normal, 4–6 hard and 7–8 very
        /// hard; anything else, including negatives or 9 and above, is impossible. For example, 5
        /// shows hard and -1 shows impossible.
        /// </summary>
        void SetDifficultyLabel(int difficulty)
        {
            iconDifficultyNormal.gameObject.SetActive(false);
            iconDifficultyHard.gameObject.SetActive(false);
            iconDifficultyVeryHard.gameObject.SetActive(false);
            iconDifficultyImpossible.gameObject.SetActive(false);

            if (difficulty >= 0 && difficulty <= 3)
            {
                difficultyLabel.text = Localizer.GetText("MENU_TEXT_MISSION_DIFFICULTY_NORMAL");
                iconDifficultyNormal.gameObject.SetActive(true);
            }
            else if (difficulty > 3 && difficulty <= 6)
            {
                difficultyLabel.text = Localizer.GetText("MENU_TEXT_MISSION_DIFFICULTY_HARD");
                iconDifficultyHard.gameObject.SetActive(true);
            }
            else if (difficulty > 6 && difficulty <= 8)
            {
                difficultyLabel.text = Localizer.GetText("MENU_TEXT_MISSION_DIFFICULTY_VERYHARD");
                iconDifficultyVeryHard.gameObject.SetActive(true);
            }
            else
            {
                difficultyLabel.text = Localizer.GetText("MENU_TEXT_MISSION_DIFFICULTY_IMPOSSIBLE");
                iconDifficultyImpossible.gameObject.SetActive(true);
            }
        }
    }
}
