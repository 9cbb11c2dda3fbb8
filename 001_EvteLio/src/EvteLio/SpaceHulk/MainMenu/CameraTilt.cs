/*
 * Tilts a target object's rotation around a stored base rotation to follow the mouse, capped at 12
 * degrees on x and 22 on y. PositionReset must run first to capture that base. Update then
 * rebuilds the whole rotation every frame from the current pointer position rather than adding up
 * changes.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.MainMenu
{
    public class CameraTilt : MonoBehaviour
    {
        [SerializeField] private GameObject targetGameObject;

        [SerializeField] private float maxTiltAngleX = 300f;

        [SerializeField] private float maxTiltAngleY = 300f;
        
        private Vector3 originalBackgroundRotation;

        private readonly bool disableTiltInStandalone = false;
        
        private bool isInitialized;
        
        private readonly bool inversedY = true;
        
        private float xTiltOld;

        private float yTiltOld;

        /// <summary>
        /// Stores the target's current rotation as the base; call it again after the rotation has
        /// changed. Until it runs the base is all zeros.
        /// </summary>
        public void PositionReset()
        {
            this.originalBackgroundRotation = this.targetGameObject.transform.rotation.eulerAngles;
            this.isInitialized = true;
        }

        private void Update()
        {
            if (this.disableTiltInStandalone)
            {
                return;
            }

            float x = Mathf.Clamp(Input.mousePosition.x, 0, Screen.width);
            float y = Mathf.Clamp(Input.mousePosition.y, 0, Screen.height);
            // Screen.width / 2 is integer division. With a width of 1920 and the mouse at x 480
            // this gives (960 - 480) / 1920 = 0.25. The clamped pointer keeps x_pos within
            // -0.5..0.5.
            float x_pos = (((Screen.width / 2) - x) / Screen.width);
            float y_pos;
            if (this.inversedY)
            {
                // inversedY is a readonly true, so this branch runs: on a screen 1080 high, y 0
                // gives 0.5 and y 1080 gives 1.5.
                y_pos = (((Screen.height / 2) + y) / Screen.height);
            }
            else
            {
                y_pos = (((Screen.height / 2) - y) / Screen.height);
            }

            Vector3 pan = new Vector3();
            // With the default 300, an x_pos of 0.25 adds 0.75 degrees to y, and the vertical term
            // adds 1.5 to 4.5 degrees to x.
            pan.x = this.originalBackgroundRotation.x + (this.maxTiltAngleX * y_pos / 100);
            pan.y = this.originalBackgroundRotation.y + (this.maxTiltAngleY * x_pos / 100);
            
            pan.x = Mathf.Clamp(pan.x, this.originalBackgroundRotation.x - 12f, this.originalBackgroundRotation.x + 12);
            pan.y = Mathf.Clamp(pan.y, this.originalBackgroundRotation.y - 22f, this.originalBackgroundRotation.y + 22);

            this.targetGameObject.transform.rotation = Quaternion.Euler(pan.x, pan.y, this.originalBackgroundRotation.z);
        }
    }
}
