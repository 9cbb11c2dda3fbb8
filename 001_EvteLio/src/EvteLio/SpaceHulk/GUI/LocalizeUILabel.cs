using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Fills the label on the same GameObject with the text of localizationKey whenever it is
    /// enabled, so it follows a language change; Invalidate applies a new key at once.
    /// </summary>
    public class LocalizeUILabel : MonoBehaviour
    {
        public string localizationKey;

        private void OnEnable()
        {
            Invalidate();
        }

        public void Invalidate()
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null && !string.IsNullOrEmpty(localizationKey))
            {
                label.text = Localizer.GetText(localizationKey);
            }
        }
    }
}
