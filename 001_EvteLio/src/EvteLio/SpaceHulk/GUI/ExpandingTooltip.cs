/*
 * A tooltip panel that fades in, can grow its background to fit text, fades out, and places itself
 * next to a target object in screen space. Alpha and height animations are coroutines stepped by
 * Time.deltaTime. ResetTooltip stops them all and restores the start height and alphas. Subclasses
 * hook in through OnAwake, OnExpandBegin, OnExpandComplete and OnShowToolTip and use the protected
 * fade and text helpers. Text height is measured on a hidden label kept at the same position as
 * the visible one.
 */
namespace EvteLio.SpaceHulk.GUI
{
	using System;
	using System.Collections;
	using UnityEngine;

	public class ExpandingTooltip : MonoBehaviour
	{
		public bool Expanded
		{
			get; private set;
		}
		
		public bool FadingOut
		{
			get; private set;
		}

		public bool Open
		{
			get
			{
				// True while the panel is even partly visible, including during a fade-out.
				return panel.alpha > 0;
			}
		}
		
		[SerializeField]
		private UILabel titleLabel;
		
		[SerializeField]
		private UILabel textLabel;

		[SerializeField]
		private UILabel textLabelHidden;
		
		[SerializeField]
		private UIWidget background;
		
		[SerializeField]
		private UIWidget buttonsPanel;
		
		[SerializeField]
		private float expandSpeed = 1;

		/// <summary>
		/// The end height used by ExpandTooltip when changeHeight is false.
		/// </summary>
		private int targetHeight = 500;
		
		[SerializeField]
		private float panelFadeSpeed = 1;

		[SerializeField]
		private float contentsFadeSpeed = 1;
		
		[SerializeField]
		private Vector2 positionOffset;

		[SerializeField]
		private float expandAcceleration;

		[SerializeField]
		private bool swapOffsetBasedOnLocation;
		
		[SerializeField]
		private bool dontChangeXPos;
		
		protected Vector3 textStartPosition;
		/// <summary>
		/// Padding added to measured text height: the normal value is used by SetText, the expanded
		/// one by ExpandTooltip.
		/// </summary>
		protected int normalContentHeight = 50;
		protected int expandedContentHeight = 50;
		
		private int startHeight;
		private UIRect panel;
		private IEnumerator textFader;
		private IEnumerator panelFader;
		/// <summary>
		/// Set by ExpandTooltip and written into the label by Expander once the target height is
		/// reached.
		/// </summary>
		private string afterExpandText = String.Empty;
		private bool positionLockOn;
		private GameObject positionLockObject;

		public Action OnConfirmEvent;
		public Action OnCancelEvent;
		
		// Can correct y position calculation errors caused by y offset
		protected int extraHeightOutsideOfBackground;
		
		private bool automaticYOffAdjustement;
		
		private void Awake()
		{
			// The label's scene position is captured before anything moves it; the reset then puts
			// both labels there, so the hidden label measures from the same y.
			textStartPosition = textLabel.transform.localPosition;
			ResetTextLabelPosition();
			
			// Must be fetched before ResetTooltip, which writes panel.alpha.
			panel = GetComponent<UIPanel>();
			
			// The scene height of the background is what ResetTooltip restores.
			startHeight = background.height;
			ResetTooltip();
			
			OnAwake();
		}
		
		protected virtual void OnAwake()
		{
		}
			
		private void Update()
		{
			if (Open && positionLockOn)
			{
				// Re-placed every frame while locked by SetNextToPermanent and visible.
				SetNextToScreenSpace(positionLockObject);
			}
		}

		protected virtual void OnExpandBegin()
		{
		}

		protected virtual void OnExpandComplete()
		{
		}

		protected virtual void OnShowToolTip()
		{
		}
		
