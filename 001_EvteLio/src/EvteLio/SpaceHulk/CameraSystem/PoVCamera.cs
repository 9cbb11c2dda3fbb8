/*
 * Drives a point-of-view camera that rides a chosen unit's camera anchor. It shows a name label, a
 * scrolling random-text label and blood splatter effects placed in front of the lens. Setting
 * TargetUnit picks the anchor and turns the component on or off from the system setting; through
 * OnEnable and OnDisable, that switches the camera and its GUI panel and buttons. LateUpdate then
 * copies the anchor pose each frame and switches the component off once the anchor is gone. Awake
 * publishes the single Instance that OnDestroy clears, and every spawned splatter is tracked so
 * that retargeting or destruction removes it.
 */
using System;
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.CameraSystem
{
    public class POVCamera : MonoBehaviour
    {
        #region fields

        /// <summary>
        /// Five of these 34 characters are newlines, so roughly one pick in seven starts a new line
        /// in the label.
        /// </summary>
        private const string validRandomChars = " ,.-_*$§#&+?xzwqpgc1234567890\n\n\n\n\n";
        private readonly System.Random ran = new System.Random();

        [SerializeField]
        private TextMesh nameLabel;
        [SerializeField]
        private TextMesh gibberishLabel;
        [SerializeField]
        private Transform bloodFXCameraPosition;
        [SerializeField]
        private GameObject cameraBloodFXPrefab;
        private GameObject povGUIPanel;
        private GameObject povButtonPanel;
        private GameObject togglePovButton;
        private Transform targetTransform;
        private SHUnit targetUnit;
        private bool showPOV = false;
        public LayerMask cullingMaskNormalVision;
        public LayerMask cullingMaskSecondVision;

        /// <summary>
        /// Splatters spawned by AddBloodSplatters, destroyed and cleared whenever the target
        /// changes and on destroy.
        /// </summary>
        private List<GameObject> activeBloodSplatters = new List<GameObject>();

        /// <summary>
        /// Time.time after which Update appends the next random character.
        /// </summary>
        private float nextCharTime;

        #endregion

        #region props

        public SHUnit TargetUnit
        {
            get { return targetUnit; }

            set
            {
                targetUnit = value;
                // The anchor comes from the unit's UnitManager; with no manager it becomes null,
                // and the next LateUpdate turns the component off.
                var unitMan = UnitManager.GetInstance(value);
                targetTransform = unitMan != null ? unitMan.POVCamera : null;
                // Changing enabled fires OnEnable or OnDisable, which turn the camera and GUI on
                // or off to match the setting.
                enabled = SystemSettings.Instance.POVCamera;
                nameLabel.text = targetUnit.Name;
                gibberishLabel.text = "Init..\n";

                // Splatters from the previous target are removed so they don't carry over into the
                // new unit's view.
                foreach (var gameObj in activeBloodSplatters)
                {
                    DestroyImmediate(gameObj);
                }

                activeBloodSplatters.Clear();
            }
        }

        #endregion

        #region public methods

        public void ShowButtons(bool isVisible)
        {
            this.povButtonPanel.SetActive(isVisible);
            this.togglePovButton.SetActive(isVisible);
        }

        public static POVCamera Instance { get; private set; }

        /// <summary>
        /// Each Show method spawns one splatter with its own amount: 25 here, 70 for a terminator
        /// melee death and 10 for a short-range kill.
        /// </summary>
        public void ShowMeleeKill()
        {
            AddBloodSplatters(25);
        }

        public void ShowTerminatorMeleeDeath()
        {
            AddBloodSplatters(70);
        }

        public void ShowShortRangeKill()
        {
            AddBloodSplatters(10);
        }
        #endregion

        #region unity methods

        private void Awake()
        {
            // Set first so other code can reach this camera through Instance; OnDestroy sets it
            // back to null.
            POVCamera.Instance = this;
            // Stays off until TargetUnit is set.
            this.enabled = false;
            this.showPOV = false;
            this.nameLabel.text = string.Empty;
            this.gibberishLabel.text = string.Empty;
            // Found by full hierarchy path; if the GUI is missing these stay null, and OnEnable
            // and OnDisable then skip the panel and button changes.
            povGUIPanel = GameObject.Find("GUI 2D/Camera/AllFactions/TopRight/POVCamera");
            povButtonPanel = GameObject.Find("GUI 2D/Camera/AllFactions/TopRight/CameraButtons");
            togglePovButton = GameObject.Find("GUI 2D/Camera/AllFactions/TopRight/toggleCamButton");
        }

        private void OnEnable()
        {
            this.camera.enabled = true;

            if (povGUIPanel != null)
            {
                this.showPOV = true;
                IngameGUIManager.SetActive(povGUIPanel, true);
                ShowButtons(true);
            }
        }

        private void OnDisable()
        {
            this.camera.enabled = false;

            if (povGUIPanel != null)
            {
                this.showPOV = false;
                IngameGUIManager.SetActive(povGUIPanel, false);
                ShowButtons(false);
            }
        }

        private void Update()
        {
            // Appends one random character after a random delay of 0.1 to 1 second; e.g. at
            // Time.time 10 with a draw of 0.4, the next one comes at 10.4.
            if (nextCharTime < Time.time)
            {
                gibberishLabel.text += RandomChar();
                nextCharTime = Time.time + UnityEngine.Random.Range(0.1f, 1f);

                // Once past 40 characters the label is emptied and starts filling again.
                if (gibberishLabel.text.Length > 40)
                {
                    gibberishLabel.text = string.Empty;
                }
            }
        }

        private void LateUpdate()
        {
            // Turns itself off when the anchor is null or destroyed, which through OnDisable also
            // hides the camera and GUI.
            if (targetTransform == null || this.transform == null)
            {
                this.enabled = false;
                return;
            }

            // Copies world position and rotation every frame after the other updates, so the view
            // stays locked to the anchor.
            this.transform.position = targetTransform.position;
            this.transform.rotation = targetTransform.rotation;
        }

        /// <summary>
        /// NormalVision and SecondVision are opposites: each picks its culling mask, enables its
        /// own set of image effects, disables the other set, and chooses deferred or forward
        /// rendering.
        /// </summary>
        private void NormalVision()
        {
            this.camera.cullingMask = this.cullingMaskNormalVision;
            this.GetComponent<ColorCorrectionEffect>().enabled = true;
            this.GetComponent<ColorCorrectionCurves>().enabled = true;
            this.GetComponent<Blur>().enabled = false;
            this.GetComponent<CC_RadialBlur>().enabled = false;
            this.GetComponent<CC_GradientRamp>().enabled = false;
            this.camera.renderingPath = RenderingPath.DeferredLighting;
        }

        private void SecondVision()
        {
            this.camera.cullingMask = this.cullingMaskSecondVision;
            this.GetComponent<ColorCorrectionEffect>().enabled = false;
            this.GetComponent<ColorCorrectionCurves>().enabled = false;
            this.GetComponent<Blur>().enabled = true;
            this.GetComponent<CC_RadialBlur>().enabled = true;
            this.GetComponent<CC_GradientRamp>().enabled = true;
            this.camera.renderingPath = RenderingPath.Forward;
        }

        /// <summary>
        /// Shows or hides the camera image and button panel without changing enabled, so Update and
        /// LateUpdate keep running while it is hidden.
        /// </summary>
        private void ToggleCam()
        {
            showPOV = !this.showPOV;
            if (showPOV == true)
            {
                this.camera.enabled = true;
                povGUIPanel.transform.FindChild("POV").gameObject.SetActive(true);
                povButtonPanel.SetActive(true);
            }
            else
            {
                this.camera.enabled = false;
                povGUIPanel.transform.FindChild("POV").gameObject.SetActive(false);
                povButtonPanel.SetActive(false);
            }
        }

        /// <summary>
        /// NormalSize and DoubleSize scale the POV child to 1 or 1.5, and the larger view moves the
        /// panel 180 units further left.
        /// </summary>
        private void NormalSize()
        {
            povGUIPanel.transform.localPosition = new Vector3(-410, -200, 0);
            povGUIPanel.transform.FindChild("POV").localScale = Vector3.one;
        }

        private void DoubleSize()
        {
            povGUIPanel.transform.localPosition = new Vector3(-590, -200, 0);
            povGUIPanel.transform.FindChild("POV").localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }

        protected void OnDestroy()
        {
            foreach (var gameObj in activeBloodSplatters)
            {
                DestroyImmediate(gameObj);
            }

            activeBloodSplatters.Clear();

            POVCamera.Instance = null;
        }

        #endregion

        #region privates

        private string RandomChar()
        {
            // Random.Next(n) returns 0 to n-1, so the index always lies inside the string.
            return validRandomChars[ran.Next(validRandomChars.Length)].ToString();
        }

        private void AddBloodSplatters(int bloodAmount)
        {
            // Each splatter is parented to bloodFXCameraPosition with zero local offset and
            // rotation, so it sits exactly on that transform and follows it.
            GameObject splatter = Instantiate(this.cameraBloodFXPrefab) as GameObject;
            splatter.transform.parent = this.bloodFXCameraPosition;
            splatter.transform.localPosition = Vector3.zero;
            splatter.transform.localRotation = Quaternion.identity;
            // The prefab must carry POV_BloodSettings, which receives the amount.
            splatter.GetComponent<POV_BloodSettings>().bloodAmount = bloodAmount;
            activeBloodSplatters.Add(splatter);
        }

        #endregion
    }
}
