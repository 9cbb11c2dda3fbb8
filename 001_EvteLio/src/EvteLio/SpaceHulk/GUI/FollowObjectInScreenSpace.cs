using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Keeps a UI element over a world object: every frame the target's screen position is
    /// turned into a position under the UI camera.
    /// </summary>
    public class FollowObjectInScreenSpace : MonoBehaviour
    {
        public Transform target;
        public Camera worldCamera;
        public Camera uiCamera;

        private void LateUpdate()
        {
            if (target == null || worldCamera == null || uiCamera == null)
            {
                return;
            }
            Vector3 screenPosition = worldCamera.WorldToScreenPoint(target.position);
            Vector3 position = uiCamera.ScreenToWorldPoint(screenPosition);
            position.z = transform.position.z;
            transform.position = position;
        }
    }
}
