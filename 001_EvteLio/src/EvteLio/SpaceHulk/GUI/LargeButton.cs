/*
 * A large GUI button that takes NGUI mouse callbacks (OnHover, OnPress, OnClick) and a keyboard
 * hotkey checked in OnGUI, and both routes fire onReleased. The State setter only picks a target
 * alpha for the highlight sprite, and LateUpdate eases the real alpha toward it each frame. Active
 * gates every input path, toggles the collider and dims the icon and label when off. Start sends
 * the serialized values through the setters so inspector settings take effect.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    public class LargeButton : MonoBehaviour
    {
        [SerializeField]
        private UISprite icon;

        [SerializeField]
        private UISprite hilight;

        [SerializeField]
        private UILabel label;

        [SerializeField]
        private Button.ButtonState _state;

        [SerializeField]
        private BlinkSprite blinkSprite;

        [SerializeField]
        private KeyCombination HotkeyCombo;

        [SerializeField]
        private bool _active = true;

        [SerializeField]
        private ForwardEvent onReleased;

        /// <summary>
        /// Alpha that LateUpdate eases the highlight toward: 0 for Normal, 1 for Hover, 0.3 for
        /// Pressed.
        /// </summary>
        private float hilightTargetAlpha = 0f;

        private void Start()
        {
            State = this._state;
            this.Active = this._active;
        }

        public Button.ButtonState State
        {
            get
            {
                return this._state;
            }
            set
            {

                // A state not listed here keeps the previous target alpha.
                switch (value)
                {
                    case Button.ButtonState.Normal:
                        this.hilightTargetAlpha = 0f;
                        break;
                    case Button.ButtonState.Hover:
                        this.hilightTargetAlpha = 1f;
                        break;
                    case Button.ButtonState.Pressed:
                        // Pressed sets the highlight at once instead of fading, so the press shows
                        // on the same frame.
                        this.hilightTargetAlpha = 0.3f;
                        this.hilight.alpha = this.hilightTargetAlpha;
                        break;
                }
                this._state = value;
            }
        }

        public bool Active
        {
            get
            {
                return this._active;
            }
            set
            {
                this.collider.enabled = value;
                this._active = value;
                if (!value)
                {
                    // This overwrites _state with Normal, so turning the button back on restores
                    // Normal, not the state it had before.
                    this.State = Button.ButtonState.Normal;
                    icon.alpha = 0.5f;
                    this.label.alpha = 0.5f;
                    // Zeroing both the alpha and the target hides the highlight at once, and
                    // LateUpdate keeps it hidden.
                    this.hilight.alpha
                        = this.hilightTargetAlpha = 0f;
                }
                else
                {
                    icon.alpha = 1f;
                    this.label.alpha = 1f;
                    // Sets the target alpha again for the stored state, since deactivation zeroed
                    // it.
                    this.State = this._state;
                }
            }
        }

        private void OnHover(bool isOver)
        {
            if (!this.Active)
            {
                return;
            }
            if (isOver)
            {
                this.State = Button.ButtonState.Hover;
                NGUITools.PlaySound(GUIAudio.Instance.HoverSound, SystemSettings.Instance.SfxVolume);
                return;
            }
            this.State = Button.ButtonState.Normal;
        }

        private void OnPress(bool isDown)
        {
            if (!this.Active)
            {
                return;
            }
            // Shared flag on Button; while it is set, press changes are ignored here.
            if (Button.skipNextEvent)
            {
                return;
            }
            if (isDown)
            {
                this.State = Button.ButtonState.Pressed;
                return;
            }
            // Release goes back to Hover; OnHover(false) sets Normal when the pointer leaves.
            this.State = Button.ButtonState.Hover;
        }

        private void OnClick()
        {
            if (!this.Active)
            {
                return;
            }
            NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
            this.onReleased.Execute(this);
        }

        private void LateUpdate()
        {
            // The global flicker value caps the target: flicker 0.8 with Hover (1) gives 0.8, and
            // with Pressed (0.3) gives 0.3. The lerp then closes deltaTime*2 of the gap, about 3%
            // per frame at 60 fps.
            float target = Mathf.Clamp(GUIGlobalColorManager.Instance.HilightFlickerValue, 0f, this.hilightTargetAlpha);
            this.hilight.alpha = Mathf.Lerp(this.hilight.alpha, target, Time.deltaTime * 2f);
        }

        private void OnEnable()
        {
            // Clears a Hover left over from before the object was disabled, so the highlight does
            // not come back on enable.
            if (State == Button.ButtonState.Hover)
            {
                this.State = Button.ButtonState.Normal;
            }
        }

        private void OnGUI()
        {
            if (!this.Active)
            {
                return;
            }
            // Only KeyUp fires the hotkey, and Use() marks the event as consumed. This path skips
            // the click sound.
            if (Event.current.type == EventType.KeyUp && this.HotkeyCombo.Check())
            {
                Event.current.Use();
                this.onReleased.Execute(this);
            }
        }
    }
}