		private IEnumerator Expander(int expandHeight)
		{
			OnExpandBegin();

			// Height is accumulated in a float so per-frame increments smaller than a pixel still
			// add up; the int background height would drop them.
			float tempHeight = background.height;
			float speed = expandSpeed;
			while (true)
			{
				tempHeight = tempHeight + Time.deltaTime * speed;
				background.height = (int) tempHeight;
				// Speed grows by expandAcceleration per second, so growth speeds up over time;
				// with expandSpeed 300 at 60 fps, the first step is about 5 pixels.
				speed = speed + Time.deltaTime * expandAcceleration;
				
				// Finishes only once the height goes past the target. A background already taller
				// than expandHeight is clamped down to it on the first frame.
				if (background.height > expandHeight)
				{
					background.height = expandHeight;
					OnExpandComplete();
					
					if (afterExpandText != string.Empty)
					{
						// False keeps SetText from recomputing the height that was just expanded
						// to.
						SetText(afterExpandText, false);
					}

					break;
				}
				
				yield return null;
			}
			yield return true;
		}
		
		protected void FadeButtonsIn()
		{
			StartCoroutine(FadeWidget(buttonsPanel, contentsFadeSpeed));
		}

		protected void FadeTextIn()
		{
			FadeText(FadeWidget(textLabel, contentsFadeSpeed));
		}
		
		protected void FadeTextOut()
		{
			FadeText(FadeWidget(textLabel, -contentsFadeSpeed));
		}

		protected void FadeText(IEnumerator fader)
		{
			// The previous text fade is stopped so two faders do not fight over the label alpha.
			if (textFader != null)
			{
				StopCoroutine(textFader);
			}
			
			textFader = fader;
			StartCoroutine(textFader);
		}

		protected void FadePanelIn()
		{
			FadePanel(FadeWidget(panel, panelFadeSpeed));
		}
		
		protected void FadePanelOut()
		{
			FadingOut = true;
			FadePanel(FadeWidget(panel, -panelFadeSpeed));

			// Coroutines can only start on an active GameObject, so the wait for full transparency
			// is skipped when the object is inactive.
			if (gameObject.activeSelf)
			{
				StartCoroutine(DeactivateAfterHidden());
			}
		}
		
		protected void FadePanel(IEnumerator fader)
		{
			// The fader is stored even when the object is inactive, but it is only started when
			// the object is active.
			panelFader = fader;
			
			if (gameObject.activeSelf)
			{
				StartCoroutine(panelFader);
			}
		}
		
		private IEnumerator DeactivateAfterHidden()
		{
			while (panel.alpha > 0f)
			{
				yield return null;
			}

			// Once fully transparent, the tooltip goes back to its start height and alphas.
			ResetTooltip();
		}

		protected IEnumerator FadeWidget(UIRect widget, float speed)
		{
			while (true)
			{
				// Alpha changes by speed per second and is clamped to 0..1, which ends the
				// coroutine; at speed 2 a full fade takes 0.5 seconds.
				widget.alpha = widget.alpha + Time.deltaTime * speed;
				
				if (widget.alpha <= 0)
				{
					widget.alpha = 0;
					break;
				}
				
				if (widget.alpha >= 1)
				{
					widget.alpha = 1;
					break;
				}
				yield return null;
			}
		}
		
		protected void SetTitle(string text)
		{
			titleLabel.text = text;
		}
		
		protected void SetText(string text, bool changeHeight)
		{
			textLabel.text = text;
			
			if (changeHeight)
			{
				// Replaces the background height with the measured text height plus normal
				// padding.
				background.height = GetTextHeight(text, normalContentHeight);
			}
		}

		protected void SetTextLabelPosition(Vector3 position)
		{
			textLabel.transform.localPosition = position;
			textLabelHidden.transform.localPosition = position;			
		}
		
		protected void ResetTextLabelPosition()
		{
			SetTextLabelPosition(textStartPosition);
		}
		
        public void ShowTooltip()
		{
			ResetTooltip();
			FadePanelIn();
			OnShowToolTip();
		}

		public void ExpandTooltip(string text, bool changeHeight)
		{
			Expanded = true;
			afterExpandText = text;
			
			// if we don't want to change height, then it just stays the default height
			int endHeight = targetHeight;
			if (changeHeight)
			{
				endHeight = GetTextHeight(text, expandedContentHeight);
			}
			
			StartCoroutine(Expander(endHeight));
		}

