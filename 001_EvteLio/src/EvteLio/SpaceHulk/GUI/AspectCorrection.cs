/*
 * Moves the object it sits on along its local z axis by an amount chosen from the screen's
 * width-to-height ratio. The ratio is clamped to the serialized minAspect..maxAspect range, turned
 * into a blend factor and used to interpolate between minCorrection and maxCorrection. It runs in
 * Awake and then from OnGUI. In play mode the first OnGUI also disables the component, while in
 * the editor it keeps reapplying. Instance points at the most recent object to reach Start and is
 * cleared on destroy.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Moves the NGUI camera closer or further away based on the current resolution
    /// helps with different resolution aspect ratios support
    /// </summary>
    [ExecuteInEditMode]
    public class AspectCorrection : MonoBehaviour
    {
        #region Public Fileds

        /// <summary>
        /// Raw, unclamped ratio from the last run, unlike aspect, which holds the clamped value.
        /// </summary>
        public float screenAspect;

        public static AspectCorrection Instance { get; private set; }

        #endregion

        #region UI parameter fileds

        [SerializeField]
        private float aspect;

        [SerializeField]
        private float minAspect;

        [SerializeField]
        private float maxAspect;

        [SerializeField]
        private float minCorrection;

        [SerializeField]
        private float maxCorrection;

        #endregion

        #region Unity Functions

        private void Start()
        {
            Instance = this;
        }

        private void Awake()
        {
            this.ApplyAspectCorrection();
        }

        #endregion

        public void ApplyAspectCorrection()
        {
            // Once OnGUI has disabled the component in play mode, calls made through Instance
            // return here without doing anything.
            if (!this.enabled)
            {
                return;
            }

            this.screenAspect = this.aspect = (float)Screen.width / (float)Screen.height;

            if (this.aspect < this.minAspect)
            {
                this.aspect = this.minAspect;
            }

            if (this.aspect > this.maxAspect)
            {
                this.aspect = this.maxAspect;
            }

            var lerpAmount = (this.aspect - this.minAspect) / this.maxAspect;

            var position = this.transform.localPosition;

            position.z = Mathf.Lerp(this.minCorrection, this.maxCorrection, lerpAmount);

            this.transform.localPosition = position;
        }

        #region Unity Functions

        private void OnGUI()
        {
            this.ApplyAspectCorrection();
            if (Application.isPlaying)
            {
                this.enabled = false;
            }
        }
            
        protected void OnDestroy()
        {
            Instance = null;
        }

        #endregion Unity Functions
    }
}
