/*
 * A button component built on NGUI widgets, with serializable keyboard and gamepad hotkey
 * descriptors. NGUI calls OnHover, OnPress and OnTooltip, which update ViewState and fire the
 * ForwardEvent callbacks. The ViewState setter turns selected, hover and inactive flags into the
 * icon offset, frame visibility and icon alpha. Start caches the outer frame's corner transforms,
 * which LateUpdate animates while the button is selected. Start also registers the button with the
 * GUI manager when a help text key is set, and OnDestroy unregisters it.
 */
using System.Collections;

using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	[System.Serializable]
	public class KeyCombination
	{
		public bool AltDown;
		public bool CtrlDown;
		public bool ShiftDown;
		public KeyCode Key;
		
		/// <summary>
		/// During an OnGUI key event the key is matched on the event's keyCode; otherwise
		/// Input.GetKeyUp is used, so the match happens in the frame the key is released. Modifiers
		/// must match exactly, so with AltDown false, Ctrl+Alt+Key fails. The GUI manager's
		/// keyboard flag and NGUI input focus are checked last.
		/// </summary>
		public bool Check()
		{
			if(Event.current != null && (Event.current.type == EventType.KeyDown || Event.current.type == EventType.KeyUp))
			{
				if(Event.current.keyCode != Key)
					return false;
			}
			else
			{
				if(!Input.GetKeyUp(Key))
					return false;
			}
					
			// If Event.current exists, its modifier flags are used even when the key was matched
			// through Input. Otherwise both the left and right keys are polled.
			bool altHeld = Event.current != null ? Event.current.alt : (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt));
			if (altHeld != AltDown)
				return false;
			
			bool ctrlHeld = Event.current != null ? Event.current.control : (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl));
			if (ctrlHeld != CtrlDown)
				return false;
			
			bool shiftHeld = Event.current != null ? Event.current.shift : (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift));
			if (shiftHeld != ShiftDown)
				return false;
			
			if (!Manager.GUIManager.RecievesKeyboardInput)
				return false;
			
			if (UICamera.inputHasFocus)
				return false;
			
			// The event is consumed only after every check passed, so failed matches leave it for
			// other handlers.
			if(Event.current != null)
				Event.current.Use();
			
			return true;
		}
		
		public string HotKeyString()
		{
			// Each prefix overwrites the last one, so only one modifier is shown, with Ctrl ahead
			// of Alt ahead of Shift. For example, Ctrl and Shift with Alpha1 gives "Ctrl+1".
			string hotKeyStr = string.Empty;
			if(ShiftDown)	hotKeyStr = "Shift+";
			if(AltDown)		hotKeyStr = "Alt+";
			if(CtrlDown)	hotKeyStr = "Ctrl+";
			

			// Get the nicer string representation.. i.e. "1" instead of "Alpha1"
			string keyString = Key.ToString();
			// Only the "Alpha" prefix is stripped. Other keys keep their enum name, such as "F5"
			// or "Keypad1".
			if(keyString.StartsWith("Alpha"))
			{
				keyString = keyString.Substring("Alpha".Length);
			}

			return hotKeyStr + keyString;
		}
	}
	
	[System.Serializable]
	public class GamePadKey
	{
		public string keyName = string.Empty;
		
		public bool Check()
		{
			return false;
		}
	}
		
	public class Button : MonoBehaviour
	{
		// Members
		public enum ButtonState
		{
			Normal,
			Hover,
			Pressed,
		};
		
		[SerializeField] 
		private GameObject iconContainer				= null;
		
		[SerializeField] 
		private GameObject outerFrameContainer    			= null;		
    	[SerializeField] 
		protected UISprite icon                	= null;
		[SerializeField] 
		protected UISprite frame                 = null;
		
		[SerializeField] 
		private UISprite background             = null;
		
		//Tooltip stuff
		[SerializeField] 
		protected UILabel hintLabel = null;
		[SerializeField] 
		protected UISprite hintBack = null;
		public Transform HintContainer;

		[SerializeField]
		protected Vector3 selectedOffset = new Vector3(0, 5, 0);
		
		protected BlinkSprite blinkSprite;		
		
		[SerializeField]
		protected string TooltipText = null;
		
		protected float expandedToolTipDelay = 0.75f;
		private System.Collections.IEnumerator extendedTooltipCoroutine = null;
		
		public KeyCombination HotkeyCombo;
		public GamePadKey HotkeyGamePad;
		
		public ForwardEvent onReleased;
		public ForwardEvent onRollIn;
		public ForwardEvent onRollOut;
		public ForwardEvent onButtonDown;
		public ForwardEvent onButtonUp;

		[SerializeField]
		protected bool alwaysShowHints = false;
		
		[SerializeField]
		protected bool isToggleButton = false;
		
		[SerializeField]
		protected bool selected = false;
		
		[SerializeField]
		protected bool inactive = false;
		
		public bool OnlyAllowLeftClick = true;
		public bool allowInactiveTooltip = false;
		
		private Vector3 iconContainerStartLocalPosition;
		
		/// <summary>
		/// The last requested state. Inactive and the toggle/selection setters reassign it to
		/// reapply visuals.
		/// </summary>
		private ButtonState _viewState = ButtonState.Normal;
		
		private bool isOver = false;
		
		private UISprite[] outerFrameSprites = null;
		
		[SerializeField]
		private string helpTextKey;
		
		/// <summary>
		/// Set on press to one second past the current real time. A release counts as a click only
		/// before that moment. For example, a press at 10.0 gives 11.0, so a release at 10.4 clicks
		/// and a release at 11.2 does not.
		/// </summary>
		private float showToolTipFromTime = 0f;
		
		
		private Transform outerFrameTL = null;
		private Transform outerFrameTR = null;
		private Transform outerFrameBL = null;
		private Transform outerFrameBR = null;
		
		private void Awake()
		{
			InitIconContainerStartLocalPosition();
		}
		
		private bool iconContainerStartLocalPositionInited = false;
		
		/// <summary>
		/// This captures the icon's current position as its rest position. Call it only while the
		/// icon is not offset, otherwise the hover offset becomes the new baseline.
		/// </summary>
		public void InitIconContainerStartLocalPosition()
		{
			iconContainerStartLocalPositionInited = true;
			iconContainerStartLocalPosition = iconContainer.transform.localPosition;
		}
		
		private Vector3 IconContainerStartLocalPosition
		{
			get
			{
				// This covers ViewState being applied before Awake has run, so offsets are always
				// measured from a captured position.
				if(!iconContainerStartLocalPositionInited)
				{
					InitIconContainerStartLocalPosition();
				}
				
				return iconContainerStartLocalPosition;
			}
		}
		
		protected virtual void Start()
		{
			if(outerFrameContainer)
			{
				// Corners are found by sprite name. Sprites not named ul, ur, ll or lr are only
				// toggled with selection, not moved by LateUpdate.
				outerFrameSprites = outerFrameContainer.GetComponentsInChildren<UISprite>();
				foreach(var sprite in outerFrameSprites)
				{
					if(sprite.name == "ul")
						outerFrameTL = sprite.transform;
					else if(sprite.name == "ur")
						outerFrameTR = sprite.transform;
					else if(sprite.name == "ll")
						outerFrameBL = sprite.transform;
					else if(sprite.name == "lr")
						outerFrameBR = sprite.transform;
				}
			}
			
			blinkSprite = icon.GetComponent<BlinkSprite>();

			// The hint label shows the hotkey text only when hints are always shown and a key is
			// bound. In every other case the hint container is hidden.
			if(alwaysShowHints && HotkeyCombo.Key != KeyCode.None)
			{
				hintLabel.text = HotkeyCombo.HotKeyString();
			}
			else
			{
				if(HintContainer != null)
				{
					HintContainer.gameObject.SetActive(false);
				}
			}
			
			// Runs the setter once so the serialized selected and inactive flags reach the sprites
			// at startup.
			ViewState = ViewState; // Make sure we trigger the setter... goofy
			
			if(!string.IsNullOrEmpty(HelpTextKey))
			{
				Manager.GUIManager.RegisterHotKey(this);
			}
		}
		
		protected void OnDestroy()
		{
			if (Manager.GUIManager == null)
				return;
			
			Manager.GUIManager.UnregisterHotKey(this);
		}
		
		protected void OnDisable()
		{
		}
		
		/// <summary>
		/// Static, so it is shared by all buttons. The next OnPress on any button that gets past
		/// its earlier guards clears the flag and ignores that event.
		/// </summary>
		public static bool			skipNextEvent = false;

		public virtual string ToolTipText
		{
			get { return TooltipText; }
			set { TooltipText = value; }
		}
		
		public virtual string ExpandedToolTipText
		{
			get; set;
		}

		public UISprite IconSprite
		{
			get
			{
				return this.icon;
			}
		}

		public bool IsToggleButton
		{
			get
			{
				return this.isToggleButton;
			}
			set
			{
				this.isToggleButton = value;
				this.ViewState = this.ViewState;
			}
		}
		
		public bool Selected
		{
			get
			{
				return this.selected;
			}
			
			set
			{
				this.selected = value;
				// The corner sprites follow selection here. The ViewState call below sets them
				// again, but only while the button is active.
				if(outerFrameSprites != null)
				foreach(var outerSprite in outerFrameSprites)
				{
					outerSprite.enabled = value;
				}
				this.ViewState = this.ViewState;
			}
		}

		public bool ButtonActive
		{
			get { return !Inactive; }
			set { Inactive = !value; }
		}

		public bool Inactive
		{
			get
			{
				return this.inactive;
			}

			set
			{
				this.inactive = value;
				this.ViewState = this._viewState;
			}
		}

		public virtual string Icon
		{
			get 
			{
				return this.icon.spriteName;
			}
			set 
			{
				this.icon.spriteName = value;
			}
		}
		
		public void SetIconAtlas(UIAtlas atlas)
		{
			this.icon.atlas = atlas;
		}

		public virtual ButtonState ViewState
		{
			get
			{
				return this._viewState;
			}

			set
			{
				ButtonState viewState = value;

				// When active, the icon is raised by selectedOffset when selected or hovered. With
				// the default offset (0,5,0) that is 5 units up. A pressed, unselected button
				// stays at rest.
				if(!this.Inactive)
				{
					//Apply small offsets to top and bottom sprite to make the button feel more "physical"				
					if(this.selected || viewState == ButtonState.Hover)
					{
						if(iconContainer)
							iconContainer.transform.localPosition = IconContainerStartLocalPosition + this.selectedOffset;
					}
					else
					{
						if(iconContainer)
							iconContainer.transform.localPosition = IconContainerStartLocalPosition;
					}	

					if(outerFrameSprites != null)
					foreach(var sprite in outerFrameSprites)
					{
						sprite.enabled = selected;
					}
				}
				else 
				{
					if(iconContainer)
						iconContainer.transform.localPosition = IconContainerStartLocalPosition;
				}
				
				// The frame is hidden whenever the button is inactive. The icon drops to 0.15
				// alpha only when it is inactive and not selected, so an inactive selected button
				// keeps full alpha.
				if(!this.Inactive || this.Selected)
				{
					if(this.frame != null)
						this.frame.enabled = !this.Inactive;
					
					this.icon.alpha = 1.0f;	
				}
				else 
				{
					if(this.frame != null)
						this.frame.enabled = !this.Inactive;
					
					this.icon.alpha = 0.15f;
				}
				
				this._viewState = value;
			}
		}
		
		public bool Visible
		{
			get{ return this.gameObject.activeSelf; }
			set{ NGUITools.SetActive(this.gameObject, value); }
		}
		
		
		public bool Blink
		{
			get
			{
				return blinkSprite.enabled;
			}
			set
			{
				if(blinkSprite == null)	
					return;
				
				// Turning blinking off reapplies ViewState so the icon's alpha and position are
				// set again from the current state.
				if(value == false && blinkSprite.enabled == true)
				{
					blinkSprite.enabled = false;
					this.ViewState = this.ViewState;	
				}
				else if(value == true && blinkSprite.enabled == false)
				{
					blinkSprite.enabled = true;
				}
			}
		}
		
		public string HelpTextKey
		{
			get
			{
				return helpTextKey;
			}
		}
		
		public bool AlwaysShowHint
		{
			get
			{
				return alwaysShowHints;
			}
		}
		
	    public int ListPriority;
		
		public void OnHover(bool isOver)
		{
			OnHoverHandler(isOver);
		}
		
		public void OnHoverHandler(bool isOver)
		{
			// isOver is recorded before the selection guard, so press release and the expanded
			// tooltip still see the pointer position.
			this.isOver = isOver;
			if(!this.IsToggleButton)
			{
				if(this.Selected)
					return;
			}		
			
	        // The visual state changes even when inactive, but the hover sound and roll callbacks
	        // fire only for active buttons.
	        if (isOver)
	        {	
				this.ViewState = Button.ButtonState.Hover;
				if(!Inactive)
				{
					NGUITools.PlaySound(GUIAudio.Instance.HoverSound, SystemSettings.Instance.SfxVolume);
					onRollIn.Execute(this);
				}
	        }
	        else
	        {
				this.ViewState = Button.ButtonState.Normal;
				if(!Inactive)
					onRollOut.Execute(this);
	        }
		}

		public void OnPress(bool isDown)
		{
			if(Inactive)
				return;
			
			if(!this.IsToggleButton)
			{
				if(this.Selected)
					return;
			}
			
			if(skipNextEvent)
			{
				skipNextEvent = false;
				return;
			}
			
			// In NGUI, touch ID -1 is the left mouse button, so other buttons are ignored when
			// only left clicks are allowed.
			if(this.OnlyAllowLeftClick && UICamera.currentTouchID != -1)
			{
				return;
			}
			
			// These two guards keep down and up paired: a second down while pressed, or an up
			// without a prior down, is dropped.
			if (this.ViewState == ButtonState.Pressed && isDown)
			{
				//This should never happen, but sometimes it does.. probably when the NGUI scene is reloaded whilst the button is pressed
				return;
			}

	        if (this.ViewState != ButtonState.Pressed && !isDown)
	        {
				//Also, this shouldn't happen..but..
	            return;
	        }

			if(isDown)
			{
				showToolTipFromTime = Time.realtimeSinceStartup + 1.0f;
				
				this.ViewState = ButtonState.Pressed;
				onButtonDown.Execute(this);
			}
	        else
	        {		
				// onButtonUp fires wherever the pointer is released. onReleased also needs the
				// pointer still over the button (or touch input) and a release within one second
				// of the press.
				onButtonUp.Execute(this);
				this.ViewState = ButtonState.Normal;				
				if(isOver || (UICamera.current != null && UICamera.current.useTouch))
		        {
					if(showToolTipFromTime > Time.realtimeSinceStartup && showToolTipFromTime < float.MaxValue)
					{
		                NGUITools.PlaySound(GUIAudio.Instance.ClickSound, SystemSettings.Instance.SfxVolume);
						onReleased.Execute(this);
					}
		        }
	        }
		}

		public void OnTooltip(bool show)
		{
			if(inactive && !allowInactiveTooltip)
				return;
			
			// The plain tooltip shows or hides immediately. Any pending expanded tooltip is
			// cancelled and, if expanded text exists, rescheduled.
			onTooltip(show);
			
			if(extendedTooltipCoroutine != null)
			{
				StopCoroutine(extendedTooltipCoroutine);
			}
			
			if(!string.IsNullOrEmpty(this.ExpandedToolTipText))
			{
				extendedTooltipCoroutine = ShowExpandedTooltip(expandedToolTipDelay);
				StartCoroutine(extendedTooltipCoroutine);
			}
		}

		private System.Collections.IEnumerator ShowExpandedTooltip(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			
			// After the delay, the expanded tooltip appears only if the pointer is still over the
			// button. Clearing the field means the next OnTooltip has nothing to stop.
			if(isOver)
			{
				Tooltip.Show(this.ToolTipText, this.ExpandedToolTipText, this.HintContainer);
			}
			
			extendedTooltipCoroutine = null;
		}
		
		protected virtual void onTooltip(bool show)
		{
			if(show)
			{
				Tooltip.Show(this.ToolTipText, string.Empty, this.HintContainer);
			}
			else
			{
				Tooltip.Hide();
			}
		}

		public bool ShouldShowHotKey()
		{
			// True only when this component is enabled and its object is active in the hierarchy.
			if(!this.enabled)
				return false;			
			
			if(!this.gameObject.activeInHierarchy)
				return false;
					
			return true;
		}

		void Update()
		{
			if(Inactive)
				return;
			
			if(!this.IsToggleButton)
			{
				if(this.Selected)
					return;
			}

			// A gamepad activation resets the view to Normal and fires onReleased directly,
			// without the click sound or the one-second press window.
			if(HotkeyGamePad.Check())
			{
				this.ViewState = Button.ButtonState.Normal;
				onReleased.Execute(this);
			}
		}
		
		protected virtual void LateUpdate()
		{
			if(Selected)
			{
				// All selected buttons read one shared progress value, so their frames pulse
				// together. For example, with progress 2 the top-left corner sits at (-9,9) and
				// the bottom-right at (45,-45).
				float progress = GUIGlobalColorManager.Instance.ScaleProgress;
				
				if(outerFrameBL == null)
					return;
				
				outerFrameTL.localPosition = new Vector3(-7 - progress, 7 + progress, 0);
				outerFrameTR.localPosition = new Vector3(43 + progress, 7 + progress, 0);
				outerFrameBR.localPosition = new Vector3(43 + progress, -43 - progress, 0);
				outerFrameBL.localPosition = new Vector3(-7 - progress, -43 - progress, 0);
			}
		}
	}
}
