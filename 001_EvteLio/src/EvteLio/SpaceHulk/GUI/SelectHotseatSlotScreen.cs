/*
 * Drives the hotseat save-slot screen. SetMode marks every slot button Empty, then marks as
 * Running each button that has a P2P save and fills in its mission name, date and hint.
 * OnButtonClicked dispatches on the sender's object name to go back, start a new hotseat game,
 * select a slot, load the selected save or delete it. Selecting a slot records its 1-based button
 * number in the static SlotNum, where -1 means no slot, and shows either the new-game or the
 * existing-game middle panel. Play and delete read currentSelectedButton, so a slot must have been
 * selected first.
 */
namespace EvteLio.SpaceHulk.GUI
{
    using System.Collections.Generic;
    using GarroTix.Core;
    using UnityEngine;

    public class SelectHotseatSlotScreen : GUIScreen
    {
        [SerializeField]
        private List<NetworkSlotButton> slots;

        [SerializeField]
        private GameObject middlePanelExisting;

        [SerializeField]
        private GameObject middlePanelNewHotseat;

        [SerializeField]
        private UILabel existingGameSlotLabel;

        /// <summary>
        /// Public and static so other code can read the chosen hotseat button number; it is reset
        /// to -1 on Back and on Delete.
        /// </summary>
        public static int SlotNum = -1;

        private GUIScreen currentScreen;
        /// <summary>
        /// The slot button currently shown as Selected. At most one is selected at a time, because
        /// SwitchSelectedButton returns the previous one to Active.
        /// </summary>
        private NetworkSlotButton currentSelectedButton;
        private bool inputState = false;

        private void Start()
        {
            // Both middle panels start hidden until a slot is clicked.
            this.middlePanelExisting.SetActive(false);
            this.middlePanelNewHotseat.SetActive(false);

            ScreenReferences.Instance.MPCampaignScreen.Hide();
        }

        private void SwitchSelectedButton(NetworkSlotButton newButton)
        {
            if (this.currentSelectedButton != null)
            {
                this.currentSelectedButton.State = MenuButton.ButtonState.Active;
            }

            this.currentSelectedButton = newButton;
            this.currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

        private void ClearSelectedButton()
        {
            if (this.currentSelectedButton != null)
            {
                this.currentSelectedButton.State = MenuButton.ButtonState.Active;
                this.currentSelectedButton = null;
            }
        }

        public override void Show()
        {
            base.Show();
            // Show and Hide together keep the main menu's hotseat button highlighted exactly while
            // this screen is visible.
            ScreenReferences.Instance.MainMenuScreen.hotseatButton.State = MenuButton.ButtonState.Selected;
        }

        public override void Hide()
        {
            base.Hide();
            ScreenReferences.Instance.MainMenuScreen.hotseatButton.State = MenuButton.ButtonState.Active;
        }

        public bool InputState
        {
            get { return this.inputState; }
        }

        public void SetMode()
        {
            // Starts from a blank state with no middle panel, no selection, and every button Empty
            // with no hint, so a slot whose save was deleted keeps no stale data.
            this.middlePanelExisting.SetActive(false);
            this.middlePanelNewHotseat.SetActive(false);

            ClearSelectedButton();

            foreach (NetworkSlotButton slotButton in this.slots)
            {
                slotButton.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Empty;
                slotButton.SetHintText(string.Empty);
            }

            List<SaveSlot> singleSaveSlots = SaveGameController.Instance.GetSlots(GameType.P2P);
            foreach (SaveSlot saveSlot in singleSaveSlots)
            {
                // GetP2PButtonId maps a save slot id to a 1-based button number, hence the -1 when
                // indexing: button 1 is slots[0].
                int buttonId = SaveGameController.GetP2PButtonId(saveSlot.SlotId);
                NetworkSlotButton networkSlotButton = this.slots[buttonId - 1];

                networkSlotButton.SlotDisplayState = NetworkSlotButton.SlotDisplayStates.Running;
                networkSlotButton.MissionName = saveSlot.LocalizedMissionName;
                networkSlotButton.LastActivity = saveSlot.Timestamp.ToShortDateString();
                networkSlotButton.OtherName = Localizer.GetText("MENU_TEXT_MP_HOTSEAT");

                networkSlotButton.SetHintText(Localizer.GetText("MENU_TEXT_MP_HOTSEAT_SELECTGAME_HINT"));
                // On iPhone the generic hint just set is replaced by an iOS-specific one.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    networkSlotButton.SetHintText(Localizer.GetText("MENU_TEXT_MP_IOS_HOTSEAT_SELECTGAME_HINT"));
                }
            }
        }

