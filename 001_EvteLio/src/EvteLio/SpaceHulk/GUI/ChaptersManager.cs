using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// The space marine chapter the player fights as: its display title, and applying the chapter
    /// chosen in SystemSettings to the current world and the squad tokens on screen.
    /// </summary>
    public class ChaptersManager
    {
        private static ChaptersManager instance;

        public static ChaptersManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ChaptersManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Title of the chapter with the UnitChapter number, e.g. GAME_TEXT_CHAPTER_BLOODANGELS_TITLE.
        /// </summary>
        public static string GetChapterTitle(int chapter)
        {
            return Localizer.GetText("GAME_TEXT_CHAPTER_" + ((UnitChapter)chapter).ToString().ToUpperInvariant() + "_TITLE");
        }

        public void UpdateChapter()
        {
            if (WorldModel.IsInitialized)
            {
                WorldModel.Instance.Chapter = SystemSettings.Instance.Chapter;
            }
            foreach (SquadToken token in Object.FindObjectsOfType<SquadToken>())
            {
                token.SetChapter();
            }
        }
    }
}
