/*
 * Fills the name, class, rank, level, chapter and experience widgets of a unit header from a
 * GeneratedUnit. It refreshes when SetTerminator is called, and also whenever GameScreen raises
 * OnTerminatorInfoChanged, if a GameScreen instance exists when Awake runs. Rank, chapter and XP
 * widgets are optional and are skipped when not assigned.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class UnitNameScreen : MonoBehaviour
    {
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel classLabel;
        [SerializeField]
        private UILabel rankLabel;
        [SerializeField]
        private UILabel chapterLabel;
        [SerializeField]
        private UISprite classSprite;
        [SerializeField]
        private UILabel levelLabel;
        [SerializeField]
        private UISprite chapterSprite;
        [SerializeField]
        private UISlider xpSlider;

        GeneratedUnit Terminator;

        /// <summary>
        /// Subscribes only if GameScreen.Instance already exists at Awake, so an instance created
        /// later will not drive updates.
        /// </summary>
        private void Awake()
        {
            if (GameScreen.Instance != null)
            {
                GameScreen.Instance.OnTerminatorInfoChanged += UpdateStats;
            }
        }

        private void UpdateStats(GeneratedUnit unit)
        {
            UpdateName(unit);
            classLabel.text = PlayerUnit.GetTerminatorClassLocalizedText(unit.PlayerUnit.ClassID);
            classSprite.spriteName = PlayerUnit.GetTerminatorClassSprite(unit.PlayerUnit.ClassID, false);
            // Tints the class sprite with the class colour after the sprite name is set.
            GameConstants.SetClassColor(unit.PlayerUnit.ClassID, classSprite);
            if (rankLabel != null)
                rankLabel.text = PlayerUnit.GetTerminatorRankLocalizedText(unit.Rank);
            levelLabel.text = PlayerUnit.GetTerminatorLevelText(unit.Level);
            if (chapterLabel != null)
                chapterLabel.text = "" + WorldModel.Instance.Chapter;
            if (xpSlider != null)
            {
                xpSlider.value = unit.ExperiencePercent;
                // At maximum level the bar is emptied and its label replaced with the localized
                // maximum text, overriding the percent set just above.
                if (unit.AtMaxLevel)
                {
                    xpSlider.value = 0;
                    xpSlider.label.text = Localizer.GetText("MENU_TEXT_STATSPANEL_MAXIMUM");
                }
            }
        }

        private void UpdateName(GeneratedUnit unit)
        {
            nameLabel.text = unit.NameFull;
        }

        private void UpdateStats()
        {
            UpdateName(Terminator);
        }

        /// <summary>
        /// Stores the unit and immediately fills every widget from it.
        /// </summary>
        public void SetTerminator(GeneratedUnit unit)
        {
            Terminator = unit;
            UpdateStats(unit);
        }
    }
}
