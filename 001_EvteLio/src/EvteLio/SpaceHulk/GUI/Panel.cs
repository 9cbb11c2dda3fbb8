/*
 * A base for GUI panels: Unity's Awake and Start are routed to the virtual hooks OnAwake and
 * OnStart. Start caches the UIPanel before OnStart, so subclasses can use it, and gathers the
 * child colliders after OnStart, so colliders created there are included. It then computes a
 * padded screen-space bounding box for ContainsPoint. Active switches the collected colliders, and
 * LateUpdate copies the global panel alpha every frame unless fading is turned off.
 */
using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class Panel : MonoBehaviour
    {
        private Collider[] colliders;
        private Bounds boundingBox;

        private bool _active = true;

        public Panel()
        {
        }

        [SerializeField]
        private bool _fadeWithGlobalAlpha = true;

        protected UIPanel uiPanel
        {
            get;
            set;
        }

        void Awake()
        {
            OnAwake();
        }


        protected virtual void OnAwake()
        {
        }

        void Start()
        {
            uiPanel = GetComponent<UIPanel>();

            OnStart();

            colliders = GetComponentsInChildren<Collider>();

            UpdateBounds();
        }

        protected virtual void OnStart()
        {
        }

        private void ToggleAllColliders(bool enable)
        {
            // When Active is set before Start, only the flag is stored, because the colliders are
            // not gathered yet.
            if (colliders == null)
                return;

            foreach (var collider in colliders)
                collider.enabled = enable;
        }

        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;

                ToggleAllColliders(value);
            }
        }

        public void UpdateBounds()
        {
            // Widget bounds relative to this transform are shifted by its own and its parent's
            // local position plus half the screen, using integer halves. Example: on 1024×768 with
            // both positions at zero, a center of (0,0) becomes (512,384).
            boundingBox = NGUIMath.CalculateRelativeWidgetBounds(transform);

            Vector3 center = boundingBox.center;
            center.y += transform.localPosition.y;
            center.x += transform.localPosition.x;
            center.y += transform.parent.localPosition.y;
            center.x += transform.parent.localPosition.x;
            center.y += Screen.height / 2;
            center.x += Screen.width / 2;
            center.z = 0;
            boundingBox.center = center;

            Vector3 boundingBoxSize = boundingBox.size;
            // Each side gets 5 units of slack. z is set to 10 around center z 0, so a point with z
            // 0 still falls inside.
            boundingBoxSize.x += 10;
            boundingBoxSize.y += 10;
            boundingBoxSize.z = 10;
            boundingBox.size = boundingBoxSize;
        }

        public bool FadeWithGlobalPanelAlpha
        {
            get { return _fadeWithGlobalAlpha; }
            set { _fadeWithGlobalAlpha = value; }
        }

        public bool ContainsPoint(Vector3 point)
        {
            return boundingBox.Contains(point);
        }

        void OnEnable()
        {
            // The component's enabled state and the GameObject's active state are kept in step,
            // and OnDisable mirrors this; the bounds are recomputed because the panel may have
            // moved while hidden.
            if (!gameObject.activeSelf)
                gameObject.SetActive(true);

            UpdateBounds();
        }

        void OnDisable()
        {
            if (gameObject.activeSelf)
                gameObject.SetActive(false);
        }

        void LateUpdate()
        {
            // uiPanel is set in Start, so this depends on a UIPanel component being on the same
            // object.
            if (_fadeWithGlobalAlpha)
                uiPanel.alpha = GUIGlobalColorManager.Instance.PanelAlpha;

        }
    }

}
