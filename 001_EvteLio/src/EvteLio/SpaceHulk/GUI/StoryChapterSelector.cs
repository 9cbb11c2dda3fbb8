/*
 * Declares a GUIScreen subclass with a story label reference and fields for a current screen and a
 * selected button; it defines no methods.
 */
using UnityEngine;
using GarroTix.Achievements;
namespace EvteLio.SpaceHulk.GUI
{
    public class StoryChapterSelector : GUIScreen
    {

        #region Private fields

        [SerializeField]
        private UILabel storyLabel = null;

        private GUIScreen currentScreen;
        private MenuButton currentSelectedButton;	
        #endregion

       
    }
}
