using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// The menu's hint line. HideHint clears it when the pointer leaves a button.
    /// </summary>
    public class HintText : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        private static HintText instance;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        public static void HideHint()
        {
            if (instance != null)
            {
                instance.label.text = string.Empty;
            }
        }
    }
}
