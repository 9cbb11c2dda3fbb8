/*
 * Acts as a manual menu that routes button clicks by the sender's GameObject name. Back returns to
 * the previous screen state. A section button is highlighted, its sub-screen replaces the current
 * one, and the same click is forwarded to that sub-screen through SendMessage.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
	public class ManualScreen : GUIScreen
	{
		[SerializeField]
		private GUIScreen mainMenuScreen;

		[SerializeField]
		private GUIScreen storyScreen;

		[SerializeField]
		private GUIScreen rulesScreen;

		[SerializeField]
		private GUIScreen unitsScreen;

		[SerializeField]
		private GUIScreen weaponsScreen;

		private GUIScreen currentScreen;
		private MenuButton currentSelectedButton;

		/// <summary>
		/// Keeps a single button in the Selected state by returning the previous one to Active. A
		/// null newButton throws when its State is set.
		/// </summary>
		private void SwitchSelectedButton(MenuButton newButton)
		{
			if (currentSelectedButton != null)
			{
				currentSelectedButton.State = MenuButton.ButtonState.Active;
			}

			currentSelectedButton = newButton;
			currentSelectedButton.State = MenuButton.ButtonState.Selected;
		}

		public void SwitchSubScreen(GUIScreen newScreen)
		{
			// On the first call there is nothing to hide. Later calls hide the previous sub-screen
			// before showing the new one, so only one stays visible.
			if (currentScreen != null)
			{
				currentScreen.Hide();
			}

			currentScreen = newScreen;
			currentScreen.Show();
		}

		protected override void OnShowHandler()
		{
		}

		protected override void OnHideHandler()
		{
			// Clears the highlight when the screen hides, but currentSelectedButton keeps its
			// reference.
			if (currentSelectedButton)
			{
				currentSelectedButton.State = MenuButton.ButtonState.Active;
			}
		}

		/// <summary>
		/// Names not listed here are ignored. Section senders must be MenuButton instances, or the
		/// cast throws InvalidCastException.
		/// </summary>
		private void OnButtonClicked(MonoBehaviour sender)
		{
			if (sender.name == "BackButton")
			{
				GUIScreenManager.Instance.GotoPreviousState();
			}
			else if (sender.name == "RulesButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(rulesScreen);
				rulesScreen.SendMessage("OnButtonClicked", sender);
			}
			else if (sender.name == "StoryButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(storyScreen);
				storyScreen.SendMessage("OnButtonClicked", sender);
			}
			else if (sender.name == "WeaponsButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(weaponsScreen);
				weaponsScreen.SendMessage("OnButtonClicked", sender);
			}
			else if (sender.name == "UnitsButton")
			{
				SwitchSelectedButton((MenuButton)sender);
				SwitchSubScreen(unitsScreen);
				unitsScreen.SendMessage("OnButtonClicked", sender);
			}
		}
	}
}
