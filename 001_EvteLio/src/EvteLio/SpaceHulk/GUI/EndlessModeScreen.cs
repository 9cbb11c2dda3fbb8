/*
 * Endless-mode menu screen. When it is shown, it enables the EndlessModeUIManager UI, rebuilds a
 * vertical list of save-slot buttons from the manager's SaveGameList, puts the stored seed in the
 * seed field and updates the two squad buttons. Picking a slot hands its SaveSlot to the manager
 * and refreshes the squad buttons. The random and squad buttons set SelectedSquad and call
 * StartGame. Edits to the seed are pushed to the manager's SeedText.
 */
namespace EvteLio.SpaceHulk.GUI
{
	using EvteLio;
	using EvteLio.Helpers;

	using GarroTix.NetworkedCombatSystem.Model;
	using Vectrosity;
	
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	
	public class EndlessModeScreen : GUIScreen 
	{
		[SerializeField]
		private SaveGameSlot saveGameSlotPrefab;

		[SerializeField]
		private GameObject saveSlotsContentPanel;
		
		[SerializeField]
		private UIScrollView saveSlotsScrollView;
		
		[SerializeField]
		private UIScrollBar saveSlotsScrollBar;
		
		[SerializeField]
		private float slotHeight = 100;
		
        [SerializeField]
        private UIInput seedInput;
        
        [SerializeField]
        private MenuButton squad1Button;
        
        [SerializeField]
        private MenuButton squad2Button;
                
        /// <summary>
        /// Holds the slots built by InitButtons in creation order; a slot's position in this list
        /// is what sets the scroll position.
        /// </summary>
        private List<SaveGameSlot> saveGameSlots = new List<SaveGameSlot>();
		private SaveGameSlot selectedSaveGameSlot;
		/// <summary>
		/// Stays -1 until a slot has been selected.
		/// </summary>
		private int selectedSaveGameSlotIndex = -1;
		
		private void OnBackButtonClicked()
		{
			EndlessModeUIManager.Instance.DisableUI();
			MainMenuController.Instance.GoToMainMenu();
			Hide();
		}

		private void OnRandomSquadButtonClicked()
		{
			Hide();
			// -1 is stored for the random button; the squad buttons store 0 and 1, the SquadsList
			// entries named on those buttons.
			EndlessModeUIManager.Instance.SelectedSquad = -1;
			EndlessModeUIManager.Instance.StartGame();
		}
        
        private void OnSquad1ButtonClicked()
        {
            Hide();
			EndlessModeUIManager.Instance.SelectedSquad = 0;
			EndlessModeUIManager.Instance.StartGame();
        }
        
        private void OnSquad2ButtonClicked()
        {
            Hide();
			EndlessModeUIManager.Instance.SelectedSquad = 1;
			EndlessModeUIManager.Instance.StartGame();
        }

		private void OnSaveSlotPressed(MonoBehaviour sender)
		{
			// The sender is the slot registered in InitButtons. Passing false leaves the scroll
			// position alone, apart from the reset SelectSaveGameSlot applies when there are fewer
			// than 8 slots.
			SaveGameSlot saveGameSlot = sender.GetComponent<SaveGameSlot>();
			SelectSaveGameSlot(saveGameSlot, false);
		}
        
        private void OnPlayLeaderboardGameClicked(ForwardEvent.SenderParameters parameters)
        {
			// if there is no Steam interface, there is no Steam connection
			if (Steamworks.SteamInterface == null)
			{
				Debug.LogError("Broken pipe connection between client and Steam");
				return;
			}
            
            // The leaderboard parameter becomes the seed text, and OnInputChange is then called
            // directly so the manager's SeedText matches the label.
            seedInput.label.text = parameters.Parameter;
            OnInputChange();
        }
        
        public void OnInputChange()
        {
            EndlessModeUIManager.Instance.SeedText = seedInput.label.text;
        }

