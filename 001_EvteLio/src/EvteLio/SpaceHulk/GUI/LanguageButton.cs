using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Button of a one-of-many choice (languages, chapters). The button of the current choice is
    /// marked with its highlight sprite and the selected label colour. InvertFontColors is for
    /// buttons on a bright highlight: the marked button gets a black label instead. A click calls
    /// onClicked with this button as sender.
    /// </summary>
    public class LanguageButton : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        [SerializeField]
        private UISprite highlight;

        [SerializeField]
        private ForwardEvent onClicked = new ForwardEvent();

        private bool isActiveLanguage;
        private bool invertFontColors;

        public bool IsActiveLanguage
        {
            get { return isActiveLanguage; }
            set
            {
                isActiveLanguage = value;
                UpdateLook();
            }
        }

        public bool InvertFontColors
        {
            get { return invertFontColors; }
            set
            {
                invertFontColors = value;
                UpdateLook();
            }
        }

        private void UpdateLook()
        {
            if (highlight != null)
            {
                highlight.enabled = isActiveLanguage;
            }
            if (label != null)
            {
                if (!isActiveLanguage)
                {
                    label.color = MainMenuController.ColorButtonLabelNormal;
                }
                else
                {
                    label.color = invertFontColors ? Color.black : MainMenuController.ColorButtonLabelSelected;
                }
            }
        }

        private void OnClick()
        {
            if (GUIAudio.Instance != null)
            {
                NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
            }
            onClicked.Execute(this);
        }
    }
}
