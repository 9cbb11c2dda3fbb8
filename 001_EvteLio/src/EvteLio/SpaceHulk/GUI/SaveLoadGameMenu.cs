/*
 * Runs a single-player save or load screen, chosen by the serialized state, that lists save slots
 * as selectable rows with a confirmation popup. Each time the screen is shown, InitButtons
 * rebuilds the rows from SaveGameController, closes the popup and clears the selection, and
 * InitState then sets the title and button text. Mouse handlers and the keyboard handling in
 * Update share the selection, the popup state and the double-click flag. Each confirmed delete or
 * save goes back through InitButtons so the list matches the stored slots.
 */
using System.Collections;
using EvteLio.Helpers;
using UnityEngine;
using System.Collections.Generic;

namespace EvteLio.SpaceHulk.GUI
{
	public class SaveLoadGameMenu : GUIScreen
	{
		#region Nested Types

		private enum MenuState
		{
			Save,
			Load
		}

		private enum PopupPanelState
		{
			Closed,
			Delete,
			Overwrite,
			Save

		}

		#endregion

		#region Fields

		[SerializeField]
		private GameObject contentPanel;

		[SerializeField]
		private GameObject popupPanel;

		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UILabel popupPanelLabel;

		[SerializeField]
		private UIInput popupPanelInputField;

		[SerializeField]
		private MenuButton saveLoadButton;

		[SerializeField]
		private MenuButton deleteButton;

		[SerializeField]
		private SaveGameSlot saveGameSlotPrefab;

		[SerializeField]
		private MenuState state;

		[SerializeField]
		private UIScrollView scrollView;

		[SerializeField]
		private UIScrollBar scrollBar;

		[SerializeField]
		private float slotHeight = 100;

		private SaveGameSlot selectedSaveGameSlot;
		private PopupPanelState popupPanelState;
		private List<SaveGameSlot> saveGameSlots = new List<SaveGameSlot>();
		/// <summary>
		/// The slot id a new save is written to, one more than the largest existing id.
		/// </summary>
		private int nextEmptySlot;
		/// <summary>
		/// True for 0.2 seconds after a row is pressed; a second press on the same row in that
		/// window acts as the main button.
		/// </summary>
		private bool doubleClickOn;

		/// <summary>
		/// Not reset when the selection is cleared, which lets a delete reselect a row near the old
		/// position.
		/// </summary>
		private int selectedSaveGameSlotIndex = -1;

		#endregion

		#region Methods
		private void InitState()
		{
			switch (state)
			{
				case MenuState.Save:
					titleLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_LOAD_SAVEGAME");
					saveLoadButton.Text = Localizer.GetText("GAME_BUTTON_OPTIONS_SAVE");
					break;
				case MenuState.Load:
					titleLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_LOAD_LOADGAME");
					saveLoadButton.Text = Localizer.GetText("GAME_BUTTON_OPTIONS_LOAD");
					break;
			}
		}

		private void InitButtons()
		{
			contentPanel.transform.DestroyAllChildren();

			var slots = SaveGameController.Instance.GetSlotsAll(GameType.Single);
			var largestslotId = 0; //we should not rely on the slots being consecutive numbers!
			saveGameSlots.Clear();

			for (int i = 0; i < slots.Count; i++)
			{
				var slot = slots[i];
				var button = NGUITools.AddChild(contentPanel, saveGameSlotPrefab.gameObject).GetComponent<SaveGameSlot>();
				button.SetSaveSlot(slot);
				// Set OnPress event handler for the button to OnSaveSlotPressed:
				button.SetOnPressEvent("OnSaveSlotPressed", gameObject);

				// Stacks rows downward: with slotHeight 100 the third row (i = 2) sits at y =
				// -200.
				button.transform.localPosition = new Vector2(0, i*(-slotHeight));
				if (slot.SlotId > largestslotId)
				{
					largestslotId = slot.SlotId;
				}
				saveGameSlots.Add(button);

			}

			// For ids 1, 4 and 2 this gives 5; with no slots it gives 1.
			nextEmptySlot = largestslotId + 1;

			SetPopupPanelState(PopupPanelState.Closed);
			SelectSaveGameSlot(null, true);
		}

		protected override void OnShowHandler()
		{
			InitButtons();
			// Runs after InitButtons, whose cleared selection has already set the button state;
			// this adds the title and the mode's button text.
			InitState();
		}

