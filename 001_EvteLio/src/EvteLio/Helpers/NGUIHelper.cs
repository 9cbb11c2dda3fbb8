using UnityEngine;

namespace EvteLio.Helpers
{
    /// <summary>
    /// Small NGUI helpers for dialogs.
    /// </summary>
    public static class NGUIHelper
    {
        private const string ModalColliderName = "ModalCollider";
        private const float ModalColliderSize = 10000f;

        /// <summary>
        /// Puts a screen-filling collider just behind the widget, so clicks cannot reach the GUI
        /// behind it while it is shown. A widget gets only one such collider.
        /// </summary>
        public static GameObject CreateModalCollider(GameObject widget)
        {
            Transform existing = widget.transform.Find(ModalColliderName);
            if (existing != null)
            {
                return existing.gameObject;
            }

            GameObject modal = new GameObject(ModalColliderName);
            modal.layer = widget.layer;
            modal.transform.parent = widget.transform;
            modal.transform.localPosition = new Vector3(0f, 0f, 1f);
            modal.transform.localRotation = Quaternion.identity;
            modal.transform.localScale = Vector3.one;
            BoxCollider box = modal.AddComponent<BoxCollider>();
            box.size = new Vector3(ModalColliderSize, ModalColliderSize, 0f);
            return modal;
        }

        /// <summary>
        /// Makes the button clickable or not: its collider is switched, and its widgets are
        /// greyed out while it is off.
        /// </summary>
        public static void EnableButtonToggle(UIButton button, bool enable)
        {
            Collider collider = button.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = enable;
            }
            foreach (UIWidget widget in button.GetComponentsInChildren<UIWidget>())
            {
                widget.color = enable ? Color.white : Color.grey;
            }
        }
    }
}
