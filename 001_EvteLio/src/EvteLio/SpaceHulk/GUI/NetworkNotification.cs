/*
 * Drives one modal notification through static calls that forward to the instance registered in
 * Awake, so Awake must run before any Show call. Each Show variant picks its buttons, applies a
 * vertical offset, stores the description and handlers (replacing any earlier ones), hides the
 * in-game GUI and activates the object, whose OnEnable disables game input. It is dismissed by any
 * key or mouse event in press-any-key mode, or by the Back/Yes/No buttons, and the object is
 * hidden before the matching handler runs.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class NetworkNotification : MonoBehaviour
	{
		[SerializeField]
		private UILabel descriptionLabel;

		[SerializeField]
		private UILabel pressAnyKeyLabel;

		[SerializeField]
		private Transform cancelButton;

		[SerializeField]
		private Transform yesButton, noButton;

		public delegate void OnContinueDelegate();
		private OnContinueDelegate onContinueHandler;
		private OnContinueDelegate onCancelHandler;

		private static NetworkNotification instance = null;

		/// <summary>
		/// Starting Y positions captured in Awake, so SetYesNoOffset always works from the base
		/// position and offsets never add up across calls.
		/// </summary>
		private float buttonYStart;
		private float labelYStart;
		private bool userInterruptable = true;

		void Awake()
		{
			instance = this;
			transform.localPosition = Vector3.zero;
			IngameGUIManager.SetActive(gameObject, false);

			// If there is no yes button, buttonYStart stays 0.
			if (yesButton)
				buttonYStart = yesButton.localPosition.y;

			labelYStart = descriptionLabel.transform.localPosition.y;
		}

		void OnEnable()
		{
			if (InputManager.Instance != null)
				InputManager.Instance.DisableControls();
		}

		private void SetButtonVisibility(bool pressAnyKey, bool cancel, bool yes, bool no)
		{
			// Resetting the offset first keeps a previous yes/no layout from shifting the other
			// modes.
			SetYesNoOffset(0);

			pressAnyKeyLabel.enabled = pressAnyKey;
			cancelButton.gameObject.SetActive(cancel);
			yesButton.gameObject.SetActive(yes);
			noButton.gameObject.SetActive(no);
		}

		/// <summary>
		/// Moves the yes and no buttons and the description by the same amount from their start Y;
		/// ShowYesNo uses 30, which lifts all three 30 units.
		/// </summary>
		void SetYesNoOffset(float deltaY)
		{
			yesButton.localPosition = new Vector3( yesButton.localPosition.x, buttonYStart + deltaY, yesButton.localPosition.z);
			noButton.localPosition = new Vector3(noButton.localPosition.x, buttonYStart + deltaY, noButton.localPosition.z); 
			descriptionLabel.transform.localPosition = new Vector3(descriptionLabel.transform.localPosition.x, labelYStart + deltaY, descriptionLabel.transform.localPosition.z);
		}

		private void ShowNotification(string description, bool userInterruptable, OnContinueDelegate onContinueHandler)
		{
			// The any-key hint shows only when the notice can be interrupted. With false no button
			// is shown either, so the shown dismissal paths are closed and HideCurrent is needed.
			SetButtonVisibility(userInterruptable, false, false, false);
			InitNotification(description, userInterruptable, onContinueHandler, null);
		}

		private void ShowNotificationCancel(string description, bool userInterruptable, OnContinueDelegate onContinueHandler)
		{
			// The cancel button appears only if the notice can be interrupted; no cancel handler
			// is stored.
			SetButtonVisibility(false, userInterruptable, false, false);
			InitNotification(description, userInterruptable, onContinueHandler, null);
		}

		private void ShowNotificationYesNo(string description, bool userInterruptable, OnContinueDelegate onContinueHandler, OnContinueDelegate onCancelHandler)
		{
			SetButtonVisibility(false, false, userInterruptable, userInterruptable);
			SetYesNoOffset(30f);

			InitNotification(description, userInterruptable, onContinueHandler, onCancelHandler);
		}

		/// <summary>
		/// Stores the handlers and the interruptable flag that OnGUI and OnButtonClicked read
		/// later. On iPhone the hint text is replaced by the touchscreen wording.
		/// </summary>
		private void InitNotification(string description, bool userInterruptable, OnContinueDelegate onContinueHandler, OnContinueDelegate onCancelHandler  )
		{
			descriptionLabel.text = description;

			this.userInterruptable = userInterruptable;

			this.onContinueHandler = onContinueHandler;
			this.onCancelHandler = onCancelHandler;

			string text = Localizer.GetText("MP_TEXT_NOTIFICATION_PRESSANYKEY");
			if(Application.platform == RuntimePlatform.IPhonePlayer)
				text = Localizer.GetText("GAME_TEXT_TUTORIAL_TOUCHSCREEN");

			pressAnyKeyLabel.text = text;

			if (IngameGUIManager.Instance != null)
				IngameGUIManager.Instance.Hide(true);

			IngameGUIManager.SetActive(gameObject, true);
		}


		/// <summary>
		/// By default the notice can be interrupted and has no handler, so any key or click simply
		/// closes it.
		/// </summary>
		public static void Show(string description, bool userInterruptable = true, OnContinueDelegate onContinueHandler = null)
		{
			instance.ShowNotification(description, userInterruptable, onContinueHandler);
		}

		public static void ShowCancel(string description, bool userInterruptable, OnContinueDelegate onContinueHandler)
		{
			instance.ShowNotificationCancel(description, userInterruptable, onContinueHandler);
		}

		public static void ShowYesNo(string description, bool userInterruptable, OnContinueDelegate onContinueHandler, OnContinueDelegate onCancelHandler)
		{
			instance.ShowNotificationYesNo(description, userInterruptable, onContinueHandler, onCancelHandler);
		}

		public static void HideCurrent()
		{
			IngameGUIManager.SetActive(instance.gameObject, false);
		}

		/// <summary>
		/// It uses activeInHierarchy, so it also reports false when a parent is inactive.
		/// </summary>
		public static bool IsShown()
		{
			return instance.gameObject.activeInHierarchy;
		}

		void OnGUI()
		{
			// Every key and mouse event is consumed while the notice is shown, even one that
			// cannot be dismissed, so other OnGUI code does not see it.
			if( Event.current.isKey || Event.current.isMouse)
			{
				// The label check limits any-key dismissal to the plain Show mode; the cancel and
				// yes/no modes close only through their buttons.
				if(userInterruptable && pressAnyKeyLabel.enabled)
				{
                    // Hidden before the handler runs, so a notice the handler shows stays shown.
                    IngameGUIManager.SetActive(gameObject, false);

                    if (onContinueHandler != null)
					    onContinueHandler();
                }

                Event.current.Use();
			}
		}

		void OnButtonClicked (MonoBehaviour sender)
		{
			// BackButton and YesButton both confirm and run the continue handler; NoButton runs
			// the cancel handler, which is null except after ShowYesNo.
			if (sender.name == "BackButton" || sender.name == "YesButton")
			{
                IngameGUIManager.SetActive(gameObject, false);

                if (onContinueHandler != null)
				    onContinueHandler();
            }
			else if( sender.name == "NoButton")
			{
                IngameGUIManager.SetActive(gameObject, false);

				if (onCancelHandler != null)
				    onCancelHandler();
            }
		}

	}

}
