using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Scales a HUD element with the screen: larger on retina-size screens, smaller on low
    /// resolutions, as designed otherwise. Disable it to place the element by hand.
    /// </summary>
    public class ScaleUI : MonoBehaviour
    {
        private const int RetinaMinWidth = 2560;
        private const int LowResMinHeight = 720;

        [SerializeField]
        private float retinaScale = 1.8f;

        [SerializeField]
        private float lowResScale = 0.9f;

        private Vector3 designScale;

        public static bool IsRetina()
        {
            return Screen.width >= RetinaMinWidth;
        }

        public static bool IsLowRes()
        {
            return Screen.height < LowResMinHeight;
        }

        private void Awake()
        {
            designScale = transform.localScale;
        }

        private void Update()
        {
            float factor = IsRetina() ? retinaScale : (IsLowRes() ? lowResScale : 1f);
            transform.localScale = designScale * factor;
        }
    }
}
