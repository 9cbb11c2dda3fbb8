using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Sets the text of the MenuButton on the same GameObject from textKey whenever it is
    /// enabled; buttons whose text is set by code switch it off. Invalidate applies a new key at
    /// once.
    /// </summary>
    public class LocalizeMenuButton : MonoBehaviour
    {
        public string textKey;

        private void OnEnable()
        {
            Invalidate();
        }

        public void Invalidate()
        {
            MenuButton button = GetComponent<MenuButton>();
            if (button != null && !string.IsNullOrEmpty(textKey))
            {
                button.Text = Localizer.GetText(textKey);
            }
        }
    }
}
