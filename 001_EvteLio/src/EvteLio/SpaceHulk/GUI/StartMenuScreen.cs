/*
 * Declares a GUIScreen subclass that holds Inspector references to the chapter, game, load-game,
 * multiplayer, librarium and options screens and a quit button; it adds no behaviour beyond the
 * base class.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class StartMenuScreen : GUIScreen
    {
        #region Serialized Fields

        [SerializeField]
        private GUIScreen ChapterScreen = null;

        [SerializeField]
        private GUIScreen GameScreen = null;

        [SerializeField]
        private GUIScreen LoadGameScreen = null;            

        [SerializeField]
        private GUIScreen MultiplayerScreen = null;

        [SerializeField]
        private GUIScreen LibrariumScreen = null;

        [SerializeField]
        private GUIScreen OptionsScreen = null;

        [SerializeField]
        private MenuButton QuitButton = null;

        #endregion
    }
}