        public void OnButtonClicked(MonoBehaviour sender)
        {
            // This branch does not return, but no later branch matches "BackButton", so nothing
            // else runs.
            if (sender.name == "BackButton")
            {
                SlotNum = -1;
                MainMenuScreen.Instance.NewsTickerVisible = true;
                this.Hide();
            }

            if (sender.name == "CreateHotseatButton")
            {
                this.Hide();
                GUIScreenManager.Instance.CreateNewState();

                // The campaign screen is switched to hotseat mode before its mission selection is
                // shown.
                ScreenReferences.Instance.CampaignScreen.MPModeType = CampaignScreen.MPMode.Hotseat;

                ScreenReferences.Instance.CampaignScreen.ShowMissionSelection();
                ScreenReferences.Instance.MPCampaignScreen.Show();
                ScreenReferences.Instance.MainMenuScreen.Hide();

                return;
            }

            if (sender.name.StartsWith("Slot"))
            {
                this.middlePanelExisting.SetActive(false);
                this.middlePanelNewHotseat.SetActive(false);

                this.SwitchSelectedButton((NetworkSlotButton)sender);
                // Only the single character after "Slot" is parsed, so "Slot3" gives button 3.
                int buttonId = DataHelper.ParseInt(sender.name.Substring(4, 1));
                SlotNum = buttonId;

                // An empty slot offers a new game, while a used slot shows its save details
                // instead.
                if (this.currentSelectedButton.SlotDisplayState == NetworkSlotButton.SlotDisplayStates.Empty)
                {
                    this.middlePanelNewHotseat.SetActive(true);

                    return;
                }
                else
                {
                    SaveSlot saveSlot = SaveGameController.Instance.GetSlot(SaveGameController.GetP2PSlotId(buttonId));
                    // The label shows the mission name and a blank line, then the last activity as
                    // time followed by date.
                    this.existingGameSlotLabel.text = Localizer.GetText("MENU_TEXT_MP_HOTSEAT_MISSION") + ": " + saveSlot.LocalizedMissionName + "\n";
                    this.existingGameSlotLabel.text = this.existingGameSlotLabel.text + "\n" + Localizer.GetText("MENU_TEXT_MP_HOTSEAT_LASTACTIVITY") + ": " + saveSlot.Timestamp.ToShortTimeString() + " " + saveSlot.Timestamp.ToShortDateString();

                    this.middlePanelExisting.SetActive(true);

                    return;
                }
            }

            if (sender.name == "PlaySelectedSlotButton")
            {
                // Takes the button number from the selected button's name rather than from
                // SlotNum, then loads the matching P2P save.
                int buttonId = DataHelper.ParseInt(this.currentSelectedButton.name.Substring(4, 1));
                SlotNum = buttonId;
                SaveGameController.Instance.LoadGame(SaveGameController.GetP2PSlotId(buttonId));

                return;
            }

            if (sender.name == "DeleteSelectedSlotButton")
            {
                SlotNum = -1;
                int buttonId = DataHelper.ParseInt(this.currentSelectedButton.name.Substring(4, 1));

                SaveGameController.Instance.DeleteSlot(SaveGameController.GetP2PSlotId(buttonId));

                // Once the save is deleted, SetMode rebuilds all slot buttons and clears the
                // selection, so the deleted slot shows as Empty.
                this.SetMode();

                return;
            }
        }
    }
}
