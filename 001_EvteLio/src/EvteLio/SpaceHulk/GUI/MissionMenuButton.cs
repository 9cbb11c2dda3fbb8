/*
 * Drives one mission marker on the campaign map. It holds the MissionModel it shows, tints its
 * type sprite by the mission's state, and owns the Vectrosity lines drawn from it to other
 * markers. CreateLines builds a hidden solid line and a hidden dotted line for each target, keyed
 * by that target's model. UpdateState then turns on the solid lines for the campaign's path
 * connections, and ShowDottedLine/HideDottedLine toggle an animated dotted line. Models must be
 * assigned before lines are created, since the lines are keyed by model.
 */
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;
using Vectrosity;

namespace EvteLio.SpaceHulk.GUI
{
    public class MissionMenuButton : MonoBehaviour
    {
        [SerializeField]
        private UISprite typeSprite;

        [SerializeField]
        private Material completedLineMaterial;

        [SerializeField]
        private Material dottedLineMaterial;

        [SerializeField]
        private Transform lineStartPosition;

        /// <summary>
        /// Flash-mission markers attached to this story marker. Entries may be null or may end up
        /// with no model, and callers skip those.
        /// </summary>
        [SerializeField]
        private List<MissionMenuButton> flashMissionButtons;

        /// <summary>
        /// For a flash marker, the marker of the mission the flash mission leads to.
        /// InitFlashMissions reads that marker's model to find the flash mission.
        /// </summary>
        [SerializeField]
        private MissionMenuButton flashMissionNextMissionButton;

        [SerializeField]
        private Color completedColor;

        [SerializeField]
        private Color missionAvailableColor;

        private NGUIAlphaFader alphaFader;

        /// <summary>
        /// animateLine and selectedMission together pick the one dotted line that Update scrolls.
        /// Both are set by ShowDottedLine and cleared by HideDottedLine.
        /// </summary>
        private bool animateLine = false;

        private MissionModel selectedMission = null;

        /// <summary>
        /// Lines are keyed by the model of the marker they point to; adding a second line to the
        /// same model replaces the dictionary entry.
        /// </summary>
        private Dictionary<MissionModel, VectorLine> MissionLines = new Dictionary<MissionModel, VectorLine>();
        private Dictionary<MissionModel, VectorLine> DottedLines = new Dictionary<MissionModel, VectorLine>();

        public void Init(MissionModel model)
        {
            Model = model;
        }

        /// <summary>
        /// Each flash marker gets the flash mission that this marker's model offers toward the
        /// mission of the flash marker's next-mission marker. That next-mission marker must
        /// therefore already have its model.
        /// </summary>
        public void InitFlashMissions()
        {
            foreach (MissionMenuButton button in flashMissionButtons)
            {
                if (button == null) 
                    continue;

                MissionModel firstFlashMission = button.flashMissionNextMissionButton.Model;
                MissionModel flashMission = Model.GetFlashMissionTo(firstFlashMission.Data.MissionKey);

                button.Init(flashMission);
            }
        }

        public NGUIAlphaFader Fader
        {
            get
            {
                return GetComponent<NGUIAlphaFader>();
            }
        }

        public MissionModel Model { get; private set; }

        public List<MissionMenuButton> FlashMissionButtons 
        { 
            get
            {
                return flashMissionButtons;
            }
        }

        public MissionMenuButton FlashMissionNextMissionButton
        {
            get
            {
                return flashMissionNextMissionButton;
            }
            set
            {
                flashMissionNextMissionButton = value;
            }
        }

        /// <summary>
        /// A marker without a model is hidden outright, and a hidden mission deactivates the
        /// marker. The tint prefers completed over unlocked, and a locked mission takes the game
        /// screen's main color.
        /// </summary>
        public void UpdateState(MissionSelectScreen selectScreen)
        {
            if (Model == null)
            {
                gameObject.SetActive(false);
                return;
            }

            bool hidden = Model.Hidden;
            bool unlocked = Model.Unlocked;
            bool completed = Model.Completed;

            gameObject.SetActive(hidden == false);

            if (completed)
            {
                typeSprite.color = completedColor;
            }
            else
                if (unlocked)
                {
                    typeSprite.color = missionAvailableColor;
                }
                else
                {
                    typeSprite.color = GameScreen.Instance.MainColor;
                }

            typeSprite.gameObject.SetActive(true);
            
            ShowPathLines(selectScreen);
        }

        /// <summary>
        /// Only turns solid lines on, never off; they stay until ClearLines destroys them.
        /// Connection keys that neither campaign knows are skipped.
        /// </summary>
        private void ShowPathLines(MissionSelectScreen selectScreen)
        {
            CampaignModel campaign = WorldModel.Instance.CurrentCampaign;
            List<string> connectedMissions = campaign.GetMissionPathConnections(Model.MissionKey);

            foreach (string missionKey in connectedMissions)
            {
                MissionModel mission = GetMission(missionKey);
                if (mission == null) continue;

                ShowBasicLine(mission, selectScreen);
            }
        }

