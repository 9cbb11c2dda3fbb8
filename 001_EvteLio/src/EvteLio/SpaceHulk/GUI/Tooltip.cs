using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// The HUD's tooltip: one scene object that Show places at a button's hint anchor with a text
    /// and an optional longer text below it. Without a tooltip object in the scene nothing is
    /// shown.
    /// </summary>
    public class Tooltip : MonoBehaviour
    {
        [SerializeField]
        private UILabel textLabel;

        [SerializeField]
        private UILabel expandedTextLabel;

        private static Tooltip instance;

        private void Awake()
        {
            instance = this;
            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public static void Show(string text, string expandedText, Transform anchor)
        {
            if (instance == null || string.IsNullOrEmpty(text))
            {
                Hide();
                return;
            }
            instance.textLabel.text = text;
            if (instance.expandedTextLabel != null)
            {
                instance.expandedTextLabel.text = expandedText;
                instance.expandedTextLabel.enabled = !string.IsNullOrEmpty(expandedText);
            }
            if (anchor != null)
            {
                instance.transform.position = anchor.position;
            }
            instance.gameObject.SetActive(true);
        }

        public static void Hide()
        {
            if (instance != null)
            {
                instance.gameObject.SetActive(false);
            }
        }
    }
}
