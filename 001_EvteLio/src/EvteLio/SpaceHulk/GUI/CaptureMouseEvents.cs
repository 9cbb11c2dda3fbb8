using System;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Captures all mouse events and prevents the whole screen from beeing recognized as interaktable.
    /// </summary>
    public class CaptureMouseEvents : MonoBehaviour
    {
        /// <summary>
        /// Keep the dialog responsive while everything behind it is blocked. The full-screen
        /// collider is set up in Awake; it starts hidden and is shown by EnableFor and hidden again
        /// by Disable.
        /// </summary>
        [SerializeField] private UITweener tint;

        private BoxCollider boxCollider;

        public static CaptureMouseEvents Instance { get; private set; }

        /// <summary>
        /// Initialize the boxcollider.
        /// </summary>
        private void Awake()
        {
            // doesn't work in the menu
            if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance == null)
            {
                // Outside a match this leaves Instance unset. EnableFor then throws, and Disable
                // only logs the error.
                return;
            }
            
            Instance = this;

            // Twice the screen size in each direction, so the collider and tint cover the whole
            // screen even when they are not centred.
            boxCollider = (BoxCollider) collider;
            boxCollider.size = new Vector3(Screen.width*2, Screen.height*2, 1);
            tint.transform.localScale = new Vector3(Screen.width*2, Screen.height*2, 1);

            IngameGUIManager.SetActive(gameObject, false);
        }

        /// <summary>
        /// Makes the boxcollider visible and gives ui priority to a given gameobject.
        /// </summary>
        public static void EnableFor(GameObject gameObject)
        {
            // One unit deeper in z than the given object. The given object keeps its clicks, and
            // the collider catches everything behind it.
            Instance.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z+1);
            IngameGUIManager.SetActive(Instance.gameObject, true);

            // Keyboard input stays off until Disable turns it back on.
            Manager.GUIManager.RecievesKeyboardInput = false;
            Instance.tint.Play(true);
        }

        /// <summary>
        /// Deactivates ui priority.
        /// </summary>
        public static void Disable()
        {
            try
            {
                IngameGUIManager.SetActive(Instance.gameObject, false);

                Manager.GUIManager.RecievesKeyboardInput = true;
            }
            catch(Exception e)
            {
                Debug.LogError("Exception in CaptureMouseEvents:Disable => "+ e.Message + " " + e.StackTrace);
            }
        }

        protected void OnDestroy()
        {
            Instance = null;
        }
    }
}
