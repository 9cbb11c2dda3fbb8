using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Base of the radial action menus that open around a unit on the board. ShowMenu moves the
    /// menu over the unit and lays the given buttons out on a circle around it; buttons of the
    /// menu that are not given stay hidden. Subclasses hook in through OnAwake.
    /// </summary>
    public class RadialMenuBase : MonoBehaviour
    {
        [SerializeField]
        protected UIAtlas menuAtlas;

        [SerializeField]
        protected UISprite background;

        [SerializeField]
        private float radius = 80f;

        /// <summary>
        /// Angle of the first button in degrees, counter-clockwise from the right.
        /// </summary>
        [SerializeField]
        private float startAngle = 90f;

        protected List<ActionButton> allObjects = new List<ActionButton>();

        private void Awake()
        {
            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        protected void AddObject(ActionButton button)
        {
            if (!allObjects.Contains(button))
            {
                allObjects.Add(button);
            }
        }

        /// <summary>
        /// Back to the plain look: hidden, not selected, not inactive, no cost.
        /// </summary>
        protected void ResetButtons(List<ActionButton> buttons)
        {
            foreach (ActionButton button in buttons)
            {
                button.Selected = false;
                button.Inactive = false;
                button.APCost = 0;
                button.Visible = false;
            }
        }

        /// <summary>
        /// Opens the menu over target with the given buttons.
        /// </summary>
        protected void ShowMenu(Transform target, List<ActionButton> buttons)
        {
            IngameGUIManager.SetActive(gameObject, true);
            Camera worldCamera = Camera.main;
            UICamera uiCamera = UICamera.FindCameraForLayer(gameObject.layer);
            if (worldCamera != null && uiCamera != null)
            {
                Vector3 screenPosition = worldCamera.WorldToScreenPoint(target.position);
                Vector3 position = uiCamera.GetComponent<Camera>().ScreenToWorldPoint(screenPosition);
                position.z = transform.position.z;
                transform.position = position;
            }
            ShowObjectsAnimation(buttons);
        }

        /// <summary>
        /// Places the buttons evenly on the circle, starting at startAngle, and shows them.
        /// </summary>
        protected void ShowObjectsAnimation(List<ActionButton> buttons)
        {
            for (int i = 0; i < buttons.Count; i++)
            {
                float angle = (startAngle + i * 360f / buttons.Count) * Mathf.Deg2Rad;
                buttons[i].transform.localPosition = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0f);
                buttons[i].Visible = true;
            }
        }

        protected void HideObjectsAnimation()
        {
            foreach (ActionButton button in allObjects)
            {
                button.Visible = false;
            }
        }

        public void HideMenu()
        {
            HideObjectsAnimation();
            IngameGUIManager.SetActive(gameObject, false);
        }

        /// <summary>
        /// The pointer is over the menu: the tile hint under it is hidden so it does not cover the
        /// buttons.
        /// </summary>
        protected void OnRollOverBG()
        {
            if (IngameGUIManager.Instance != null)
            {
                IngameGUIManager.Instance.HideIngameHintText();
            }
        }
    }
}
