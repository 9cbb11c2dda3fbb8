/*
 * Floats a hit-chance overlay over a world point. Show fills the labels and life icons and stores
 * the point, and Update then keeps the panel at that point's screen position while the panel is
 * fully visible. Zoom changes rescale the icon container and move the labels proportionally to
 * their starting offsets. Awake reads the IngameGUIManager and CameraManager instances, so both
 * must exist before this object wakes.
 */
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class EnemyTargetOverlay : MonoBehaviour
    {
        [SerializeField] private UILabel chanceToHitLabel;
        [SerializeField] private UILabel attackTypeLabel;
        [SerializeField] private UILabel calculationLabel;
        [SerializeField] private GameObject spriteContainer;
        [SerializeField] private List<GameObject> lifeSprites;

        private UIPanel panel;
        private float lastZoom;
        private Camera mainCam;
        private UIRoot uiRoot;
        private Vector3 worldSpacePosition;
        private Vector3 hitLabelStartLocalPosition;
        private Vector3 attackTypeStartLocalPosition;
        private Vector3 calculationStartLocalPosition;

        private void Awake()
        {
            uiRoot = IngameGUIManager.Instance.UIRoot;
            mainCam = CameraManager.Instance.OverviewCamera.Camera;
            panel = GetComponent<UIPanel>();

            hitLabelStartLocalPosition = chanceToHitLabel.transform.localPosition;
            attackTypeStartLocalPosition = attackTypeLabel.transform.localPosition;
            calculationStartLocalPosition = calculationLabel.transform.localPosition;

            Hide();
        }

        private void Update()
        {
            // Tracking is skipped while the panel is hidden; Hide only zeroes alpha, so the stored
            // world point stays set.
            if (panel.alpha != 1f)
                return;

            Vector3 screenSpacePosition = mainCam.WorldToScreenPoint(worldSpacePosition);
            // Depth is fixed at 50, and the pixel position is scaled by the root's
            // pixelSizeAdjustment to give the local position.
            screenSpacePosition.z = 50f;
            transform.localPosition = screenSpacePosition * uiRoot.pixelSizeAdjustment;

            float dist = CameraManager.Instance.OverviewCamera.CurrentZoomDist;
            if (dist != lastZoom)
            {
                // Scale grows with zoom distance: with minZoom 20 and maxZoom 5, a distance of 15
                // gives 15 / 15 + 0.4 = 1.4.
                float scale = dist / (CameraManager.Instance.OverviewCamera.minZoom - CameraManager.Instance.OverviewCamera.maxZoom) + 0.4f;
                spriteContainer.transform.localScale = new Vector3(scale, scale, scale);
                chanceToHitLabel.transform.localPosition = hitLabelStartLocalPosition * scale;
                attackTypeLabel.transform.localPosition = attackTypeStartLocalPosition * scale;
                calculationLabel.transform.localPosition = calculationStartLocalPosition * scale;
                lastZoom = dist;
            }
        }

        public void Show(Vector3 worldPosition, string attackType, string chanceToHit, string calculation, int life)
        {
            panel.alpha = 1f;
            attackTypeLabel.text = attackType;
            chanceToHitLabel.text = chanceToHit;
            calculationLabel.text = calculation;
            int lifeIndex = 0;
            // Enables the first life sprites in list order, so life 2 shows two and a life of 0 or
            // less shows none.
            foreach (GameObject sprite in lifeSprites)
            {
                lifeIndex++;
                sprite.SetActive(lifeIndex <= life ? true : false);
            }
            worldSpacePosition = worldPosition;
            // Resetting lastZoom makes the next Update rescale, and calling Update here places the
            // overlay in the same frame instead of waiting for the next one.
            lastZoom = -1;
            Update();
        }

        public void Hide()
        {
            panel.alpha = 0f;
        }
    }
}
