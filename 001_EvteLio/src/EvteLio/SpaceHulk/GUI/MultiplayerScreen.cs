/*
 * Runs the multiplayer menu hub. Its side buttons switch a single visible sub-screen, and the
 * matching button is highlighted as Selected. Clicks are dispatched by the sender's GameObject
 * name. A static Instance is set on enable and cleared on destroy. Each time the screen finishes
 * transitioning in, it defaults to the versus slot screen.
 */
using UnityEngine;
using dk.evtelio.sh.data;

namespace EvteLio.SpaceHulk.GUI
{
	public class MultiplayerScreen : GUIScreen
	{
		[SerializeField]
		SelectMultiplayerSlotScreen slotsScreen = null;

		[SerializeField]
		GUIScreen accountScreen = null;

		[SerializeField]
		GUIScreen lobbyScreen = null;

		[SerializeField]
		GUIScreen createGameScreen = null;

		[SerializeField]
		GUIScreen friendslistScreen = null;

		[SerializeField]
		GUIScreen invitesScreen = null;

		[SerializeField]
		MenuButton versusButton = null;

		[SerializeField]
		MenuButton invitesButton = null;

		[SerializeField]
		MenuButton friendListButton = null;

		[SerializeField]
		MenuButton accountButton = null;

		[SerializeField]
		MenuButton lobbyButton = null;

		GUIScreen currentScreen;

        MenuButton currentSelectedButton;

		public static MultiplayerScreen Instance { get; private set; }

		void OnEnable()
		{
			Instance = this;
		}

        void SwitchSelectedButton(MenuButton newButton)
        {
            // The previous button returns to Active before the new one is marked Selected.
            // newButton must not be null because it is dereferenced.
            if (currentSelectedButton != null)
            {
                currentSelectedButton.State = MenuButton.ButtonState.Active;
            }
            currentSelectedButton = newButton;
            currentSelectedButton.State = MenuButton.ButtonState.Selected;
        }

		public void SwitchToAccountScreen()
		{
            SwitchSelectedButton(accountButton);
            SwitchSubScreen(accountScreen);
		}

		public void SwitchSubScreen(GUIScreen newScreen)
		{
			// Choosing the screen already shown returns early, so that screen is not hidden and
			// shown again.
			if (currentScreen == newScreen)
			{
				return;
			}

			if (currentScreen != null)
			{
				currentScreen.Hide();
				currentScreen = null;
			}
			currentScreen = newScreen;
			currentScreen.Show();
		}

        public void SetSlotsState()
        {
            SwitchSelectedButton(versusButton);
            SwitchSubScreen(slotsScreen);
            // SetMode comes after the switch, so the slots screen is already shown when its mode
            // is set.
            slotsScreen.SetMode(GameType.NetworkVS);
        }

		public void SetSlotsVSFriendState(PlayerData friend)
		{
			SwitchSelectedButton(versusButton);
			SwitchSubScreen(slotsScreen);
			// FriendData is assigned before SetMode, so the friend is already known when the
			// versus mode is applied.
			slotsScreen.FriendData = friend;
			slotsScreen.SetMode(GameType.NetworkVS);
		}

		public void UpdateButtons()
		{
			// Anonymous network accounts cannot use invites or the friend list, so those buttons
			// are made inactive.
			if (PlayerProfile.Instance.NetworkData.Anonymous)
			{
				invitesButton.State = MenuButton.ButtonState.Inactive;
				friendListButton.State = MenuButton.ButtonState.Inactive;
			}
			else
			{
				invitesButton.State = MenuButton.ButtonState.Active;
				friendListButton.State = MenuButton.ButtonState.Active;
			}
		}

        protected override void OnShowHandler()
        {
        }

        public override void Show()
        {
            // currentScreen is cleared without hiding it. This makes the next SwitchSubScreen call
            // show its screen even if it is the same one as before.
            currentScreen = null;
            UpdateButtons();
            base.Show();
        }

		protected override void OnHideHandler()
		{
			// Only the highlight is reset on hide. The reference is kept so the next
			// SwitchSelectedButton can restore it.
			if (currentSelectedButton)
			{
                currentSelectedButton.State = MenuButton.ButtonState.Active;
			}
		}

		void OnButtonClicked(MonoBehaviour sender)
		{
			if (sender.name == "BackButton")
			{
				MultiplayerMenuManager.Instance.BackToMainMenu();
			}
			else if (sender.name == "CoopButton")
			{
                SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(slotsScreen);
				// SendMessage invokes SetMode by name, passing the coop game type.
				slotsScreen.SendMessage("SetMode", GameType.NetworkCOOP);
			}
			else if (sender.name == "VersusButton")
			{
				SetSlotsState();
			}
			else if (sender.name == "LobbyButton")
			{
                // The hub is hidden before the lobby is selected and shown.
                Hide();
                SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(lobbyScreen);
			}
			else if (sender.name == "AccountButton")
			{
				SwitchToAccountScreen();
			}
			else if (sender.name == "FriendslistButton")
			{
                SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(friendslistScreen);
			}
			else if (sender.name == "InvitesButton")
			{
                SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(invitesScreen);
			}
		}

		protected void OnDestroy()
		{
			Instance = null;
		}
		
		protected override void OnTransitionInFinishHandler()
		{
			base.OnTransitionInFinishHandler();
			
			SetSlotsState();			
		}
	}
}