		protected override void OnShowHandler()
		{
			EndlessModeUIManager.Instance.EnableUI();
			InitButtons();
		
            // The manager's stored seed is shown as the field's default text.
            seedInput.defaultText = EndlessModeUIManager.Instance.SeedText;
            
            UpdateSquadButtons();
		}
		
		private void InitButtons()
		{
			// Old slot objects are destroyed and the list is cleared before the rebuild, so
			// showing the screen again does not duplicate slots.
			saveSlotsContentPanel.transform.DestroyAllChildren(); 

			// init save slots
			int highestSlotId = 0;
			saveGameSlots.Clear();
			int slotIndex = 0;
			foreach (SaveSlot saveSlot in EndlessModeUIManager.Instance.SaveGameList.Values)
			{
				SaveGameSlot slot = NGUITools.AddChild(saveSlotsContentPanel, saveGameSlotPrefab.gameObject).GetComponent<SaveGameSlot>();
				slot.SetSaveSlot(saveSlot);
				// Routes presses on the slot back to OnSaveSlotPressed on this object.
				slot.SetOnPressEvent("OnSaveSlotPressed", gameObject);
				// Stacks slots downward: slot i sits at y = -i * slotHeight, so with the default
				// 100 the third slot (index 2) is at y = -200.
				slot.transform.localPosition = new Vector2(0, slotIndex * -slotHeight);

				if (saveSlot.SlotId > highestSlotId)
				{
					highestSlotId =  saveSlot.SlotId;
				}
				saveGameSlots.Add(slot);
				slotIndex++;
			}
		}
        
        private void UpdateSquadButtons()
        {
            // With fewer than two squads both buttons are hidden; otherwise only the first two
            // SquadsList entries get a button.
            if (EndlessModeUIManager.Instance.SquadsList.Count < 2)
            {
                squad1Button.gameObject.SetActive(false);
                squad2Button.gameObject.SetActive(false);
            }
            else
            {
                squad1Button.gameObject.SetActive(true);
                squad2Button.gameObject.SetActive(true);
                
                squad1Button.Text = "Play " + EndlessModeUIManager.Instance.SquadsList[0];
                squad2Button.Text = "Play " + EndlessModeUIManager.Instance.SquadsList[1];
            }            
        }
		
		private void SelectSaveGameSlot(SaveGameSlot saveGameSlot, bool autoAdjustContentPosition)
		{
			// The previous selection goes back to Active before the new one is marked Selected, so
			// only the newest slot appears selected.
			if (selectedSaveGameSlot != null)
			{
				selectedSaveGameSlot.Menubutton.State = MenuButton.ButtonState.Active;
			}
		
			if (saveGameSlot != null)
			{
				selectedSaveGameSlot = saveGameSlot;
				selectedSaveGameSlot.Menubutton.State = MenuButton.ButtonState.Selected;
				selectedSaveGameSlotIndex = saveGameSlots.IndexOf(selectedSaveGameSlot);		
				
				if (autoAdjustContentPosition)
				{
					// Maps the slot index to a fraction of the scroll bar: with 5 slots, index 2
					// gives 2 / 4 = 0.5. In this file the only caller passes false, so this branch
					// is not reached from here.
					saveSlotsScrollBar.value = (float)selectedSaveGameSlotIndex / (float)(saveGameSlots.Count - 1);
				}
				
				// The squad buttons are rebuilt after the manager receives the slot, so they
				// reflect its SquadsList at that point.
				EndlessModeUIManager.Instance.SelectSaveSlot(saveGameSlot.Slot);
				UpdateSquadButtons();
			}
			else
			{
				selectedSaveGameSlot = null;
				if (autoAdjustContentPosition)
				{		
					saveSlotsScrollBar.value = 0;
				}
			}
		
			// center scroll for when there are no scroll items to make the info popups fit
			if (saveGameSlots.Count < 8)
			{
				saveSlotsScrollBar.value = 0;
			}
		}
	}
}
