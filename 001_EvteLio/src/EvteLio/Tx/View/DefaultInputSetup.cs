/*
 * Registers the default key bindings with cInput once per run of the game; the static flag makes
 * later Awake calls return at once. Duplicates are allowed before any binding is set, so one key
 * may serve several actions. Each SetKey call gives an action a key and, where a second name
 * follows, an alternate key. The number row maps SelectUnit1 to Alpha1 up to SelectUnit10 on
 * Alpha0.
 */
using UnityEngine;

namespace EvteLio.Tx.View
{
    public class DefaultInputSetup : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and survives scene loads.
        /// </summary>
        private static bool AlreadyRun = false;

        private void Awake()
        {
            if (AlreadyRun)
                return;
            AlreadyRun = true;

            // Set before the SetKey calls so that the allowance is already in place for them.
            cInput.allowDuplicates = true;

            cInput.SetKey(GameKeys.CameraPanButton, "Mouse1");
            cInput.SetKey(GameKeys.CameraPanUp,     "W", "UpArrow");
            cInput.SetKey(GameKeys.CameraPanDown,   "S", "DownArrow");
            cInput.SetKey(GameKeys.CameraPanLeft,   "A", "LeftArrow");
            cInput.SetKey(GameKeys.CameraPanRight,  "D", "RightArrow");
            cInput.SetKey(GameKeys.CameraRotateLeft, "Q");
            cInput.SetKey(GameKeys.CameraRotateRight, "E");
            cInput.SetKey(GameKeys.CameraZoomIn,    "Mouse Wheel Up", "PageUp");
            cInput.SetKey(GameKeys.CameraZoomOut,   "Mouse Wheel Down", "PageDown");

            cInput.SetKey(GameKeys.Interact,        "I");
            cInput.SetKey(GameKeys.Overwatch,       "O");
            cInput.SetKey(GameKeys.Reload,          "R");
            cInput.SetKey(GameKeys.Deheat,          "C");
            cInput.SetKey(GameKeys.NextUnit,        "Home");
            cInput.SetKey(GameKeys.PrevUnit,        "End");
            cInput.SetKey(GameKeys.SelectUnit1,     "Alpha1");
            cInput.SetKey(GameKeys.SelectUnit2,     "Alpha2");
            cInput.SetKey(GameKeys.SelectUnit3,     "Alpha3");
            cInput.SetKey(GameKeys.SelectUnit4,     "Alpha4");
            cInput.SetKey(GameKeys.SelectUnit5,     "Alpha5");
            cInput.SetKey(GameKeys.SelectUnit6,     "Alpha6");
            cInput.SetKey(GameKeys.SelectUnit7,     "Alpha7");
            cInput.SetKey(GameKeys.SelectUnit8,     "Alpha8");
            cInput.SetKey(GameKeys.SelectUnit9,     "Alpha9");
            cInput.SetKey(GameKeys.SelectUnit10,    "Alpha0");
            cInput.SetKey(GameKeys.EndTurn,         "T");
            cInput.SetKey(GameKeys.WorldspaceHidden,"Space");
            cInput.SetKey(GameKeys.QuickSave,       "F5");
            cInput.SetKey(GameKeys.QuickLoad,       "F9");
        }
    }
}
