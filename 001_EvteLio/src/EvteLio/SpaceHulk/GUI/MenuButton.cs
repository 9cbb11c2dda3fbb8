/*
 * Drives an NGUI menu button's look and events from two layers of state: the coarse ButtonState
 * (Active, Inactive, Selected) set through State, and the pointer state (Normal, Hover, Pressed
 * from Button.ButtonState) set by the OnHover and OnPress messages. Both setters switch sprites,
 * label colors and the collider at once, and leave mouseOverBack and hilightTargetAlpha behind,
 * which LateUpdate eases toward every frame. Hovering can also start a looping coroutine that
 * grows and fades the expand highlight. Unity's call order matters: Awake captures default scales
 * and depths, OnEnable builds the scale targets from them and resets to Normal, and Start then
 * applies the serialized state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI {
#region Interactive Button

public class MenuButton : MonoBehaviour {

    [SerializeField]
    protected UISprite icon;

    [SerializeField]
    protected UILabel label;
    [SerializeField]
    protected UILabel subLabel;

    [SerializeField]
    private UISprite back;
    [SerializeField]
    private UISprite frame;
    [SerializeField]
    private UISprite hilight;
    [SerializeField]
    private UISprite clickHilight;
    [SerializeField]
    private UISprite inactive;

    [SerializeField]
    private UISprite expandHighlight;

    [SerializeField]
    private string hintText = string.Empty;

    /// <summary>
    /// Backing field for State; it is also the inspector value that Start applies.
    /// </summary>
    [SerializeField]
    private ButtonState _state;
    [SerializeField]
    private ForwardEvent onReleased;
    [SerializeField]
    private ForwardEvent onHover;
    [SerializeField]
    private ForwardEvent onLeave;

    // for costumized expanding background on highlight
    [SerializeField]
    private bool hasExpandingBack;

    // for costumized expanding highlight on hover
    [SerializeField]
    private bool hasExpandingHighlight;

    /// <summary>
    /// Multipliers applied in OnEnable to the expand highlight's current scale to get the size each
    /// pulse grows toward.
    /// </summary>
    [SerializeField]
    private float expandHighlightXAxis = 1.3f;
    [SerializeField]
    private float expandHighlightYAxis = 1.3f;

    /// <summary>
    /// Multiplier on the background's Awake-time scale, giving the scale it eases to while hovered,
    /// pressed or selected.
    /// </summary>
    [SerializeField]
    private float expandBackgroundFactor = 1.3f;

    [SerializeField]
    private bool playHoverSound = true;
    [SerializeField]
    private bool playClickSound = true;

    /// <summary>
    /// Allow clicking on for example a selected button.
    /// </summary>
    [SerializeField]
    private bool allowClickingWhenSelected = false;

    /// <summary>
    /// Don't activate the button with other mousebuttons than the left one.
    /// </summary>
	public bool OnlyAllowLeftClick = false;

    /// <summary>
    /// Show the Selected State on a Button also on Hover. e.g. for TabButtons
    /// </summary>
    public bool EnableSelectedOnHover = false;

    /// <summary>
    /// Set by the state setters and read by LateUpdate to choose between growing the background and
    /// shrinking it back to (1,1,1).
    /// </summary>
    private bool mouseOverBack;
    private bool isExpandCoroutineRunning;

	/// <summary>
	/// Targets are computed in OnEnable; these identity values only apply until then.
	/// </summary>
	private Vector3 expandHighlightTargetScale = new Vector3(1f,1f,1f);
	private Vector3 backTargetScale = new Vector3(1f,1f,1f);
	
    // Properties

    public bool InputDeactivated { get; set; }

    private int defaultBackDepth;
    private int defaultbuttonImageDepth;
    /// <summary>
    /// Alpha that LateUpdate eases the frame toward when not pressed: 0 for Normal, 1 for Hover or
    /// Selected, 0.3 for Pressed.
    /// </summary>
    private float hilightTargetAlpha;

    private Vector3 backgroundStartScale;

    [SerializeField]
    private float maxFontSize = 30;

    /// <summary>
    /// Pointer-level state, distinct from the nested ButtonState enum declared further down.
    /// </summary>
    private Button.ButtonState _interactiveState;


    /// <summary>
    /// Runs before the first OnEnable, so the start scale and default depths read here are ready
    /// when OnEnable and LateUpdate use them.
    /// </summary>
    void Awake() {
        if (back) {
            backgroundStartScale = back.transform.localScale;
        }

        if (buttonImage) {
            defaultbuttonImageDepth = buttonImage.depth;
        }

        if (back) {
            defaultBackDepth = back.depth;
        }

        InputDeactivated = false;

        // Clearing the flag here keeps OnEnable and the hover code from touching a null
        // expandHighlight.
        if (hasExpandingHighlight && !expandHighlight) {
            // disable if no highlight is set
            hasExpandingHighlight = false;
        }
    }

    void Start() {
        // Set the default state
        State = _state;
    }

    /// <summary>
    /// The value is stored before the Active check, so a Selected button hovered with
    /// EnableSelectedOnHover records Hover without any visual change; OnPress and the coroutine
    /// still read that stored value.
    /// </summary>
    private Button.ButtonState interactiveState {
        get {
            return _interactiveState;
        }
        set {
            _interactiveState = value;

            // A button can only be interactive if the state its in allow it to be
            if (State != ButtonState.Active) {
                return;
            }

            // Normal hides every overlay, stops the pulse and resets its sprite to scale 1 and
            // alpha 1 so the next pulse starts from rest.
            if (_interactiveState == Button.ButtonState.Normal) {
                if (hasExpandingHighlight) {
                    StopExpandingHighlightAnimation();

                    if (expandHighlight) {
                        expandHighlight.transform.localScale = Vector3.one;
                        expandHighlight.alpha = 1;
                    }
                }

                if (frame) {
                    frame.enabled = false;
                }
                if (hilight) {
                    hilight.enabled = false;
                }
                if (inactive) {
                    inactive.enabled = false;
                }
                if (clickHilight) {
                    clickHilight.enabled = false;
                }
                if (expandHighlight) {
                    expandHighlight.enabled = false;
                }
                if (label) {
                    label.color = GetInteractiveColor(_interactiveState);
                }

                mouseOverBack = false;
                hilightTargetAlpha = 0;

                if (hasExpandingBack) {
                    back.enabled = false;
                }

                // Leaving or releasing the button also closes any open hint.
                HintText.HideHint();

            } else if (_interactiveState == Button.ButtonState.Hover) {
                if (frame) {
                    frame.enabled = false;
                }
                if (hilight) {
                    hilight.enabled = true;
                }
                if (inactive) {
                    inactive.enabled = false;
                }
                if (clickHilight) {
                    clickHilight.enabled = false;
                }
                // Unlike the pressed branch, hover shows the expand highlight only when the
                // expanding effect is turned on.
                if (hasExpandingHighlight && expandHighlight) {
                    expandHighlight.enabled = true;
                }
                if (label) {
                    label.color = GetInteractiveColor(_interactiveState);
                }

                mouseOverBack = true;
                hilightTargetAlpha = 1;

                if (hasExpandingBack) {
                    back.enabled = true;
                }

            } else if (_interactiveState == Button.ButtonState.Pressed) {
                if (frame) {
                    frame.enabled = true;
                }
                if (hilight) {
                    hilight.enabled = true;
                }
                if (inactive) {
                    inactive.enabled = false;
                }
                if (clickHilight) {
                    clickHilight.enabled = true;
                }
                if (expandHighlight) {
                    expandHighlight.enabled = true;
                }
                if (label) {
                    label.color = GetInteractiveColor(_interactiveState);
                }

                mouseOverBack = true;
                // Pressed dims the highlight to 0.3 at once and sets the same value as the frame's
                // target.
                hilightTargetAlpha = 0.3f;
                if (hilight) {
                    hilight.alpha = hilightTargetAlpha;
                }

                if (hasExpandingBack) {
                    back.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// The color follows the _interactiveState field, which the interactiveState setter has already
    /// set to the value passed in when it calls this.
    /// </summary>
    protected virtual Color GetInteractiveColor(Button.ButtonState interactiveState) {
        if (_interactiveState == Button.ButtonState.Hover) {
            return MainMenuController.ColorButtonLabelHover;
        } else if (_interactiveState == Button.ButtonState.Pressed) {
            return MainMenuController.ColorButtonLabelPressed;
        } else {
            return MainMenuController.ColorButtonLabelNormal;
        }
    }

    /// <summary>
    /// Stops the pulse through the stored IEnumerator; the flag check avoids calling StopCoroutine
    /// when no pulse has started.
    /// </summary>
    private void StopExpandingHighlightAnimation() {
        if (isExpandCoroutineRunning) {
            StopCoroutine(expandingHighlightCoroutine);
            isExpandCoroutineRunning = false;
        }
    }

    public UISprite ButtonImage {
        get { return buttonImage; }
        set { buttonImage = value; }
    }

    public UISprite Icon {
        get { return icon; }
        set { icon = value; }
    }

    [SerializeField]
    private UISprite buttonImage;

    public bool ShowButtonImage {
        get { return buttonImage.enabled; }
        set { buttonImage.enabled = value; }
    }

    /// <summary>
    /// Changes collider and sprite visibility right away. _state is written only at the end, so
    /// code reached from here still sees the previous state.
    /// </summary>
    public ButtonState State {
        get { return _state; }
        set {
            // Change the state
            if (value == ButtonState.Active) {
                collider.enabled = true;
                if (frame) {
                    frame.enabled = false;
                }
                if (hilight) {
                    hilight.enabled = false;
                }
                if (inactive) {
                    inactive.enabled = false;
                }
                if (icon) {
                    icon.enabled = false;
                }
                if (clickHilight) {
                    clickHilight.enabled = false;
                }
                if (expandHighlight) {
                    expandHighlight.enabled = false;
                }
                if (label) {
                    label.color = MainMenuController.ColorButtonLabelNormal;
                }

                mouseOverBack = false;
                if (hasExpandingBack) {
                    back.enabled = false;
                }

                // Update the interactive state
                interactiveState = Button.ButtonState.Normal;
            }
            else if (value == ButtonState.Inactive) {
                // Inactive disables the collider so NGUI sends no hover or press, and shows the
                // icon and inactive overlay.
                collider.enabled = false;
                if (icon) {
                    icon.enabled = true;
                }
                if (frame) {
                    frame.enabled = false;
                }
                if (hilight) {
                    hilight.enabled = false;
                }
                if (inactive) {
                    inactive.enabled = true;
                }
                if (clickHilight) {
                    clickHilight.enabled = false;
                }
                if (expandHighlight) {
                    expandHighlight.enabled = false;
                }
                if (label) {
                    label.color = MainMenuController.ColorButtonLabelInactive;
                }

                mouseOverBack = false;
                if (hasExpandingBack) {
                    back.enabled = false;
                }
            }
            else if (value == ButtonState.Selected) {
                // Selected shows the frame at full target alpha; the collider stays as it was when
                // allowClickingWhenSelected is set, so the button can still be clicked.
                if (!allowClickingWhenSelected) {
                    collider.enabled = false;
                }
                if (icon) {
                    icon.enabled = false;
                }
                if (frame) {
                    frame.enabled = true;
                }
                if (hilight) {
                    hilight.enabled = false;
                }
                if (inactive) {
                    inactive.enabled = false;
                }
                if (clickHilight) {
                    clickHilight.enabled = false;
                }
                if (expandHighlight) {
                    expandHighlight.enabled = false;
                }
                hilightTargetAlpha = 1f;

                if (label) {
                    label.color = MainMenuController.ColorButtonLabelSelected;
                }

                mouseOverBack = true;
                if (hasExpandingBack) {
                    back.enabled = true;
                }
            }

            _state = value;
        }
    }

    /// <summary>
    /// Write-only; after setting the text, an x scale above maxFontSize clamps the label, so with
    /// the default 30 a scale of 40 becomes (30, 30, 1).
    /// </summary>
    public string Text {
        set {
            if (label) {
                label.text = value;

                if (label.transform.localScale.x > maxFontSize) {
                    label.transform.localScale = new Vector3(maxFontSize, maxFontSize, 1);
                }
            }
        }
    }

    public string SubText {
        set {
            subLabel.text = value;
        }
    }

    public ForwardEvent onReleasedEventHandler {
        get { return onReleased; }
    }

    public ForwardEvent onHoverEventHandler {
        get { return onHover; }
    }

    public ForwardEvent onLeaveEventHandler {
        get { return onLeave; }
    }

    public void SetHintText(string text) {
        hintText = text;
    }

    /// <summary>
    /// Turning the effect off also stops a pulse in progress; turning it on takes effect at the
    /// next hover.
    /// </summary>
    public void SetExpandingHighlight(bool on) {
        hasExpandingHighlight = on;

        if (!on) {
            StopExpandingHighlightAnimation();
        }
    }

    #region Methods

    /// <summary>
    /// Called by NGUI's UICamera. In Selected state it continues only when EnableSelectedOnHover is
    /// set; Inactive always returns early.
    /// </summary>
    private void OnHover(bool isOver) {
        // Checks
        if (InputDeactivated) {
            return;
        } else if (State != ButtonState.Active) {
            if (!EnableSelectedOnHover || State == ButtonState.Inactive) {
                return;
            }
        }

        // Update the Interactive State
        if (isOver) {
            // Entering hover only from another state keeps the sound, the onHover event and the
            // pulse from firing again on repeated hover messages.
            if (interactiveState != Button.ButtonState.Hover) {

                if (playHoverSound)
                    NGUITools.PlaySound(GUIAudio.Instance.HoverSound, SystemSettings.Instance.SfxVolume);

                interactiveState = Button.ButtonState.Hover;

                onHover.Execute(this);

                if (hasExpandingHighlight) {
                    ExpandHighlightAnimation();
                }
            }
        } else {
            // We were previously hovering and now we arent
            if (interactiveState == Button.ButtonState.Hover) {
                // call event
                onLeave.Execute(this);
            }

            // Any hover-out, even from Pressed, drops to Normal, so a later release outside the
            // button no longer counts as a click.
            interactiveState = Button.ButtonState.Normal;
        }
    }

    /// <summary>
    /// Called by NGUI's UICamera. A second press while already Pressed, and a release while Normal,
    /// are ignored.
    /// </summary>
    private void OnPress(bool isDown) {
        // Checks
        if (InputDeactivated) { return; }
        if (interactiveState == Button.ButtonState.Pressed && isDown) { return; }
        if (interactiveState == Button.ButtonState.Normal && !isDown) { return; }
        if (OnlyAllowLeftClick) {
            // -1 is NGUI's touch id for the left mouse button, so other buttons are ignored when
            // OnlyAllowLeftClick is set.
            if (UICamera.currentTouchID != -1) return;
        }

        // Change the interactive state
        if (isDown) {
            interactiveState = Button.ButtonState.Pressed;
        } else {
            // Button was released, check if its a click or if we are just no longer inside the button
            if (interactiveState == Button.ButtonState.Pressed) {
                // Thats a click
                interactiveState = Button.ButtonState.Normal;

                // State is reset to Normal before the handler runs, so handlers that read or
                // change the button see it already released.
                onReleased.Execute(this);

                if (playClickSound)
                    NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
            }

            // Set to normal because the player relased the mouse
            interactiveState = Button.ButtonState.Normal;
        }
    }

    #endregion



    /// <summary>
    /// Coarse availability state, separate from the pointer state in Button.ButtonState.
    /// </summary>
    public enum ButtonState {
        Active,
        Inactive,
        Selected
    }

    void LateUpdate() {
        if (back && hasExpandingBack) {
            if (mouseOverBack) {
                // A lerp factor of deltaTime * 10 closes about a sixth of the gap each frame at 60
                // fps, an ease-out toward the target.
                back.transform.localScale = Vector3.Lerp(back.transform.localScale, backTargetScale, Time.deltaTime * 10);
                // While expanded, the background and button image are raised to depths 50 and 51
                // so the enlarged background draws over its neighbours and the image stays on top
                // of it.
                back.depth = 50;
                if (buttonImage) {
                    buttonImage.depth = 51;
                }
            } else {
                back.transform.localScale = Vector3.Lerp(back.transform.localScale, new Vector3(1, 1, 1), Time.deltaTime * 10);
                back.depth = defaultBackDepth;
                if (buttonImage) {
                    buttonImage.depth = defaultbuttonImageDepth;
                }
            }
        }

        // While a GUIGlobalColorManager instance exists, the highlight is held at full alpha each
        // frame, so the 0.3 set for Pressed lasts only until the next LateUpdate.
        if (hilight && GUIGlobalColorManager.Instance != null) {
            hilight.alpha = 1f;
        }

        if (clickHilight) {
            clickHilight.alpha = Mathf.Lerp(255f, 0f, Time.deltaTime * 4);            
        }


        if (frame) {
            // When pressed, the frame eases toward 1 instead of the 0.3 target the Pressed branch
            // stored.
            if (_interactiveState != Button.ButtonState.Pressed) {
                frame.alpha = Mathf.Lerp(frame.alpha, hilightTargetAlpha, Time.deltaTime * 4);
            } else {
                frame.alpha = Mathf.Lerp(frame.alpha, 1, Time.deltaTime * 4);
            }
        }
    }

    /// <summary>
    /// Kept so StopExpandingHighlightAnimation can stop the exact coroutine instance that was
    /// started.
    /// </summary>
    private IEnumerator expandingHighlightCoroutine;

    private void ExpandHighlightAnimation() {
        // The running flag lets only one pulse loop exist; hovering again while it runs does not
        // start another.
        if (!isExpandCoroutineRunning) {
            expandingHighlightCoroutine = ExpandHighlightCoroutine();
            StartCoroutine(expandingHighlightCoroutine);
        }
    }

    /// <summary>
    /// Each pulse starts at scale 1 and alpha 1, grows toward the target at deltaTime * 8 and fades
    /// at deltaTime * 4, waiting one frame per step until alpha drops to 0.01; it repeats while the
    /// state stays Hover.
    /// </summary>
    private IEnumerator ExpandHighlightCoroutine() {
        isExpandCoroutineRunning = true;
        expandHighlight.transform.localScale = Vector3.one;
        expandHighlight.alpha = 1;

        while (interactiveState == Button.ButtonState.Hover) {
            while (expandHighlight.alpha > 0.01f) {
                expandHighlight.transform.localScale = Vector3.Lerp(expandHighlight.transform.localScale, expandHighlightTargetScale, Time.deltaTime * 8);
                expandHighlight.alpha = Mathf.Lerp(expandHighlight.alpha, 0f, Time.deltaTime * 4);
                yield return 0;
            }

            // Checked after each finished fade so the loop ends without resetting the sprite to
            // full alpha once the pointer has left.
            if (interactiveState != Button.ButtonState.Hover) {
                break;
            }

            expandHighlight.transform.localScale = Vector3.one;
            expandHighlight.alpha = 1;
        }

        isExpandCoroutineRunning = false;
    }

    /// <summary>
    /// Runs on every enable, after Awake on the first one, and resets the button to Normal.
    /// </summary>
    void OnEnable() {
        if (hilight) {
            hilight.alpha = hilightTargetAlpha;
        }
        if (frame) {
            frame.alpha = hilightTargetAlpha;
        }

        if (hasExpandingBack) {
            // Example: a start scale of (2, 2, 1) with the default factor 1.3 gives a target of
            // (2.6, 2.6, 1.3).
            backTargetScale = backgroundStartScale * expandBackgroundFactor;
        }

        interactiveState = Button.ButtonState.Normal;

        if (hasExpandingHighlight) {
            // Built from the sprite's scale at enable time; with scale (1, 1, 1) and both factors
            // 1.3 the target is (1.3, 1.3, 0).
            expandHighlightTargetScale = new Vector3(expandHighlight.transform.localScale.x * expandHighlightXAxis, expandHighlight.transform.localScale.y * expandHighlightYAxis, 0);
        }
    }
}

#endregion

}
