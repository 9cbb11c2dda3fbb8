using System.Collections.Generic;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Scene object that fires the hotkeys of the registered buttons: when a button's key
    /// combination is pressed while the button is shown, its onReleased event runs as if it was
    /// clicked. RecievesKeyboardInput off (e.g. while a modal collider captures the input) stops
    /// every hotkey.
    /// </summary>
    public class GUIManager : MonoBehaviour
    {
        private readonly List<Button> hotKeyButtons = new List<Button>();

        /// <summary>
        /// The live manager, null when the scene has none.
        /// </summary>
        public static GUIManager Instance { get; private set; }

        public bool RecievesKeyboardInput { get; set; }

        private void Awake()
        {
            Instance = this;
            RecievesKeyboardInput = true;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void RegisterHotKey(Button button)
        {
            if (!hotKeyButtons.Contains(button))
            {
                hotKeyButtons.Add(button);
            }
        }

        public void UnregisterHotKey(Button button)
        {
            hotKeyButtons.Remove(button);
        }

        private void OnGUI()
        {
            if (!RecievesKeyboardInput)
            {
                return;
            }

            // A copy, because a hotkey's handler may register or unregister buttons.
            foreach (Button button in hotKeyButtons.ToArray())
            {
                if (button == null || button.HotkeyCombo == null || button.HotkeyCombo.Key == KeyCode.None)
                {
                    continue;
                }
                if (!button.ShouldShowHotKey() || button.Inactive)
                {
                    continue;
                }
                if (button.HotkeyCombo.Check())
                {
                    button.onReleased.Execute(button);
                }
            }
        }
    }
}
