/*
 * Fills four switch bars with localized options each time the panel is enabled. The chosen options
 * are exposed as properties derived from each bar's current index, so the order in which options
 * are added defines what each index means.
 */
using System.Collections.Generic;
using EvteLio.SpaceHulk.Multiplayer;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class CreateCoopGamePanel : MonoBehaviour
    {
        [SerializeField]
        SwitchBar vsCoopSlider;
        [SerializeField]
        SwitchBar openFriendSlider;
        [SerializeField]
        SwitchBar chapterSlider;
        [SerializeField]
        SwitchBar revokeSlider;

        /// <summary>
        /// Both values feed ConvertRevokeTime for the option labels and are returned by
        /// RevokeTimeout. The slow one works out to 7200.
        /// </summary>
        public static readonly int FastRevokeTimeout = 5;
        public static readonly int SlowRevokeTimeout = 2 * 60 * 60;

        void OnEnable()
        {
            // Versus is added first, so index 0 on vsCoopSlider is what IsVS reads as true.
            List<string> opens = new List<string>();
            opens.Add(Localizer.GetText("MENU_LIST_MP_NEWGAME_VERSUS"));
            opens.Add(Localizer.GetText("MENU_LIST_MP_NEWGAME_COOP"));
            vsCoopSlider.SetOptions(opens.ToArray());
            List<string> vs = new List<string>();
            // Open is index 0, which IsOpen reads as true; friend is index 1.
            vs.Add(Localizer.GetText("MENU_LIST_MP_NEWGAME_OPEN"));
            vs.Add(Localizer.GetText("MENU_LIST_MP_NEWGAME_FRIEND"));
            openFriendSlider.SetOptions(vs.ToArray());

            var chapters = new List<string>();
            chapters.Add(Localizer.GetText("GAME_TEXT_CHAPTER_BLOODANGELS_TITLE"));
            // Space Wolves appears only when unlocked, so Chapter can return 1 only then.
            if (ChapterScreen.SpaceWolvesChapterUnlocked())
            {
                chapters.Add(Localizer.GetText("GAME_TEXT_CHAPTER_SPACEWOLVES_TITLE"));
            }
            chapterSlider.SetOptions(chapters.ToArray());

            var revokes = new List<string>();
            revokes.Add(LobbyManagerUtils.ConvertRevokeTime(FastRevokeTimeout));
            revokes.Add(LobbyManagerUtils.ConvertRevokeTime(SlowRevokeTimeout));
            revokeSlider.SetOptions(revokes.ToArray());
        }

        public bool IsOpen { 
            get { return openFriendSlider.GetCurrentIndex() == 0; } 
        }
        public bool IsVS
        {
            get { return vsCoopSlider.GetCurrentIndex() == 0; }
        }
        public int Chapter
        {
            get { return chapterSlider.GetCurrentIndex(); }
        }
        public int RevokeTimeout
        {
            // Index 0 maps to the fast timeout. Any other index gives the slow one.
            get { return revokeSlider.GetCurrentIndex() == 0 ? FastRevokeTimeout : SlowRevokeTimeout; }
        }
    }
}
