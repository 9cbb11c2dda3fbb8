/*
 * Menu button that keeps a lock state (Active, Inactive, Selected) separate from a pointer state
 * (Normal, Hover, Pressed). The State setter switches the collider and sprites for each lock
 * state. Pointer callbacks change the pointer state only while Active, and that setter picks the
 * label colour and a highlight target alpha. LateUpdate eases the highlight and frame alpha toward
 * that target each frame. It also runs the label flash that a click starts; the click is forwarded
 * through onReleased as well.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class ApplyButton : MonoBehaviour
	{
    [SerializeField]
    private UISprite icon;
		[SerializeField]
		private UILabel label;
    [SerializeField]
    private UILabel flashLabel;
    [SerializeField]
    private UISprite back;
    [SerializeField]
    private UISprite frame;
    [SerializeField]
    private UISprite hilight;
    [SerializeField]
    private UISprite inactive;
    /// <summary>
    /// Initial lock state. Start assigns it through State so the setter's sprite and collider side
    /// effects run once the object is live.
    /// </summary>
    [SerializeField]
    private ApplyButton.ButtonState _state = ButtonState.Active;
    [SerializeField]
    private ForwardEvent onReleased;
    /// <summary>
    /// Upper bound for the highlight alpha: 0 in Normal, 1 in Hover or Selected, and 0.3 while
    /// Pressed.
    /// </summary>
    private float hilightTargetAlpha;
    private Button.ButtonState _interactiveState;
    private bool flashText;
    private FlashText flashingScript;

    public enum ButtonState
    {
      Active,
      Inactive,
      Selected
    }

    private void Awake()
    {
      this.flashingScript = new FlashText(flashLabel, 2, 0f, 1f, 0.5f, 0f, 0.5f, 0.5f);
      this.flashLabel.alpha = 0f;
    }

    private void Start()
    {
      this.State = this._state;
    }

		private Button.ButtonState interactiveState
    {
      get
      {
        return this._interactiveState;
      }
      set
      {
        // Pointer changes are dropped unless the button is Active, so OnPress on an Inactive or
        // Selected button leaves it unchanged.
        if(State != ButtonState.Active) { return; }
        this._interactiveState = value;
        if(this._interactiveState == Button.ButtonState.Normal)
        {
          this.frame.enabled = true;
          this.hilight.enabled = true;
          this.inactive.enabled = false;
          this.label.color = MainMenuController.ColorButtonLabelNormal;
          this.hilightTargetAlpha = 0.0f;
          return;
        }
        if(this._interactiveState == Button.ButtonState.Hover)
        {
          this.frame.enabled = true;
          this.hilight.enabled = true;
          this.inactive.enabled = false;
          this.label.color = MainMenuController.ColorButtonLabelHover;
          this.hilightTargetAlpha = 1.0f;
          return;
        }
        if(this._interactiveState == Button.ButtonState.Pressed)
        {
          this.frame.enabled = true;
          this.hilight.enabled = true;
          this.inactive.enabled = false;
          this.label.color = MainMenuController.ColorButtonLabelPressed;
          this.hilightTargetAlpha = 0.3f;
          // Pressed snaps the highlight to 0.3 at once instead of waiting for LateUpdate to ease
          // it there.
          this.hilight.alpha = this.hilightTargetAlpha;
        }
      }
    }

    public ApplyButton.ButtonState State
    {
      get
      {
        return this._state;
      }
      set
      {
        if(value == ApplyButton.ButtonState.Active)
        {
          // Active shows no frame or highlight until a hover arrives through interactiveState.
          // Inactive and Selected disable the collider so no pointer events reach the button.
          this.collider.enabled = true;
          this.frame.enabled = false;
          this.hilight.enabled = false;
          this.inactive.enabled = false;
					if(this.icon) { this.icon.enabled = false; }
          this.label.color = MainMenuController.ColorButtonLabelNormal;
        }
        else if(value == ApplyButton.ButtonState.Inactive)
        {
          this.collider.enabled = false;
					if(this.icon) { this.icon.enabled = true; }
          this.frame.enabled = false;
          this.hilight.enabled = false;
          this.inactive.enabled = true;
          this.label.color = MainMenuController.ColorButtonLabelInactive;
        }
        else if(value == ApplyButton.ButtonState.Selected)
        {
          this.collider.enabled = false;
					if(this.icon) { this.icon.enabled = false; }
          this.frame.enabled = true;
          this.hilight.enabled = true;
          this.inactive.enabled = false;
          this.hilightTargetAlpha = 1f;
          this.label.color = MainMenuController.ColorButtonLabelSelected;
        }
        this._state = value;
      }
    }

    private void OnHover(bool isOver)
    {
      if(this.State != ButtonState.Active) { return; }
      if(isOver)
      {
        this.interactiveState = Button.ButtonState.Hover;
        NGUITools.PlaySound(GUIAudio.Instance.HoverSound, SystemSettings.Instance.SfxVolume);
        return;
      }
      this.interactiveState = Button.ButtonState.Normal;
    }

    private void OnPress(bool isDown)
    {
      if(isDown)
      {
        this.interactiveState = Button.ButtonState.Pressed;
        return;
      }
      this.interactiveState = Button.ButtonState.Hover;
    }

    private void OnClick()
    {
      if(this.State != ButtonState.Active) { return; }
      this.interactiveState = Button.ButtonState.Normal;
      this.flashText = true;
      this.onReleased.Execute(this);
      NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
    }

    private void LateUpdate()
    {
      // The highlight follows the global flicker value, capped at the target. With a target of 0.3
      // and a flicker of 0.8 it eases toward 0.3, closing 2 × deltaTime of the remaining gap each
      // frame (about 3% at 60 fps).
      float targetAlpha = Mathf.Clamp(GUIGlobalColorManager.Instance.HilightFlickerValue, 0.0f, this.hilightTargetAlpha);
      this.hilight.alpha = Mathf.Lerp(this.hilight.alpha, targetAlpha, Time.deltaTime * 2f);
      if(this._interactiveState != Button.ButtonState.Pressed)
      {
        this.frame.alpha = Mathf.Lerp(this.frame.alpha, this.hilightTargetAlpha, Time.deltaTime * 4f);
      }
      else
      {
        this.frame.alpha = Mathf.Lerp(this.frame.alpha, 1f, Time.deltaTime * 4f);
      }

      if(this.flashText)
      {
        // After a click, flashingScript.Update is called every frame until it returns true, which
        // clears flashText.
        this.flashText = !this.flashingScript.Update();
      }
    }

    private void OnEnable()
    {
      // On re-enable the alphas jump straight to the target, so the button does not fade in from
      // stale values.
      this.hilight.alpha = this.hilightTargetAlpha;
      this.frame.alpha = this.hilightTargetAlpha;
    }
	}
}
