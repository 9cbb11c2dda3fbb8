/*
 * Options screen inside the GUIScreen flow. A column of section buttons sits on the left, and the
 * right panel shows one section at a time. OnAwake stores the right panel's local position and
 * rotation. ShowLanguagePanel moves that panel to x = 0 with no rotation, hides the left column
 * and back button, and flags LanguagePanel to report to the main menu. OnEnable puts back the
 * stored layout, shows the left column and back button, and opens the audio section. The back
 * button or Escape returns to the previous screen state through GUIScreenManager.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class OptionsMenuScreen : GUIScreen 
	{
		#region Public members
		#endregion

		#region Private members
		[SerializeField]
		private GameObject audioPanel;
		[SerializeField]
		private GameObject videoPanel;
		[SerializeField]
		private GameObject videoAdvancedPanel;
		[SerializeField]
		private GameObject gameplayPanel;
		[SerializeField]
		private GameObject inputPanel;
		[SerializeField]
		private GameObject languagePanel;
		[SerializeField]
		private GameObject creditsPanel;
		
		[SerializeField]
		private GameObject backButton;

		[SerializeField]
		private MenuButton audioButton;
		[SerializeField]
		private MenuButton videoButton;
		[SerializeField]
		private MenuButton videoAdvancedButton;
		[SerializeField]
		private MenuButton gameplayButton;
		[SerializeField]
		private MenuButton inputButton;
		[SerializeField]
		private MenuButton languageButton;
		[SerializeField]
		private MenuButton creditsButton;

		[SerializeField]
		private UIGrid buttonsGrid;

		[SerializeField]
		private UIPanel leftPanel;
		[SerializeField]
		private UIPanel rightPanel;

		/// <summary>
		/// Shown section and its highlighted button. The Switch methods deactivate and un-highlight
		/// the previous pair.
		/// </summary>
		private GameObject currentPanel;
		private MenuButton currentSelectedButton;

		/// <summary>
		/// Layout captured once in OnAwake so OnEnable can undo what ShowLanguagePanel changes.
		/// </summary>
		private Vector3 rightPanelLocalPosition;
		private Quaternion rightPanelLocalRotation;

		#endregion

		#region GUIScreen overrides
		/// <summary>
		/// Called on Awake
		/// </summary>
		protected override void OnAwake()
		{
			this.SwitchSelectedButton(audioButton);
			this.SwitchSelectedPanel(audioPanel);

			rightPanelLocalPosition = rightPanel.transform.localPosition;
			rightPanelLocalRotation = rightPanel.transform.localRotation;

			// Temp until we add new languages
			languageButton.gameObject.SetActive(false);
		}

		#endregion


		#region Implementation
		// Update is called once per frame
		private void Update()
		{
			// Escape is honoured only while the screen is fully in, not during transitions.
			if (this.State == ScreenStates.In && Input.GetKeyDown(KeyCode.Escape))
				this.OnBackButtonPressed();
		}

		/// <summary>
		/// Hides all panels and keeps a clean state.
		/// </summary>
		private void HideAll()
		{
			// If setting one panel throws, the panels after it keep their state and the error is
			// only logged.
			try
			{
				this.audioPanel.SetActive(false);
				this.videoPanel.SetActive(false);
				this.videoAdvancedPanel.SetActive(false);
				this.gameplayPanel.SetActive(false);
				this.inputPanel.SetActive(false);
				this.languagePanel.SetActive(false);
				this.creditsPanel.SetActive(false);
			}
			catch (System.Exception e)
			{
				Debug.LogError("Exception in OptionsMenuScreen:HideAll: " + e.Message + " " + e.StackTrace);
			}
		}

		/// <summary>
		/// Marks the new button as the selected one.
		/// </summary>
		/// <param name="newButton">The new selected button.</param>
		private void SwitchSelectedButton(MenuButton newButton)
		{
			if (this.currentSelectedButton != null)
			{
				this.currentSelectedButton.State = MenuButton.ButtonState.Active;
			}

			this.currentSelectedButton = newButton;
			this.currentSelectedButton.State = MenuButton.ButtonState.Selected;
		}

		/// <summary>
		/// Switches the selected panel.
		/// </summary>
		/// <param name="newPanel">The new panel.</param>
		private void SwitchSelectedPanel(GameObject newPanel)
		{
			if (this.currentPanel != null)
			{
				this.currentPanel.SetActive(false);
			}

			this.currentPanel = newPanel;
			this.currentPanel.SetActive(true);
		}



		/// <summary>
		/// Shows only (and starts in) the language panel.
		/// </summary>
		public void ShowLanguagePanel()
		{
			// Opens the screen in language-only mode, for example on first start from the main
			// menu.
			Screen.showCursor = true;
			this.Show();
			this.HideAll();
			this.leftPanel.gameObject.SetActive(false);
			this.backButton.SetActive(false);

			LanguagePanel lp = this.languagePanel.GetComponent<LanguagePanel>();
			// Centres the right panel horizontally and clears its rotation while no left column is
			// shown.
			rightPanel.transform.localPosition = new Vector3(0, rightPanel.transform.localPosition.y, rightPanel.transform.localPosition.z);
			rightPanel.transform.localRotation = Quaternion.identity;
			if (lp)
			{
				lp.MainMenuCallback = true;
			}

			this.SwitchSelectedButton(this.languageButton);
			this.SwitchSelectedPanel(this.languagePanel);
		}
		#endregion

		#region Callbacks
		private void OnEnable()
		{
			this.HideAll();
			this.leftPanel.gameObject.SetActive(true);
			this.backButton.SetActive(true);
			rightPanel.transform.localPosition = rightPanelLocalPosition;
			rightPanel.transform.localRotation = rightPanelLocalRotation;

			this.SwitchSelectedButton(this.audioButton);
			this.SwitchSelectedPanel(this.audioPanel);
		}

		/// <summary>
		/// Called by FKeditor button component when this button has been clicked.
		/// </summary>
		/// <param name="sender">The sender.</param>
		private void OnButtonClicked(MonoBehaviour sender)
		{
			// backButton is a GameObject, so it is matched by GameObject. The section buttons are
			// MenuButton components and are matched by reference.
			if (sender.gameObject == this.backButton.gameObject)
			{
				this.OnBackButtonPressed();
			}
			else if (sender == this.audioButton)
			{
				this.SwitchSelectedButton(this.audioButton);
				this.SwitchSelectedPanel(this.audioPanel);
			}
			else if (sender == this.videoButton)
			{
				this.SwitchSelectedButton(this.videoButton);
				this.SwitchSelectedPanel(this.videoPanel);
			}
			else if (sender == this.videoAdvancedButton)
			{
				this.SwitchSelectedButton(this.videoAdvancedButton);
				this.SwitchSelectedPanel(this.videoAdvancedPanel);
			}
			else if (sender == this.gameplayButton)
			{
				this.SwitchSelectedButton(this.gameplayButton);
				this.SwitchSelectedPanel(this.gameplayPanel);
			}
			else if (sender == this.inputButton)
			{
				this.SwitchSelectedButton(this.inputButton);
				this.SwitchSelectedPanel(this.inputPanel);
			}
			else if (sender == this.languageButton)
			{
				this.SwitchSelectedButton(this.languageButton);
				this.SwitchSelectedPanel(this.languagePanel);
			}
			else if (sender == this.creditsButton)
			{
				this.SwitchSelectedButton(this.creditsButton);
				this.SwitchSelectedPanel(this.creditsPanel);
			}
		}

		private void OnBackButtonPressed()
		{
			// Used by both the back button and Escape.
			GUIScreenManager.Instance.GotoPreviousState();
		}

		/// <summary>
		/// Called OnDisable.
		/// </summary>
		private void OnDisable()
		{
			this.HideAll();
		}
		#endregion

		protected override void OnTransitionInFinishHandler() {
			// Resets scale to 1 once the transition-in completes.
			transform.localScale = Vector3.one;
		}
	}
}
