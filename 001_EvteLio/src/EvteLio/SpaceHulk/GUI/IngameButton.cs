/*
 * A Button with inner and outer frames. On Start it finds the icon's BlinkSprite, reapplies its
 * view state, and registers itself for its hotkey when a key is set.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class IngameButton : Button
    {
        public UISlicedSprite innerFrame;
        public UISlicedSprite outerFrame;
        
        protected override void Start ()
        {
            base.Start ();

            this.blinkSprite = this.icon.GetComponent<BlinkSprite>();

            // Assigning the property to itself runs its setter with the current state.
            ViewState = ViewState;

            if (this.HotkeyCombo.Key != KeyCode.None)
            {
                Manager.GUIManager.RegisterHotKey(this);
            }
        }
    }
}
