/*
 * Lists single-player save slots as buttons, shows the details of the one the player picks, and
 * loads or deletes it. RefreshSlots runs on every show and after a delete. It destroys the old
 * buttons, hides the details panel, clears the selection and builds one button per slot, carrying
 * the slot id as its event parameter. Clicking a slot button selects it and fills the details
 * panel, and Start and Delete then read the id from the selected button.
 */
using UnityEngine;
using System.Collections.Generic;
using EvteLio.Helpers;
using GarroTix.Core;

namespace EvteLio.SpaceHulk.GUI
{
	/// <summary>
	/// Load slots panel on the campaign screen
	/// </summary>
	public class LoadCampaign : GUIScreen
	{
        #region Fields

		/// <summary>
		/// The campaign screen
		/// </summary>
		[SerializeField]
		private CampaignScreen campaignScreen;

		[SerializeField]
		private UIScrollView scrollingPanel;

		[SerializeField]
		private UIScrollView slotList;

		[SerializeField]
		private GameObject emptyListPanel;

		[SerializeField]
		private GameObject slotDetailsPanel;

		[SerializeField]
		private UILabel missionLabel;

		[SerializeField]
		private UILabel difficultyLabel;

		[SerializeField]
		private UILabel dateLabel;

        /// <summary>
        /// Found lazily among the details panel's children on the first slot click, not assigned in
        /// the inspector.
        /// </summary>
        private UILabel headerLabel;
        private UILabel subHeaderLabel;

		[SerializeField]
		private GameObject slotButtonPrefab;

        #endregion

		private MenuButton currentSelectedButton;

		/// <summary>
		/// Called when [awake].
		/// </summary>
		protected override void OnAwake()
		{
			slotDetailsPanel.SetActive(false);
			emptyListPanel.SetActive(false);
		}

        protected override void OnShowHandler()
        {
            RefreshSlots();
        }

		private void RefreshSlots()
		{
			slotList.transform.DestroyAllChildren();
			slotDetailsPanel.SetActive(false);
			// The selection is cleared here, so currentSelectedButton is null until a slot is
			// clicked again, and Start and Delete depend on that click after every refresh.
			currentSelectedButton = null;

			List<SaveSlot> slots = SaveGameController.Instance.GetSlots(GameType.Single);

			// An empty slot list shows the empty-list panel instead of buttons.
			if (slots.Count > 0)
			{
				emptyListPanel.SetActive(false);
			}
			else
			{
				emptyListPanel.SetActive(true);
			}

			int count = 0;

			foreach (SaveSlot slot in slots)
			{
				// Each button forwards its release to OnSlotButtonClicked on this object, with the
				// slot id as a string parameter.
				MenuButton but = NGUITools.AddChild(slotList.gameObject, slotButtonPrefab).GetComponent<MenuButton>();
				but.onReleasedEventHandler.FunctionName = "OnSlotButtonClicked";
				but.onReleasedEventHandler.Target = this.gameObject;
				but.onReleasedEventHandler.Parameter = slot.SlotId.ToString();

				but.Text = slot.LocalizedMissionName;
				but.SubText = Localizer.GetText("MENU_TEXT_GEMESLOTS_LASTSAVED") + " " + slot.Timestamp.ToShortTimeString() + " " + slot.Timestamp.ToShortDateString();
				// Buttons stack downward 85 units apart in list order: the first at y 0, the third
				// at y -170.
				but.transform.localPosition = new Vector3(0, -85 * count, 0);

				count++;
			}
		}

		protected override void OnTransitionInFinishHandler()
		{
			// The scroll view is reset once the transition-in has finished, so the list starts
			// from its initial position.
			slotList.ResetPosition();
		}

		/// <summary>
		/// Switch the style of the currently selected  button.
		/// </summary>
		/// <param name="newButton">The new button.</param>
		private void SwitchSelectedButton(MenuButton newButton)
		{
			if (currentSelectedButton != null)
			{
				currentSelectedButton.State = MenuButton.ButtonState.Active;
			}
			currentSelectedButton = newButton;
			currentSelectedButton.State = MenuButton.ButtonState.Selected;
		}

		#region Button Calls

		/// <summary>
		/// Called when [button clicked].
		/// </summary>
		/// <param name="sender">The sender.</param>
		public void OnButtonClicked(MonoBehaviour sender)
		{
			if (sender.name == "StartSlotButton")
			{
				// The slot id is parsed back from the selected button's event parameter.
				SaveGameController.Instance.LoadGame(currentSelectedButton.onReleasedEventHandler.Parameter.ParseInt());
			}
			else if (sender.name == "DeleteSlotButton")
			{
                SaveGameController.Instance.DeleteSlot(currentSelectedButton.onReleasedEventHandler.Parameter.ParseInt());
				// The list is rebuilt right after the delete, which also hides the details panel
				// and clears the selection.
				RefreshSlots();
			}
		}

		private void OnSlotButtonClicked(ForwardEvent.SenderParameters parameters)
		{
			SwitchSelectedButton((MenuButton)parameters.Sender);

			SaveSlot select = SaveGameController.Instance.GetSlot(parameters.Parameter.ParseInt());

			missionLabel.text = select.LocalizedMissionName;
			dateLabel.text = select.Timestamp.ToShortTimeString() + " " + select.Timestamp.ToShortDateString();
			// A difficulty outside these four leaves the label with its previous text.
			switch (select.GameDifficulty)
			{
				case GameDifficulty.Easy: difficultyLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EASY");
					break;
				case GameDifficulty.Normal: difficultyLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_NORMAL");
					break;
				case GameDifficulty.Hard: difficultyLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_HARD");
					break;
				case GameDifficulty.Impossible: difficultyLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_IMPOSSIBLE");
					break;
			}

			slotDetailsPanel.SetActive(true);
            // Both labels are looked up by child name only on the first click and reused
            // afterwards.
            if (headerLabel == null)
            {
                headerLabel = slotDetailsPanel.transform.FindChild("Header").GetComponent<UILabel>();
            }
            if (subHeaderLabel == null)
            {
                subHeaderLabel = slotDetailsPanel.transform.FindChild("Label").GetComponent<UILabel>();
            }
            headerLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_LOAD_LOADGAME");
            subHeaderLabel.text = string.Empty;
		}
        #endregion Button Calls
    }
}
