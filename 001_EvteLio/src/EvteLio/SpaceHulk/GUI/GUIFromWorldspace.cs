/*
 * Keeps a sprite and label pinned over a world transform on screen. The static factories clone a
 * prefab under the bottom-left anchor and set the tracked transform; Start fetches the overview
 * camera, panel and UI root, and each LateUpdate projects the transform through that camera and
 * scales by zoom. The panel is hidden while the camera or GUI is inactive, the point lies over 20
 * pixels off screen, or a key-gated P2P label is not requested, and the object destroys itself
 * once its transform is gone.
 */
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Represents an image and/or label, which tracks an attached 
    /// worldspace position on the screen.
    /// </summary>
    public class GUIFromWorldspace : MonoBehaviour
    {
        public Transform WorldSpacePosition;

        public UISprite sprite;

        public UILabel label;
        
        private UIPanel panel;

        private Camera mainCam;
        private UIRoot uiRoot;

        public bool ShowOnlyIfKeyPressed;

        /// <summary>
        /// Starts at -1 so the first visible frame computes a scale, unless the zoom distance is
        /// exactly -1.
        /// </summary>
        private float lastZoom = -1.0f;

        /// <summary>
        /// Sets up camera and panel references.
        /// </summary>
        void Start()
        {
            mainCam = CameraManager.Instance.OverviewCamera.Camera;
            panel = GetComponent<UIPanel>();
            uiRoot = IngameGUIManager.Instance.UIRoot;
        }
        
        /// <summary>
        /// Destroys the object.
        /// </summary>
        public void Remove()
        {
            if (gameObject != null)
            {
                NGUITools.Destroy(gameObject);
            }
        }
        
        /// <summary>
        /// Gets or sets the Labels and Sprites position.
        /// </summary>
        public Vector3 Offset
        {
            // Reads only the sprite's position; the setter moves label and sprite together.
            get { return sprite.transform.localPosition; }
            set { label.transform.localPosition = sprite.transform.localPosition = value; }
        }
        
        /// <summary>
        /// Updates the panels position every frame, to track  it's worldspace position.
        /// </summary>
        protected virtual void LateUpdate()
        {
            // A destroyed tracked transform compares equal to null in Unity, so the marker removes
            // itself instead of tracking.
            if (WorldSpacePosition == null)
            {
                Remove();
                return;
            }
            if (CameraManager.Instance.OverviewCamera.IsActive && IngameGUIManager.Instance.IsVisible)
            {
                var zoomDist = CameraManager.Instance.OverviewCamera.CurrentZoomDist;
                if (zoomDist != lastZoom)
                {
                    // Scale grows linearly with zoom distance over the zoom range, plus 0.4; with
                    // a range of 20, a distance of 20 gives 1.4 and a distance of 10 gives 0.9.
                    var cameraZoom = zoomDist/(CameraManager.Instance.OverviewCamera.minZoom-CameraManager.Instance.OverviewCamera.maxZoom) + 0.4f;
                    gameObject.transform.localScale = new Vector3(cameraZoom, cameraZoom, cameraZoom);
                    lastZoom = zoomDist;
                }

                panel.enabled = true;
            }
            else
            {
                panel.enabled = false;
                return;
            }

            // only shown, when space is pressed
            if (SHModel.Instance != null && SHModel.Instance.CurrentGameType == GameType.P2P)
                if (ShowOnlyIfKeyPressed)
                    if (!IngameGUIManager.Instance.GUIFromWorldspaceHidden)
                    {
                        // In P2P games such labels stay hidden unless the GUI manager's
                        // GUIFromWorldspaceHidden flag is true.
                        panel.enabled = false;
                        return;
                    }
                        


            var screenPosition = mainCam.WorldToScreenPoint(WorldSpacePosition.position);
            // The 20 pixel margin keeps markers whose point is just past the screen edge visible.
            if (screenPosition.x < -20 || screenPosition.x > Screen.width + 20)
            {
                panel.enabled = false;
                return;
            }
            if (screenPosition.y < -20 || screenPosition.y > Screen.height + 20)
            {
                panel.enabled = false;
                return;
            }
            panel.enabled = true;

            screenPosition.z = 50;

            // Screen coordinates start at the bottom left, matching the anchor the factories
            // parent these objects to, so scaling by pixelSizeAdjustment converts them to local UI
            // units.
            transform.localPosition = screenPosition*uiRoot.pixelSizeAdjustment;
        }
        
        /// <summary>
        /// Gets or sets the image to be shown.
        /// </summary>
        public virtual string Sprite
        {
            get
            {
                return sprite.spriteName;
            }
            set
            {
                // Only the exact empty string hides the sprite; null takes the other branch and is
                // assigned as the sprite name.
                if (value == string.Empty)
                {
                    sprite.enabled = false;
                }
                else
                {
                    // The sprite is shown only while this component is enabled, and is resized to
                    // its pixel-perfect size.
                    sprite.enabled = enabled;
                    sprite.spriteName = value;
                    NGUITools.MakePixelPerfect(sprite.transform);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text to be shown.
        /// </summary>
        public virtual string Text
        {
            get { return label.text; }
            set
            {
                if (value == string.Empty)
                {
                    label.enabled = false;
                }
                else
                {
                    label.enabled = enabled;
                    label.text = value;
                }
            }
        }

        /// <summary>
        /// Instantiates a new GUIFromWorldspace for a given worldspace transform.
        /// </summary>
        public static GUIFromWorldspace InstatiateSelf(Transform worldSpacePosition)
        {
            // The prefab needs a GUIFromWorldspace component, otherwise GetComponent returns null
            // and the next line throws.
            var make = NGUITools.AddChild(IngameGUIManager.Instance.BottomLeftAnchor, IngameGUIManager.Instance.worldPositionPrefab);

            var guiWorld = make.GetComponent<GUIFromWorldspace>();
            guiWorld.WorldSpacePosition = worldSpacePosition;

            return guiWorld;
        }

        /// <summary>
        /// Instantiates a new GUIFromWorldspaceCost for a given worldspace transform.
        /// </summary>
        public static GUIFromWorldspaceCost InstatiateCost(Transform worldSpacePosition)
        {
            var make = NGUITools.AddChild(IngameGUIManager.Instance.BottomLeftAnchor,
                                          IngameGUIManager.Instance.tileCostPrefab);

            var guiWorld = make.GetComponent<GUIFromWorldspaceCost>();
            guiWorld.WorldSpacePosition = worldSpacePosition;

            return guiWorld;
        }
    }
}
