/*
 * Reinit runs on Start and whenever it is called again. It discards the previous objectives and
 * their HUD items, splits the list text into lines and sorts each tagged line into one of five
 * text blocks or into a new objective. It then writes the blocks into their labels and spawns one
 * HUD item per objective, stacked downward. The Show methods toggle each part on its own, so the
 * parts can be revealed one by one. ShowContents sets every part at once but keeps the briefing
 * start and end texts hidden.
 */
using System.Collections.Generic;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// The mission's objectives on the HUD, built from the mission's objectives list text
    /// (SHModel.GetObjectivesListString). The text has one entry per line, "TAG|text":
    /// START and END are the briefing's opening and closing lines, INFO the mission info, REQ the
    /// requirements and ADD the additional info; a number as tag is an objective, optionally
    /// followed by "|expression", a mission control expression that is non-zero once the objective
    /// is completed. "{expression}" inside a text shows the expression's value. The map showcase
    /// reveals the parts one after another; Reinit rebuilds the list when the objectives change.
    /// </summary>
    public class ObjectivesList : MonoBehaviour
    {
        [SerializeField]
        private GameObject contents;
        [SerializeField]
        private UILabel missionInfoLabel;
        [SerializeField]
        private UILabel briefingStartLabel;
        [SerializeField]
        private UILabel briefingEndLabel;
        [SerializeField]
        private GameObject requirementsHeader;
        [SerializeField]
        private UILabel requirementsLabel;
        [SerializeField]
        private GameObject objectivesHeader;
        [SerializeField]
        private GameObject additionalInfoHeader;
        [SerializeField]
        private UILabel additionalInfoLabel;
        [SerializeField]
        private GameObject objectivesContainer;
        [SerializeField]
        private ObjectiveHudItem objectiveHudItemPrefab;
        [SerializeField]
        private float lineHeight = 24f;

        /// <summary>
        /// Reinit fills both lists in the same order, so index i of objectiveDataList belongs to
        /// index i of objectiveHudItems.
        /// </summary>
        private readonly List<ObjectiveData> objectiveDataList = new List<ObjectiveData>();
        private readonly List<ObjectiveHudItem> objectiveHudItems = new List<ObjectiveHudItem>();

        public static ObjectivesList Instance { get; private set; }

        public List<ObjectiveData> ObjectiveDataList
        {
            get { return objectiveDataList; }
        }

        public List<ObjectiveHudItem> ObjectiveHudItems
        {
            get { return objectiveHudItems; }
        }

        /// <summary>
        /// True once at least one REQ line was read; ShowContents keeps the requirements header and
        /// text hidden otherwise.
        /// </summary>
        public bool HasRequirements { get; private set; }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            // Only cleared if it still points here, so destroying an older list does not null a
            // newer one registered in its Awake.
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Start()
        {
            Reinit();
        }

        /// <summary>
        /// The objective with the number, or null.
        /// </summary>
        public ObjectiveData GetObjectiveData(int number)
        {
            // Find returns the first match, so with duplicate numbers the earlier line wins.
            return objectiveDataList.Find(data => data.Number == number);
        }

        /// <summary>
        /// Reads the objectives list text again and rebuilds the entries.
        /// </summary>
        public void Reinit()
        {
            objectiveDataList.Clear();
            foreach (ObjectiveHudItem item in objectiveHudItems)
            {
                // Unity's Destroy takes effect at the end of the frame; the old items vanish from
                // the list at once but stay in the scene until then.
                Destroy(item.gameObject);
            }
            objectiveHudItems.Clear();
            HasRequirements = false;

            string startText = string.Empty, endText = string.Empty, infoText = string.Empty;
            string requirementsText = string.Empty, additionalText = string.Empty;

            // Without an SHModel, or with null text, there are no lines: every label is emptied
            // and no items are made.
            string listText = SHModel.Instance != null ? SHModel.Instance.GetObjectivesListString() : string.Empty;
            foreach (string rawLine in (listText ?? string.Empty).Split('\n'))
            {
                // Trim also drops a trailing '\r' of "\r\n" line ends. For example "2|Reach the
                // exit|expr" gives the parts "2", "Reach the exit" and "expr". Lines without '|',
                // such as blank ones, are skipped. A '|' inside the text cuts the text there, and
                // parts after the third are ignored.
                string[] parts = rawLine.Trim().Split('|');
                if (parts.Length < 2)
                {
                    continue;
                }
                string text = EvaluateText(parts[1]);
                int number;
                switch (parts[0])
                {
                    case "START": startText = AppendLine(startText, text); break;
                    case "END": endText = AppendLine(endText, text); break;
                    case "INFO": infoText = AppendLine(infoText, text); break;
                    // Any tag may appear on several lines; AppendLine joins them with newlines in
                    // the order of the text.
                    case "REQ": requirementsText = AppendLine(requirementsText, text); HasRequirements = true; break;
                    case "ADD": additionalText = AppendLine(additionalText, text); break;
                    default:
                        // Lines with a non-numeric unknown tag are dropped. Number is taken as
                        // written, not from the line's position, so gaps and order come from the
                        // text.
                        if (int.TryParse(parts[0], out number))
                        {
                            ObjectiveData data = new ObjectiveData();
                            data.Number = number;
                            data.Text = text;
                            // Completed needs a third part whose value is non-zero: an expression
                            // worth 2 completes the objective, one worth 0 does not. The value is
                            // read only here, so a change shows only after the next Reinit.
                            data.Completed = parts.Length > 2 && Expression.Parse(parts[2]).Value != 0f;
                            objectiveDataList.Add(data);
                        }
                        break;
                }
            }

            briefingStartLabel.text = startText;
            briefingEndLabel.text = endText;
            missionInfoLabel.text = infoText;
            requirementsLabel.text = requirementsText;
            additionalInfoLabel.text = additionalText;

            for (int i = 0; i < objectiveDataList.Count; i++)
            {
                // AddChild instantiates the prefab under objectivesContainer; the spawned object
                // must carry an ObjectiveHudItem.
                ObjectiveHudItem item = NGUITools.AddChild(objectivesContainer, objectiveHudItemPrefab.gameObject).GetComponent<ObjectiveHudItem>();
                item.SetData(objectiveDataList[i]);
                // With lineHeight 24, item 0 sits at y 0, item 1 at -24 and item 2 at -48.
                item.transform.localPosition = new Vector3(0f, -lineHeight * i, 0f);
                objectiveHudItems.Add(item);
            }
        }

        /// <summary>
        /// The whole list: every part and every objective.
        /// </summary>
        public void ShowContents(bool show)
        {
            IngameGUIManager.SetActive(contents, show);
            // ShowMissionInfo activates contents whatever show is, so after ShowContents(false)
            // the container itself stays active while its parts are hidden.
            ShowMissionInfo(show);
            ShowRequirements(show && HasRequirements);
            ShowRequirementsText(show && HasRequirements);
            // The objectives header shows only if there is at least one objective.
            IngameGUIManager.SetActive(objectivesHeader, show && objectiveHudItems.Count > 0);
            foreach (ObjectiveHudItem item in objectiveHudItems)
            {
                IngameGUIManager.SetActive(item.gameObject, show);
            }
            ShowAdditionalInfoHeader(show);
            ShowAdditionalInfoText(show);
            // The briefing texts stay hidden here; only ShowBriefingStartText and
            // ShowBriefingEndText reveal them.
            ShowBriefingStartText(false);
            ShowBriefingEndText(false);
        }

        public void ShowMissionInfo(bool show)
        {
            IngameGUIManager.SetActive(contents, true);
            IngameGUIManager.SetActive(missionInfoLabel.gameObject, show);
        }

        public void ShowBriefingStartText(bool show)
        {
            IngameGUIManager.SetActive(briefingStartLabel.gameObject, show);
        }

        public void ShowBriefingEndText(bool show)
        {
            IngameGUIManager.SetActive(briefingEndLabel.gameObject, show);
        }

        public void ShowRequirements(bool show)
        {
            IngameGUIManager.SetActive(requirementsHeader, show);
        }

        public void ShowRequirementsText(bool show)
        {
            IngameGUIManager.SetActive(requirementsLabel.gameObject, show);
        }

        public void ShowObjectivesHeader()
        {
            IngameGUIManager.SetActive(objectivesHeader, true);
        }

        /// <summary>
        /// Reveals the objective at the (zero-based) position in the list.
        /// </summary>
        public void ShowObjective(int index)
        {
            // Indices outside the item list are ignored, so a reveal sequence may run past the
            // last objective.
            if (index >= 0 && index < objectiveHudItems.Count)
            {
                IngameGUIManager.SetActive(objectiveHudItems[index].gameObject, true);
            }
        }

        public void ShowAdditionalInfoHeader(bool show)
        {
            IngameGUIManager.SetActive(additionalInfoHeader, show);
        }

        public void ShowAdditionalInfoText(bool show)
        {
            IngameGUIManager.SetActive(additionalInfoLabel.gameObject, show);
        }

        /// <summary>
        /// Replaces every "{expression}" with the expression's value.
        /// </summary>
        private static string EvaluateText(string text)
        {
            int start = text.IndexOf('{');
            while (start >= 0)
            {
                // A '{' with no '}' after it ends the loop and stays in the text as it is.
                int end = text.IndexOf('}', start);
                if (end < 0)
                {
                    break;
                }
                float value = Expression.Parse(text.Substring(start + 1, end - start - 1)).Value;
                // The float is written in its default format, so a value of 3 turns "Kill {x}
                // aliens" into "Kill 3 aliens". The search then resumes at start, just where the
                // value was inserted.
                text = text.Substring(0, start) + value + text.Substring(end + 1);
                start = text.IndexOf('{', start);
            }
            return text;
        }

        private static string AppendLine(string text, string line)
        {
            // The first line is taken as is, so a block never begins with a newline.
            return string.IsNullOrEmpty(text) ? line : text + "\n" + line;
        }
    }
}