		void Update()
		{
			if (State != ScreenStates.In)
				return;

			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (popupPanelState != PopupPanelState.Closed)
				{
					OnPopupNoButtonPressed();
				}
				else
				{
					OnBackButtonPressed();
				}
			}
			if (Input.GetKeyDown(KeyCode.Return))
			{
				if (popupPanelState != PopupPanelState.Closed)
				{
					OnPopupYesButtonPressed();
				}
				else
				{
					OnSaveLoadButtonPressed();
				}
			}
			// Not gated on the popup, so Delete also replaces an open popup with the delete
			// prompt.
			if (selectedSaveGameSlot != null && Input.GetKeyDown(KeyCode.Delete))
			{
				OnDeleteButtonPressed();
			}
			if (popupPanelState == PopupPanelState.Closed && Input.GetKeyDown(KeyCode.UpArrow))
			{
				MoveSelection(-1);
			}
			if (popupPanelState == PopupPanelState.Closed && Input.GetKeyDown(KeyCode.DownArrow))
			{
				MoveSelection(1);
			}
		}

		void MoveSelection(int direction)
		{
			if (saveGameSlots.Count > 0)
			{
				if (selectedSaveGameSlot == null)
				{
					// With nothing selected, either arrow jumps to the last row.
					selectedSaveGameSlotIndex = saveGameSlots.Count - 1;
				}
				else
				{

					selectedSaveGameSlotIndex += direction;
					// Clamping stops at the ends: with 3 rows, Down from index 2 stays on 2.
					selectedSaveGameSlotIndex = Mathf.Clamp(selectedSaveGameSlotIndex, 0, saveGameSlots.Count - 1);
				}

				SelectSaveGameSlot(saveGameSlots[selectedSaveGameSlotIndex], true);
			}
		}

		private void SelectSaveGameSlot(SaveGameSlot saveGameSlot, bool autoAdjustContentPosition)
		{

			if (selectedSaveGameSlot != null)
			{
				selectedSaveGameSlot.Menubutton.State = MenuButton.ButtonState.Active;
			}

			if (saveGameSlot != null)
			{
				selectedSaveGameSlot = saveGameSlot;
				selectedSaveGameSlot.Menubutton.State = MenuButton.ButtonState.Selected;
				deleteButton.State = MenuButton.ButtonState.Active;
				switch (state)
				{
					case MenuState.Save:
						saveLoadButton.Text = Localizer.GetText("MENU_BUTTON_OVERWRITE");
						break;
					case MenuState.Load:
						saveLoadButton.State = MenuButton.ButtonState.Active;
						break;
				}

				selectedSaveGameSlotIndex = saveGameSlots.IndexOf(selectedSaveGameSlot);

				if (autoAdjustContentPosition)
				{
					// Maps the index onto the scroll bar: index 2 of 5 rows gives 2/4 = 0.5.
					scrollBar.value = (selectedSaveGameSlotIndex/((float) (saveGameSlots.Count - 1)));
				}
			}
			else
			{
				selectedSaveGameSlot = null;
				deleteButton.State = MenuButton.ButtonState.Inactive;
				switch (state)
				{
					case MenuState.Save:
					{
						saveLoadButton.Text = Localizer.GetText("GAME_BUTTON_OPTIONS_SAVE");
						break;
					}
					case MenuState.Load:
						saveLoadButton.State = MenuButton.ButtonState.Inactive;
						break;
				}

				if (autoAdjustContentPosition)
				{
					scrollBar.value = 0;
				}
			}

			// Applied last, so with fewer than 8 rows the bar is always at the top, including the
			// one-row case where the division above has a zero divisor.
			if (saveGameSlots.Count < 8)
			{
				scrollBar.value = 0;
			}
		}