		/// <summary>
		/// Result = -(hidden label local y) + text height + padding; for example, label y -40, text
		/// 120, padding 50 gives 210, and empty or null text gives 40 + 50 = 90.
		/// </summary>
		private int GetTextHeight(string text, int endHeight)
		{
			if (string.IsNullOrEmpty(text))
			{
				return (int) (-textLabelHidden.transform.localPosition.y + endHeight);
			}
			
			textLabelHidden.text = text;
			
			return (int) (-textLabelHidden.transform.localPosition.y + textLabelHidden.height + endHeight);
		}
		
		public virtual void HideTooltip()
		{
			// Stops every coroutine, including an expansion in progress, before the fade-out
			// starts.
			StopAllCoroutines();
			FadePanelOut();
		}

		public void ResetTooltip()
		{
			// All coroutines stop first so a running fade or expansion cannot overwrite the values
			// set below.
			StopAllCoroutines();
			
			FadingOut = false;			
			panel.alpha = 0;
			Expanded = false;
			background.height = startHeight;
			textLabel.alpha = 1;
			// Buttons start invisible; FadeButtonsIn is what reveals them.
			buttonsPanel.alpha = 0;
		}

		public void SetNextToScreenSpace(GameObject go)
		{
			float startX = transform.position.x;
			float startZ = transform.position.z;

			float pixelSizeAdjustment = UIRoot.GetPixelSizeAdjustment(this.gameObject);
			
			UICamera camera = UICamera.FindCameraForLayer (gameObject.layer);
			Vector3 ourScreenPos = camera.camera.WorldToScreenPoint (go.transform.position);
			// The offset is set in UI units and divided by the pixel size adjustment to turn it
			// into screen pixels.
			Vector3 offset = (Vector3)(positionOffset / pixelSizeAdjustment);
			
			if (swapOffsetBasedOnLocation && ourScreenPos.x > (Screen.width / 2))
			{
				// When the target is in the right half of the screen, the horizontal offset is
				// mirrored so the tooltip opens toward the left.
				offset.x *= -1;
			}
						
			Vector3 targetPos = ourScreenPos + offset;

			float upperBorder = 0;
			
			if (automaticYOffAdjustement)
			{
				upperBorder = GameScreen.Instance.GetSquadPanelUpperBorderScreenY();
			}
			
			float backgroundHeight = (background.height + extraHeightOutsideOfBackground) / pixelSizeAdjustment;
			
			float tooltipSpaceTop = targetPos.y - backgroundHeight;
			// Screen y grows upward, so targetPos.y - height is the tooltip's bottom edge. For
			// example, y 100, height 150 and border 0 give -50, so y is raised to 150.
			if (tooltipSpaceTop < upperBorder)
			{
				targetPos = new Vector3(targetPos.x, upperBorder + backgroundHeight, targetPos.z);
			}

			// Cast the position back
			targetPos = camera.camera.ScreenToWorldPoint (targetPos);

			if (dontChangeXPos)
			{
				targetPos.x = startX;
			}
			
			// Depth always stays at its original z; x stays put as well when dontChangeXPos is
			// set.
			targetPos.z = startZ;
			transform.position = targetPos;
		}

		public void SetNextToPermanent(GameObject go)
		{
			positionLockOn = true;
			positionLockObject = go;
			SetNextToScreenSpace(go);
		}

		public void SetAutomaticYOffsetCalculation(bool on)
		{
			automaticYOffAdjustement = on;
		}

		private void OnConfirmPressed()
		{
			// Confirm clears the tooltip at once without a fade before raising its event, while
			// cancel fades out first.
			ResetTooltip();
			
			if (OnConfirmEvent != null)
			{
				OnConfirmEvent();
			}
		}

		private void OnCancelPressed()
		{
			HideTooltip();

			if (OnCancelEvent != null)
			{
				OnCancelEvent();
			}
		}
		
		public void HideText()
		{
			textLabel.alpha = 0;

			if (textFader != null)
			{
				// The running text fade is stopped so it cannot bring the alpha back up.
				StopCoroutine(textFader);
			}
		}
	}
}
