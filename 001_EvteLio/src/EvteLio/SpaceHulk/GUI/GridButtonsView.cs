/*
 * Tracks the buttons it instantiates under a UIGrid so they can be cleared, shown or hidden, and
 * laid out together. The Active flag becomes false after Clear, true after AddButton, and
 * otherwise follows the last SetActive call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class GridButtonsView
    {
        readonly UIGrid grid;

        List<GameObject> buttons = new List<GameObject>();
        
        bool active = true;
        public bool Active { get { return active; } }

        public GridButtonsView(UIGrid grid)
        {
            this.grid = grid;
        }

        public void Clear()
        {
            // Object.Destroy waits until the end of the frame, so the old children are detached
            // first to keep them out of the grid reposition below.
            buttons.ForEach(gameObject =>
            {
                gameObject.transform.parent = null;
                Object.Destroy(gameObject);
            });

            buttons.Clear();

            this.active = false;

            grid.Reposition();
        }

        /// <summary>
        /// The instance is parented to the grid with its local transform reset, but the grid is not
        /// repositioned, so callers call Reposition after adding buttons.
        /// </summary>
        public T AddButton<T>(T prefab) where T : Component
        {
            var button = Object.Instantiate(prefab) as T;

            button.transform.parent = this.grid.transform;
            button.transform.localPosition = Vector3.zero;
            button.transform.localRotation = Quaternion.identity;
            button.transform.localScale = Vector3.one;

            buttons.Add(button.gameObject);

            this.active = true;

            return button;
        }

        public void Reposition()
        {
            grid.Reposition();
        }

        /// <summary>
        /// Shows or hides every tracked button and records the state in the Active flag.
        /// </summary>
        public void SetActive(bool active)
        {
            this.active = active;

            buttons.ForEach(gameObject =>
            {
                gameObject.SetActive(active);
            });
        }

        /// <summary>
        /// Returns the first button added since the last Clear, or null when there is none.
        /// </summary>
        public GameObject GetFirstButton()
        {
            return buttons.Count == 0 ? null : buttons[0];
        }
    }

}