        /// <summary>
        /// Looks in the current campaign first, then falls back to the campaign named by its
        /// flash-mission campaign key. Logs an error and returns null when neither campaign holds
        /// the key.
        /// </summary>
        private MissionModel GetMission(string missionKey)
        {
            CampaignModel campaign = WorldModel.Instance.CurrentCampaign;

            MissionModel mission = campaign.GetMission(missionKey);

            if (mission == null)
            {
                CampaignModel flashMissionCampaign = WorldModel.Instance.GetCampaign(campaign.Data.FlashMissionCampaignKey);
                if (flashMissionCampaign != null)
                {
                    mission = flashMissionCampaign.GetMission(missionKey);
                }
            }

            if (mission == null)
            {
                Debug.LogError("Cannot find neither normal nor flash mission by key: " + missionKey);
            }

            return mission;
        }

        /// <summary>
        /// Builds lines from this marker to every marker in the list. Then, for each flash marker
        /// with a model, it builds three: this marker to the flash marker, the flash marker to its
        /// next-mission marker, and the flash marker back to this one.
        /// </summary>
        public void CreateLines(List<MissionMenuButton> missionButtons)
        {
            foreach (MissionMenuButton button in missionButtons)
            {
                AddLines(button);
            }

            //flash mission
            foreach (MissionMenuButton button in flashMissionButtons)
            {
                if (button == null || button.Model == null) continue;

                AddLines(button);
                button.CreateLinesFlashMission();
                button.AddLines(this);
            }
        }

        private void CreateLinesFlashMission()
        {
            AddLines(flashMissionNextMissionButton);
        }
        
        public void ClearLines()
        {
            foreach (var value in MissionLines)
            {
                VectorLine line = value.Value;
                VectorLine.Destroy(ref line);
            }
            MissionLines.Clear();

            foreach (var value in DottedLines)
            {
                VectorLine line = value.Value;
                VectorLine.Destroy(ref line);
            }
            DottedLines.Clear();
        }
        
        public void AddLines(MissionMenuButton button)
        {
            // Both lines share the same two endpoints, the line-start anchors of the two markers,
            // sampled at this moment. The lines are parented to this transform and start inactive.
            Vector3[] points = new Vector3[] { lineStartPosition.position, button.lineStartPosition.position};
            float lineSize = 2f;
            float dottedLineSize = 2f;

            VectorLine line = new VectorLine("CompletedDottedLine", points, completedColor, completedLineMaterial, lineSize);
            line.textureScale = 1f;
            line.layer = LayerMask.NameToLayer("NGUI");
            line.vectorObject.transform.parent = transform;
            line.AddNormals();
            line.Draw3D();
            line.SetColor(completedColor);
            line.active = false;

            MissionLines[button.Model] = line;

            line = new VectorLine("DottedLine", points, missionAvailableColor, dottedLineMaterial, dottedLineSize);
            line.textureScale = 1f;
            line.layer = LayerMask.NameToLayer("NGUI");
            line.vectorObject.transform.parent = transform;
            line.AddNormals();
            line.Draw3D();
            line.active = false;
            DottedLines[button.Model] = line;
        }

        /// <summary>
        /// Skips lighting the line when the other marker already shows an active line back to this
        /// one. This way each connected pair gets a single visible line, even though lines exist in
        /// both directions.
        /// </summary>
        private void ShowBasicLine(MissionModel mission, MissionSelectScreen selectScreen)
        {
            if (MissionLines.ContainsKey(mission) == false)
            {
                return;
            }

            MissionMenuButton otherMissionButton = selectScreen.GetMissionButton(mission);

            VectorLine line;

            //Mission is already enabled from the other button.
            if (otherMissionButton != null &&
                otherMissionButton.MissionLines.TryGetValue(Model, out line) && line.active)
            {
                return;
            }

            MissionLines[mission].active = true;
        }

        public void ShowDottedLine(MissionModel mission)
        {
            if (DottedLines.ContainsKey(mission) == false)
            {
                return;
            }

            animateLine = true;
            selectedMission = mission;
            DottedLines[mission].active = true;
        }
        public void HideDottedLine(MissionModel mission)
        {
            if (DottedLines.ContainsKey(mission) == false)
            {
                return;
            }

            animateLine = false;
            selectedMission = null;
            DottedLines[mission].active = false;
        }

        public void FadeOut()
        {
            Fader.FadeOut();
        }

        public void FadeIn()
        {
            Fader.FadeIn();
        }

        private void Update()
        {
            if (animateLine && selectedMission != null)
            {
                // Scrolls the dash texture. C# % keeps the sign of -Time.time*2, so the offset
                // runs from 0 toward -5 and wraps every 2.5 seconds; at Time.time 3 it is -6 % 5 =
                // -1.
                DottedLines[selectedMission].textureOffset = -Time.time*2 % 5f;
            }
        }
    }
}
