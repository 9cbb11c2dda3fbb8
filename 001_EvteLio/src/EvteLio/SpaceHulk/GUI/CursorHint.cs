/*
 * A tooltip that follows the mouse: SetText with text shows the panel and enables the component,
 * and with null or empty text hides both; while enabled, Unity's frame callbacks keep moving it to
 * the mouse position plus a fixed offset.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class CursorHint : MonoBehaviour
    {
        [SerializeField] private UILabel uiLabel;
        [SerializeField] private UIPanel uiPanel;
        [SerializeField] private Vector3 offset;
        [SerializeField] private UIRoot root;

        public static CursorHint Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            uiPanel.enabled = false;
            enabled = false;
        }

        public void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                uiPanel.enabled = false;
                enabled = false;
                return;
            }
            uiPanel.enabled = true;
            enabled = true;
            uiLabel.text = text;
        }

        private void FixedUpdate()
        {
            // Mouse position is in screen pixels, so pixelSizeAdjustment scales it into the UI
            // root's units before the offset is added.
            transform.localPosition = Input.mousePosition*root.pixelSizeAdjustment + offset;
        }

        private void LateUpdate()
        {
            transform.localPosition = Input.mousePosition*root.pixelSizeAdjustment + offset;
        }

        private void Update()
        {
            transform.localPosition = Input.mousePosition*root.pixelSizeAdjustment + offset;
        }

        protected void OnDestroy()
        {
            Instance = null;
        }
    }
}
