/*
 * Escape menu screen used in game and in menus. ShowMenu opens or closes it behind several guards.
 * While it is open, the input blocker is active, cInput keys are disabled, the in-game GUI is
 * hidden, and a screen fade can run. A tutorial message closes it through the OnDisplayMessage
 * hook, which is set on show and removed on hide and destroy. Buttons are routed by GameObject
 * name; submenu buttons set submenuOpen, which keeps Open true and blocks ShowMenu until the next
 * OnShowHandler clears it.
 */
namespace EvteLio.SpaceHulk.GUI
{
	using System;
	using UnityEngine;

	using GarroTix.NetworkedCombatSystem.Model;

	public class EscapeMenu : GUIScreen
	{
		[SerializeField]
		private MainMenuScreen mainMenu;

		[SerializeField]
		private GameScreen gameMenu;

		[SerializeField]
		private GameObjectMouseDragRotate rotateScript;

		[SerializeField]
		private ScreenFader fader;

		[SerializeField]
		private GameObject inputBlocker;
		
		/// <summary>
		/// Decides which path MainMenuButton takes: ending the current game, or autosaving and
		/// going back through gameMenu.
		/// </summary>
		[SerializeField]
		private bool InGameMenu = false;

		/// <summary>
		/// Set when a submenu is opened from here and cleared only in OnShowHandler; while it is
		/// true, ShowMenu always returns false.
		/// </summary>
		private bool submenuOpen;
		
		public Action OnMenuHide;
		
		protected override void OnShowHandler()
		{
			submenuOpen = false;
			if (rotateScript)
			{
				rotateScript.StopRotation();
			}

			// Plain assignment replaces any handler already on OnDisplayMessage, while hiding and
			// OnDestroy remove only HideMenu.
			TutorialManager.Instance.OnDisplayMessage = HideMenu;
		}
		
		protected override void OnHideHandler()
		{
			TutorialManager.Instance.OnDisplayMessage -= HideMenu;
		}

		private void OnDestroy()
		{
			TutorialManager.Instance.OnDisplayMessage -= HideMenu;
			// A save loaded from the menu leaves the scene with the menu's keys disabled.
			if (Open)
			{
				cInput.DISABLE_KEYS = false;
			}
		}
		
		private void HideMenu()
		{
			ShowMenu(false, true);
		}
		
		public bool Open
		{
			get
			{
				// Stays true while a submenu opened from this menu is showing, even though this
				// object has been hidden.
				return submenuOpen || gameObject.activeSelf;
			}
		}
		
		/// <summary>
		/// Toggles displaying of the escape menu
		/// </summary>
		/// <returns>True if the menu actually started to show or hide, otherwise false.</returns>
		/// <param name="show">If set to <c>true</c> show.</param>
		public bool ShowMenu(bool show, bool fade)
		{
			// Refuses while a submenu is open, during this screen's own transition, or during a
			// global fade, so one toggle cannot interrupt another.
			if ((submenuOpen) || (State == ScreenStates.TransitioningIn) || (State == ScreenStates.TransitioningOut) || FadeScreenController.Instance.Fading)
			{
				return false;
			}
			
			// A request for the state the screen is already in returns false with no side effects;
			// for example, ShowMenu(true, ...) while In does nothing.
			if ((show && State == ScreenStates.In) || (!show && State == ScreenStates.Out))
			{
				return false;
			}

			if ((IngameGUIManager.Instance != null) && IngameGUIManager.Instance.IsMissionEnded)
			{
				return false;
			}
			
			if (show)
			{
				// Only opening is blocked by a showing tutorial; closing is still allowed.
				if (TutorialManager.Instance.IsTutorialShowing)
				{
					return false;
				}

				if (IngameGUIManager.Instance != null)
				{
					IngameGUIManager.Instance.Hide(false);
				}

				// Saving is blocked on Impossible difficulty or when the custom option
				// disables it; another game loaded since gets the button back.
				bool saveGameDisabled = WorldModel.Instance.GameDifficulty == GameDifficulty.Impossible || WorldModel.Instance.GameDifficultySavingDisabled;
				// Looked up by child name; if no child named SaveGameButton exists, the button
				// state step is skipped.
				Transform saveGameButton = this.transform.FindChild("SaveGameButton");
				if (saveGameButton)
				{
					saveGameButton.gameObject.GetComponent<MenuButton>().State = saveGameDisabled ? MenuButton.ButtonState.Inactive : MenuButton.ButtonState.Active;
				}
				
				Show();
				inputBlocker.SetActive(true);
				
				cInput.DISABLE_KEYS = true;
				if (fade)
				{
					fader.FadeOut();
				}
			}
			else
			{
				// Runs on every successful close, before the screen hides and input is restored.
				if (OnMenuHide != null)
				{
					OnMenuHide();
				}
				
				Hide();

				inputBlocker.SetActive(false);
				
				cInput.DISABLE_KEYS = false;
				
				if (IngameGUIManager.Instance != null)
				{
					IngameGUIManager.Instance.Show();
				}
				
				if (fade)
				{
					fader.FadeIn();
				}
			}
			return true;
		}

		private void OnButtonClicked(MonoBehaviour sender)
		{
			// Routing compares the sender's name with these exact strings; a button with any other
			// name does nothing.
			if (sender.name == "OptionsButton")
			{
				submenuOpen = true;
				mainMenu.GotoOptionsScreen();
				Hide();
			}
			else if (sender.name == "MainMenuButton")
			{
				if (InGameMenu)
				{
				        if (SHModel.Instance.CurrentGameMode == GameMode.Normal)
				        {
				                FadeScreenController.Instance.ExitGame();
			                }
			                else
			                {
			                        FadeScreenController.Instance.ExitEndlessModeGame();
					}
				}
				else
				{
					// Outside the game, the menu autosaves, closes itself with a fade, then
					// returns to the main menu.
					SaveGameController.Instance.AutoSave();
					ShowMenu(false, true);
					gameMenu.GotoMainMenu();
				}
			}
			else if (sender.name == "QuitButton")
			{
				SaveGameController.Instance.AutoSave();
				// Application.Quit runs only in the fade callback, after the autosave call has
				// been made.
				FadeScreenController.Instance.FadeOutBlockInput(() => {Application.Quit();});
			}
			else if (sender.name == "ResumeButton")
			{
				ShowMenu(false, true);
			}
			else if (sender.name == "LibrariumButton")
			{
				submenuOpen = true;
				mainMenu.GotoLibrariumScreen();
				Hide();
			}
			else if (sender.name == "SaveGameButton")
			{
				submenuOpen = true;
				mainMenu.GotoSaveGameMenu();
				Hide();
			}
			else if (sender.name == "LoadGameButton")
			{
				submenuOpen = true;
				mainMenu.GotoLoadGameMenu();
				Hide();
			}
		}
	}
}