		/// <summary>
		/// Overwrite and Delete read the selected row's name, so they need a selection; Save clears
		/// and focuses the input field and is the only state that shows it.
		/// </summary>
		private void SetPopupPanelState(PopupPanelState state)
		{
			popupPanelState = state;
			
			if (state == PopupPanelState.Closed)
			{
				popupPanel.SetActive(false);
				return;
			}

			popupPanel.SetActive(true);
			string text = string.Empty;
			bool showInputField = false;

			switch (state)
			{
				case PopupPanelState.Overwrite:
					text = "MENU_TEXT_SAVEGAME_OVERWRITE";
					popupPanelLabel.text = Localizer.GetText(text) + "\n\n\"" + selectedSaveGameSlot.Slot.SlotName + "\"";
					break;
				case PopupPanelState.Save:
					text = "MENU_TEXT_SAVEGAME_NEWSAVE";
					popupPanelLabel.text = Localizer.GetText(text);
					showInputField = true;
					popupPanelInputField.value = string.Empty;
					popupPanelInputField.SelectLabel();
					break;
				case PopupPanelState.Delete:
					text = "MENU_TEXT_SAVEGAME_DELETE";
					popupPanelLabel.text = Localizer.GetText(text) + "\n\n\"" + selectedSaveGameSlot.Slot.SlotName + "\"";
					break;
			}

			popupPanelInputField.gameObject.SetActive(showInputField);
		}

		private IEnumerator DoubleClickTimer()
		{
			doubleClickOn = true;
			yield return new WaitForSeconds(0.2f);
			doubleClickOn = false;
		}
		#endregion

		#region Event handlers
		public void OnBackgroundPressed()
		{
			SelectSaveGameSlot(null, false);
		}

		private void OnSaveSlotPressed(MonoBehaviour sender)
		{
			var slot = sender.GetComponent<SaveGameSlot>();

			// A second press on the already selected row within the 0.2-second window acts like
			// the main button.
			if (doubleClickOn && slot == selectedSaveGameSlot)
			{
				OnSaveLoadButtonPressed();
			}
			else
			{
				SelectSaveGameSlot(slot, false);
				// The timer is started by name so that StopCoroutine with the same name can cancel
				// the previous window.
				StopCoroutine("DoubleClickTimer");
				StartCoroutine("DoubleClickTimer");
			}
		}

		private void OnSaveLoadButtonPressed()
		{
			// In Save mode the button never writes directly; it opens a new-save or overwrite
			// confirmation depending on the selection.
			if (state == MenuState.Save)
			{
				if (selectedSaveGameSlot == null)
				{
					// save to a empty slot
					SetPopupPanelState(PopupPanelState.Save);
				}
				else
				{
					//user have to confirm the overwrite
					SetPopupPanelState(PopupPanelState.Overwrite);
				}
			}
			else if (state == MenuState.Load)
			{
				if (selectedSaveGameSlot == null)
					return;
				FadeScreenController.Instance.LoadSaveGame(selectedSaveGameSlot.Slot.SlotId);
			} 
		}

		private void OnDeleteButtonPressed()
		{
			SetPopupPanelState(PopupPanelState.Delete);
		}

		private void OnBackButtonPressed()
		{
			GUIScreenManager.Instance.GotoPreviousState();
		}

		private void OnPopupYesButtonPressed()
		{
			if (popupPanelState == PopupPanelState.Delete)
			{
				SaveGameController.Instance.DeleteSlot(selectedSaveGameSlot.Slot.SlotId);
				// InitButtons clears the selection but keeps selectedSaveGameSlotIndex, so the
				// next lines reselect the same position, clamped: deleting index 3 of 4 rows
				// leaves 3 rows and selects index 2.
				InitButtons();
				// Set selection:
                if (saveGameSlots.Count > 0)
                {
                    if ((selectedSaveGameSlotIndex > (saveGameSlots.Count - 1)))
                    {
                        selectedSaveGameSlotIndex = saveGameSlots.Count - 1;
                    }
                    SelectSaveGameSlot(saveGameSlots[selectedSaveGameSlotIndex], true);
                }
			}
			else if (popupPanelState == PopupPanelState.Overwrite)
			{
				SaveGameController.Instance.SaveGame(selectedSaveGameSlot.Slot.SlotId, selectedSaveGameSlot.Slot.SlotName);
				InitButtons();//need to recheck the states after this activity
			}
			else if (popupPanelState == PopupPanelState.Save)
			{
				// Creates a new slot under nextEmptySlot with the name typed into the popup.
				SaveGameController.Instance.SaveGame(nextEmptySlot, popupPanelInputField.value);
				InitButtons();//need to recheck the states after this activity
			}
		}

		private void OnPopupNoButtonPressed()
		{
			SetPopupPanelState(PopupPanelState.Closed);
		}

		public void OnInputFieldSubmit()
		{
			// Submitting the text field confirms the popup like the Yes button.
			OnPopupYesButtonPressed();
		}
		#endregion
	}
}
