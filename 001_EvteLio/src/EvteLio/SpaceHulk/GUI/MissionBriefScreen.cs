/*
 * Shows one mission's briefing. SetMission fills the name, objectives and description labels and
 * loads the briefing pages, then SetPage(0) shows the first page and sets which page arrows are
 * visible. The private press handlers step through pages, launch the stored mission by its key, or
 * return to the previous screen state. SetMission must run before launching, because launching
 * reads the stored mission.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class MissionBriefScreen : MonoBehaviour
    {
        [SerializeField]
        private MenuButton squad1Button;
        [SerializeField]
        private MenuButton squad2Button;
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel descriptionLabel;
        [SerializeField]
        private UILabel objectivesLabel;
        [SerializeField]
        private MenuButton nextPageButton;
        [SerializeField]
        private MenuButton prevPageButton;
        [SerializeField]
        private GameObject storyMissionIcon;
        [SerializeField]
        private GameObject flashMissionIcon;
        private MissionData mission;
        List<string> pages = new List<string>();
        int currentPageIndex = 0;

        private void NextPage()
        {
            SetPage(currentPageIndex + 1);
        }

        private void PrevPage()
        {
            SetPage(currentPageIndex - 1);
        }

        /// <summary>
        /// Clamps the requested index into the page range, so stepping past either end stays on the
        /// first or last page. For example, with 3 pages, SetPage(5) shows page 2, hides the next
        /// arrow and shows the previous arrow. With no pages, both arrows are hidden and the label
        /// keeps its current text.
        /// </summary>
        private void SetPage(int page)
        {
            if (pages.Count == 0)
            {
                nextPageButton.gameObject.SetActive(false);
                prevPageButton.gameObject.SetActive(false);
                return;
            }

            currentPageIndex = page;
            currentPageIndex = Mathf.Clamp(currentPageIndex, 0, pages.Count - 1);

            nextPageButton.gameObject.SetActive((currentPageIndex == (pages.Count - 1)) == false);
            prevPageButton.gameObject.SetActive((currentPageIndex > 0));

            if (pages.Count == 0)
            {
                descriptionLabel.text = string.Empty;
                return;
            }

            descriptionLabel.text = pages[currentPageIndex];
        }

        private void SetObjectiveText(string text)
        {
            objectivesLabel.text = text;
        }
        
        public void SetMission(MissionData data)
        {
            mission = data;

            nameLabel.text = Localizer.GetText(data.NameKey);
            // This text stays visible only when the mission has no briefing pages; otherwise
            // SetPage(0) below replaces it with the first page.
            descriptionLabel.text = data.LocalizedDescription;

            pages = data.BriefingPages;

            SetObjectiveText(data.ObjectivesTextParsed);
            SetPage(0);
        }

        private void OnLauchPressed()
        {
            GameController.StartSingleGame(mission.MissionKey);
        }

        private void OnClosePressed()
        {
            GUIScreenManager.Instance.GotoPreviousState();
        }

        private void OnPrevPagePressed()
        {
            PrevPage();
        }

        private void OnNextPagePressed()
        {
            NextPage();
        }

        /// <summary>
        /// Shows exactly one of the two icons: the flash icon when the flag is set, the story icon
        /// otherwise.
        /// </summary>
        public void SetMissionIcons(bool isFlashMission)
        {
            if (isFlashMission)
            {
                storyMissionIcon.gameObject.SetActive(false);
                flashMissionIcon.gameObject.SetActive(true);
            }
            else
            {
                storyMissionIcon.gameObject.SetActive(true);
                flashMissionIcon.gameObject.SetActive(false);
            }
        }
    }
}
