/*
 * Pause menu opened over a running mission. Its left column of buttons picks which right-hand
 * panel is shown: options, save, load, or a yes/no confirmation shared by quit and restart. Each
 * time it is enabled it hides the in-game GUI, takes the mouse, rebuilds the save and load slot
 * lists, and picks the quit warning text. For a networked versus game that is online, that text
 * depends on whether the opponent is still connected. Clicking a slot only remembers it and
 * enables the overwrite or load button; that button then sends the remembered slot id to
 * SaveGameController. Resume saves the options, hides the menu and brings the in-game GUI back,
 * and disabling releases the mouse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.Multiplayer;
using GarroTix.NetworkedCombatSystem;
using EvteLio.Helpers;

namespace EvteLio.SpaceHulk.GUI
{
	public class IngameMenu : MonoBehaviour
	{

		[SerializeField]
		private MenuButton saveButton;
		[SerializeField]
		private MenuButton loadButton;
		[SerializeField]
		private MenuButton optionsButton;
		[SerializeField]
		private MenuButton restartButton;
		[SerializeField]
		private MenuButton quitButton;

		[SerializeField]
		private GameObject optionsPanel;
		[SerializeField]
		private GameObject savePanel;
		[SerializeField]
		private GameObject loadPanel;
		[SerializeField]
		private GameObject areYouSurePanel;

		[SerializeField]
		private MenuButton saveGameOverwriteButton;
		[SerializeField]
		private UIScrollView saveGameSlotContainer;
		[SerializeField]
		private GameObject saveSlotButtonPrefab;
		[SerializeField]
		private UILabel saveEmptyLabel;
		[SerializeField]
		private MenuButton loadGameButton;
		[SerializeField]
		private UIScrollView loadGameSlotContainer;
		[SerializeField]
		private UILabel loadEmptyLabel;
		[SerializeField]
		private UILabel areYouSureLabel;

		/// <summary>
		/// Panel now shown. SwitchSelectedPanel hides it before showing the next one; it is null
		/// until the first switch.
		/// </summary>
		private GameObject currentPanel;
		/// <summary>
		/// Besides marking the highlighted button, this decides what YesButton confirms: restart
		/// when it is restartButton, quit when it is quitButton, nothing otherwise.
		/// </summary>
		private MenuButton currentSelectedButton;
		/// <summary>
		/// Slot buttons picked in the save and load lists. Their event Parameter holds the slot id
		/// as text. InitGameSlots clears both on every enable.
		/// </summary>
		private MenuButton saveCurrentSelectedSlot;
		private MenuButton loadCurrentSelectedSlot;

		#region Enums
		/// <summary>
		/// Result of GetDeleteGameQuit. It chooses both the warning text and whether quitting ends
		/// the online game.
		/// </summary>
		private enum QuitState
		{
			DoesntMatter,
			FirstQuitter,
			LastQuitter
		}
		#endregion

		/// <summary>
		/// Runs once, so hiding these three panels and greying out Save on Impossible difficulty
		/// happen only the first time. Later opens rely on OnEnable and SwitchSelectedPanel.
		/// </summary>
		private void Awake()
		{
			optionsPanel.SetActive(false);
			loadPanel.SetActive(false);
			savePanel.SetActive(false);

			if (SHModel.Instance.CurrentGameDifficulty == GameDifficulty.Impossible)
			{
				saveButton.State = MenuButton.ButtonState.Inactive;
			}
		}

		private void OnEnable()
		{
			// The in-game GUI stays hidden while the menu is open; Resume calls UpdateGUI to
			// restore it.
			IngameGUIManager.Instance.Hide(true);
			CaptureMouseEvents.EnableFor(this.gameObject);

			// Slots are rebuilt on every open so saves made earlier appear, and stale selections
			// are cleared before panels are switched.
			InitGameSlots();
			SwitchSelectedButton(optionsButton);
			SwitchSelectedPanel(optionsPanel);

			// Networked games cannot be saved or loaded from this menu.
			if (SHModel.Instance.CurrentGameType != GameType.Single)
			{
				loadButton.State = MenuButton.ButtonState.Inactive;
				saveButton.State = MenuButton.ButtonState.Inactive;
			}

			if (SHModel.Instance != null) restartButton.gameObject.SetActive(SHModel.Instance.CurrentGameType == GameType.Single);

			// In an online versus game the warning tells the player whether the opponent is still
			// connected. In every other case the plain quit text is used.
			if (SHModel.Instance.CurrentGameType == GameType.NetworkVS && MPGameManager.Instance.GameData.Online)
			{
				var quit = GetDeleteGameQuit();
				if (quit == IngameMenu.QuitState.FirstQuitter)
					areYouSureLabel.text = Localizer.GetText("MENU_TEXT_GAMEQUIT_OPPONENTONLINE");
				else if (quit == IngameMenu.QuitState.LastQuitter)
					areYouSureLabel.text = Localizer.GetText("MENU_TEXT_GAMEQUIT_OPPONENTOFFLINE");
				else
					areYouSureLabel.text = Localizer.GetText("MENU_TEXT_GAMEQUIT");
			}
			else
			{
				areYouSureLabel.text = Localizer.GetText("MENU_TEXT_GAMEQUIT");
			}
		}

		/// <summary>
		/// Returns DoesntMatter outside multiplayer combat or before turn 1. Otherwise it returns
		/// FirstQuitter if the opponent is online and LastQuitter if not.
		/// </summary>
		private QuitState GetDeleteGameQuit()
		{
			if (Combat.CombatType != CombatTypes.Multiplayer)
				return QuitState.DoesntMatter;
			if (SHTurnController.Instance.CurrentTurn < 1)
				return QuitState.DoesntMatter;	// If nobody has played just let anyone exit

			var opponent = MPGameManager.Instance.GameData.GetOtherParticipant();
			if (MPGameManager.Instance.IsOnline(opponent))
			{
				return QuitState.FirstQuitter;
			}
			else
			{
				return QuitState.LastQuitter;
			}
		}




		private void InitGameSlots()
		{

			loadCurrentSelectedSlot = null;
			saveCurrentSelectedSlot = null;

			// Overwrite and Load stay inactive until a slot is clicked. OnSaveLoadGameButtonClick
			// reads the selected slot and needs it to be set.
			loadGameButton.State = MenuButton.ButtonState.Inactive;
			saveGameOverwriteButton.State = MenuButton.ButtonState.Inactive;

			// Only single-player slots are listed, and the same list fills both the save and the
			// load panel.
			List<SaveSlot> slots = SaveGameController.Instance.GetSlots(GameType.Single);

			// Old slot buttons are destroyed first so that reopening the menu does not stack
			// duplicates.
			TransformHelper.DestroyAllChildren(saveGameSlotContainer.transform);
			TransformHelper.DestroyAllChildren(loadGameSlotContainer.transform);

			// With no saves, both empty-labels show and no buttons are created.
			if (slots.Count == 0)
			{
				saveEmptyLabel.enabled = loadEmptyLabel.enabled = true;
			}
			else
			{
				saveEmptyLabel.enabled = loadEmptyLabel.enabled = false;
				int i = 0;

				foreach (SaveSlot s in slots)
				{
					// Each slot gets a pair of buttons from the same prefab, one per container.
					// Both report back to this object through named handlers.
					MenuButton saveButton = NGUITools.AddChild(saveGameSlotContainer.gameObject, saveSlotButtonPrefab).GetComponent<MenuButton>();
					MenuButton loadButton = NGUITools.AddChild(loadGameSlotContainer.gameObject, saveSlotButtonPrefab).GetComponent<MenuButton>();

					saveButton.onReleasedEventHandler.FunctionName = "OnSaveGameSlotClicked";
					loadButton.onReleasedEventHandler.FunctionName = "OnLoadGameSlotClicked";

					loadButton.onReleasedEventHandler.Target = saveButton.onReleasedEventHandler.Target = this.gameObject;

					// Slot id stored as text, for example slot 3 becomes "3". It is parsed back
					// with DataHelper.ParseInt when saving or loading.
					loadButton.onReleasedEventHandler.Parameter = saveButton.onReleasedEventHandler.Parameter = string.Empty + s.SlotId;

					saveButton.Text = loadButton.Text = s.LocalizedMissionName;
					saveButton.SubText = loadButton.SubText =
						Localizer.GetText("MENU_TEXT_GEMESLOTS_LASTSAVED") + " " +
						s.Timestamp.ToShortTimeString() + " " + s.Timestamp.ToShortDateString();

					Transform t = loadButton.transform;
					// Slots stack downward 85 units apart in list order, for example the third
					// slot (i = 2) sits at y = -170.
					saveButton.transform.localPosition = t.localPosition = new Vector3(
						0,
						-85 * i,
						0);
					i++;
				}
			}
		}

		/// <summary>
		/// The previous button goes back to Active and the new one becomes Selected. newButton must
		/// not be null.
		/// </summary>
		private void SwitchSelectedButton(MenuButton newButton)
		{
			if (this.currentSelectedButton != null)
			{
				currentSelectedButton.State = MenuButton.ButtonState.Active;
			}

			this.currentSelectedButton = newButton;
			this.currentSelectedButton.State = MenuButton.ButtonState.Selected;
		}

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
		/// Persists any option changes before closing, then refreshes the in-game GUI that OnEnable
		/// hid.
		/// </summary>
		private void Resume()
		{
			SystemSettings.Instance.SaveOptions();
			this.gameObject.SetActive(false);
			IngameGUIManager.Instance.UpdateGUI();
		}

		/// <summary>
		/// Public entry that opens the menu straight at the quit confirmation.
		/// </summary>
		public void GoToQuitMenu()
		{
			SwitchSelectedButton(quitButton);
			SwitchSelectedPanel(areYouSurePanel);
		}

		

		//
		// CALLED BY A BUTTON
		//
		private void OnButtonClicked(MonoBehaviour sender)
		{
			// Dispatch is by GameObject name, so the button objects must carry exactly these
			// names.
			if (sender.name == "ResumeButton")
			{
				Resume();
			}
			else if (sender.name == "SaveButton")
			{
				SwitchSelectedButton(saveButton);
				SwitchSelectedPanel(savePanel);
				saveGameSlotContainer.ResetPosition();
			}
			else if (sender.name == "LoadButton")
			{
				SwitchSelectedButton(loadButton);
				SwitchSelectedPanel(loadPanel);
				loadGameSlotContainer.ResetPosition();
			}
			else if (sender.name == "OptionsButton")
			{
				SwitchSelectedButton(optionsButton);
				SwitchSelectedPanel(optionsPanel);
			}
			else if (sender.name == "QuitButton")
			{
				GoToQuitMenu();
			}
			else if (sender.name == "RestartButton")
			{
				// Restart reuses the quit confirmation panel. Marking restartButton as selected is
				// what makes YesButton restart.
				SwitchSelectedButton(restartButton);
				SwitchSelectedPanel(areYouSurePanel);


			}
			else if (sender.name == "YesButton")
			{
				if (currentSelectedButton == restartButton)
				{
					// The menu is deactivated before restarting or exiting, which also triggers
					// OnDisable and releases the mouse.
					this.gameObject.SetActive(false);
					GameManager.Restart();
				}
				else if (currentSelectedButton == quitButton)
				{
					// Accept to quit

					this.gameObject.SetActive(false);

					// The player who leaves while the opponent is offline sends the finish-game
					// message instead of exiting directly. In every other case the game simply
					// exits.
					if (SHModel.Instance.CurrentGameType == GameType.NetworkVS && MPGameManager.Instance.GameData.Online)
					{
						var quitState = GetDeleteGameQuit();
						if (quitState == IngameMenu.QuitState.LastQuitter)
							MPGameManager.Instance.SendFinishOnlineGame();
						else
							GameManager.Exit(false);
					}
					else
					{
						GameManager.Exit(false);
					}
				}
			}



		}

		/// <summary>
		/// Parameter values: "createNew" saves to slot -1 as a new save, "overwrite" reuses the
		/// selected save slot, and "load" loads the selected load slot.
		/// </summary>
		private void OnSaveLoadGameButtonClick(ForwardEvent.SenderParameters parameters)
		{
			if (parameters.Parameter == "createNew")
			{
				SaveGameController.Instance.SaveGame(-1, "Save");
				Resume();
			}
			else if (parameters.Parameter == "overwrite")
			{

				int slotId = DataHelper.ParseInt(this.saveCurrentSelectedSlot.onReleasedEventHandler.Parameter);
				SaveGameController.Instance.SaveGame(slotId, "Save");
				Resume();
			}
			else if (parameters.Parameter == "load")
			{
				// The menu is hidden before loading starts, and Resume is not called on this path.
				this.gameObject.SetActive(false);
				int slotId = DataHelper.ParseInt(this.loadCurrentSelectedSlot.onReleasedEventHandler.Parameter);
				SaveGameController.Instance.LoadGame(slotId);
			}
		}

		/// <summary>
		/// Keeps a single selection: the previous slot returns to Active and the clicked one
		/// becomes Selected. Selecting any slot enables Overwrite.
		/// </summary>
		private void OnSaveGameSlotClicked(ForwardEvent.SenderParameters parameters)
		{
			Debug.Log(4, "OnSaveGameSlotClicked");
			if (this.saveCurrentSelectedSlot != null)
				this.saveCurrentSelectedSlot.State = MenuButton.ButtonState.Active;

			this.saveCurrentSelectedSlot = (MenuButton)parameters.Sender;
			this.saveCurrentSelectedSlot.State = MenuButton.ButtonState.Selected;
			this.saveGameOverwriteButton.State = MenuButton.ButtonState.Active;
		}

		private void OnLoadGameSlotClicked(ForwardEvent.SenderParameters parameters)
		{
			
			if (this.loadCurrentSelectedSlot != null)
				this.loadCurrentSelectedSlot.State = MenuButton.ButtonState.Active;
			this.loadCurrentSelectedSlot = (MenuButton)parameters.Sender;
			this.loadCurrentSelectedSlot.State = MenuButton.ButtonState.Selected;
			this.loadGameButton.State = MenuButton.ButtonState.Active;
		}

		private void OnDisable()
		{
			// Pairs with EnableFor in OnEnable.
			CaptureMouseEvents.Disable();
		}

		/// <summary>
		/// Escape closes the menu. Use() consumes the event so other OnGUI handlers in the same
		/// pass do not react to it too.
		/// </summary>
		private void OnGUI() {
			if (Event.current.type == EventType.KeyUp && Input.GetKeyUp(KeyCode.Escape)) {
				Event.current.Use();
				Resume();
			}
		}
	}
}
