/*
 * Spins a target about its own up axis while the left mouse button drags sideways, starting only
 * when the press lands on this object's collider. Each frame the horizontal mouse movement since
 * the last frame, clamped to maxRotationSpeed, becomes degrees of yaw.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class GameObjectMouseDragRotate : MonoBehaviour
    {
        [SerializeField]
        private bool invertRotation;

        [SerializeField]
        private Transform Target;

        [SerializeField]
        private float maxRotationSpeed = 5.0f;

        private bool mouseRotationOn;
        private float mouseRotationStartX;

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;

                // The ray is limited to this object's layer and 1000 units, and the hit must be
                // this very object, so clicks on others on the same layer start nothing.
                if (Physics.Raycast(ray, out hit, 1000, 1 << gameObject.layer) &&
                    hit.collider.gameObject == gameObject)
                {
                    mouseRotationOn = true;
                    mouseRotationStartX = Input.mousePosition.x;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                mouseRotationOn = false;
            }

            if (mouseRotationOn)
            {
                float x = Input.mousePosition.x;
                float rotationDelta = x - mouseRotationStartX;
                // Resetting the start x each frame makes the delta per-frame movement; e.g. 12
                // pixels with a maximum of 5 turns 5 degrees.
                mouseRotationStartX = x;
                rotationDelta = Mathf.Clamp(rotationDelta, -maxRotationSpeed, maxRotationSpeed);

                if (invertRotation)
                {
                    rotationDelta *= -1;
                }
                
                Target.Rotate(Vector3.up * rotationDelta);
            }
        }

        /// <summary>
        /// Lets other code end a drag before the mouse is released.
        /// </summary>
        public void StopRotation()
        {
            mouseRotationOn = false;
        }
    }
}
