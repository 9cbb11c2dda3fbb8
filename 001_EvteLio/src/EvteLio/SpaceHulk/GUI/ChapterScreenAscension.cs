using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
   public class ChapterScreenAscension : GUIScreen
   {
      /// <summary>
      /// This is the screen's flow: chapter select, then difficulty select, then custom difficulty
      /// when Custom is picked.
      /// </summary>
      enum ScreenState
      {
         ChapterSelect,
         DifficultySelect,
         CustomDifficulty
      }

      [SerializeField] GameObject selectDifficultyPanel;
      [SerializeField] CustomDifficultyScreen customDifficultyPanel;
      [SerializeField] GameObject chapterButtonsPanel;
      [SerializeField] GameObject chapterDescriptionPanel;
      [SerializeField] GameObject chapterDescriptionBA;
      [SerializeField] GameObject chapterDescriptionUM;
      [SerializeField] GameObject chapterDescriptionSW;
      [SerializeField] GameObject chapterDescriptionIF;
      [SerializeField] GameObject chapterDescriptionSAL;
      [SerializeField] GameObject chapterDescriptionDA;
      [SerializeField] GameObject chapterDescriptionCF;
      [SerializeField] GameObject chapterDescriptionNM;
      [SerializeField] GameObject chapterDescriptionFT;
      [SerializeField] GameObject chapterDescriptionAOR;
      [SerializeField] UILabel titlePanelLabel;
      [SerializeField] UILabel continueButtonLabel;
      [SerializeField] MenuButton continueButton;
      [SerializeField] MenuButton normalDifficultyButton;
      [SerializeField] MainMenuTerminatorModelHandler terminatorHandler;
      [SerializeField] UILabel diffHeader;
      [SerializeField] UILabel diffDescription;
      [SerializeField] UILabel diffEffect;
      [SerializeField] GameObject ifBuyLabel;
      [SerializeField] GameObject salBuyLabel;
      [SerializeField] GameObject daBuyLabel;
      [SerializeField] GameObject chapterBuyLabel;
      [SerializeField] GUIScreen gameScreen;

      ScreenState currentState;
      MenuButton highlightedDifficultyButton;
      UnitChapter selectedChapter = UnitChapter.None;
      UnitChapter hoverChapter = UnitChapter.None;

      protected override void OnAwake()
      {
         // The configs have to be registered before Init, so the handler knows every chapter when
         // it starts.
         ConfigureTerminators();
         terminatorHandler.Init();
      }

      /// <summary>
      /// Each chapter gets its model setup up front, so ShowTerminator can later switch between
      /// them by chapter alone.
      /// </summary>
      void ConfigureTerminators()
      {
         var ultramarinesConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 3,
            Body = 0,
            Adornment = 1,
            ClassID = UnitClassID.HeavyMarine,
            Head = 2,
            LeftWeapon = WeaponKitID.PowerFist.ToString(),
            RightWeapon = WeaponKitID.StormBolter.ToString(),
            TopWeapon = WeaponKitID.CycloneMissileLauncherFrag.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.Ultramarines, ultramarinesConfig, false);
         var bloodangelsConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 3,
            Body = 3,
            Adornment = 1,
            ClassID = UnitClassID.Sergeant,
            Head = 4,
            LeftWeapon = WeaponKitID.ThunderHammer.ToString(),
            RightWeapon = WeaponKitID.StormShield.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.BloodAngels, bloodangelsConfig, false);
         var spacewolvesConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 3,
            Body = 1,
            Adornment = 3,
            ClassID = UnitClassID.MeleeMarine,
            Head = 2,
            LeftWeapon = WeaponKitID.WolfClaws.ToString(),
            RightWeapon = WeaponKitID.WolfClaws.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.SpaceWolves, spacewolvesConfig, false);
         var imperialfistsConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 3,
            Body = 5,
            Adornment = 8,
            ClassID = UnitClassID.Sergeant,
            Head = 0,
            LeftWeapon = WeaponKitID.PowerSword.ToString(),
            RightWeapon = WeaponKitID.CombiPlasmaBolter.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.ImperialFists, imperialfistsConfig, false);
         var salamandersConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 3,
            Body = 2,
            Adornment = 5,
            ClassID = UnitClassID.HeavyMarine,
            Head = 0,
            LeftWeapon = WeaponKitID.PowerFist.ToString(),
            RightWeapon = WeaponKitID.HeavyFlamer.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.Salamanders, salamandersConfig, false);
         var darkangelsConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 3,
            Body = 2,
            Adornment = 1,
            ClassID = UnitClassID.HeavyMarine,
            Head = 1,
            LeftWeapon = WeaponKitID.PowerFist.ToString(),
            RightWeapon = WeaponKitID.PlasmaCannon.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.DarkAngels, darkangelsConfig, false);
         var crimsonfistsConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 1,
            Body = 1,
            Adornment = 1,
            ClassID = UnitClassID.Sergeant,
            Head = 0,
            LeftWeapon = WeaponKitID.PowerSword.ToString(),
            RightWeapon = WeaponKitID.CombiPlasmaBolter.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.CrimsonFists, crimsonfistsConfig, false);
         var novamarinesConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 1,
            Body = 1,
            Adornment = 1,
            ClassID = UnitClassID.Sergeant,
            Head = 0,
            LeftWeapon = WeaponKitID.PowerSword.ToString(),
            RightWeapon = WeaponKitID.StormBolter.ToString(),
            TopWeapon = WeaponKitID.CycloneMissileLauncherFrag.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.NovaMarines, novamarinesConfig, false);
         var fleshtearersConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 1,
            Body = 1,
            Adornment = 1,
            ClassID = UnitClassID.Sergeant,
            Head = 0,
            LeftWeapon = WeaponKitID.WolfClaws.ToString(),
            RightWeapon = WeaponKitID.WolfClaws.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.FleshTearers, fleshtearersConfig, false);
         var angelsofredemptionConfig = new TerminatorCustomizerView.TerminatorViewConfiguration
         {
            Rank = 1,
            Body = 1,
            Adornment = 1,
            ClassID = UnitClassID.Sergeant,
            Head = 0,
            LeftWeapon = WeaponKitID.PowerFist.ToString(),
            RightWeapon = WeaponKitID.PlasmaCannon.ToString()
         };
         terminatorHandler.SetConfig(UnitChapter.AngelsOfRedemption, angelsofredemptionConfig, false);

         // The menu starts with no chapter in WorldModel until the player picks one.
         WorldModel.Instance.Chapter = UnitChapter.None;
      }

      void SelectChapter(UnitChapter chapter)
      {
         selectedChapter = chapter;
         // WorldModel is reset before the chapter is stored, so state from an earlier pick cannot
         // carry over. SelectChapter(None) also clears the model without leaving the chapter
         // screen.
         WorldModel.Instance.Reset();
         WorldModel.Instance.Chapter = selectedChapter;
         AscensionMenuEnvironment.Instance.SelectChapter(chapter);

         // None only clears the selection. A real chapter moves straight to difficulty select with
         // no difficulty button highlighted.
         if (chapter != UnitChapter.None)
         {
            SetState(ScreenState.DifficultySelect);
            ClearDifficultyHighlight();
         }
      }

      protected override void OnShowHandler()
      {
         AscensionMenuEnvironment.Instance.ShowChapterSelectFlags();
         WorldModel.Instance.Reset();
         SetState(ScreenState.ChapterSelect);
         // The buy label is shown only while the matching pack is not in use. The three pack IDs
         // match the ones checked for those chapter buttons.
         ifBuyLabel.SetActive(!Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BSPack.ID));
         salBuyLabel.SetActive(!Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ATAPack.ID));
         daBuyLabel.SetActive(!Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BOSPack.ID));
         // This hides the buy label for the chapter pack even though those chapter buttons still
         // check ChapterPack ownership when clicked.
         chapterBuyLabel.SetActive(false);                                                              // there is no dlc for chapter packs
         continueButton.State = MenuButton.ButtonState.Inactive;
         // This call is needed because OnShowHandler does not clear selectedChapter itself.
         // Without it, a chapter kept from a previous visit would stay selected. Passing None here
         // never changes the screen state.
         SelectChapter(UnitChapter.None);                                                               // reset chapter selection
         ClearDifficultyHighlight();
      }


      protected override void OnHideHandler()
      {
         AscensionMenuEnvironment.Instance.HideChapterSelectFlags();
      }

      void GotoGameScreen()
      {
         // Every flag except the selected chapter's is hidden before the fade, so the chosen flag
         // stays visible during the transition.
         AscensionMenuEnvironment.Instance.HideOtherChapterMenuFlags(selectedChapter);
         StartCoroutine(FadeIntoGameScreen());
      }

      IEnumerator FadeIntoGameScreen()
      {
         // Input is blocked for the whole fade, so a second click cannot start the coroutine
         // again.
         FadeScreenController.Instance.FadeOutBlockInput();
         while (FadeScreenController.Instance.Fading)
         {
            yield return null;
         }

         // Units are generated only after the fade has finished, once the chapter and difficulty
         // in WorldModel are final. The screen is then switched while it is still dark.
         WorldModel.Instance.GenerateUnits();

         Hide();
         gameScreen.Show();
      }

      void SetState(ScreenState state)
      {
         // Each state change re-initialises the model handler first. The branches below then show
         // whichever terminator that state needs.
         terminatorHandler.Init();
         currentState = state;
         // These lines hide every panel and the continue button, so each branch only has to turn
         // on what it needs. Only the custom state shows the continue button again.
         selectDifficultyPanel.SetActive(false);
         customDifficultyPanel.Hide();
         continueButton.gameObject.SetActive(false);
         if (state == ScreenState.ChapterSelect)
         {
            if (selectedChapter == UnitChapter.None)
            {
               // With no chapter chosen, Ultramarines stands in, so a model and a description are
               // always on screen. The field is set back to None a few lines below.
               selectedChapter = UnitChapter.Ultramarines;
            }
            terminatorHandler.ShowTerminator(selectedChapter);
            ShowChapterDescription(selectedChapter);
            // Order matters here. The stored hover chapter is applied before the flags are shown,
            // and then the current chapter is hovered last, so its flag is the one left
            // highlighted.
            AscensionMenuEnvironment.Instance.ChapterOnHover(hoverChapter);        // show flags of futured selectable chapters
            AscensionMenuEnvironment.Instance.ShowChapterSelectFlags();            // show flag of current chapter
            AscensionMenuEnvironment.Instance.ChapterOnHover(selectedChapter);     // hover flag of current chapter
            // Clearing the selection here means that when the player comes back from difficulty
            // select, the chapter shown (the previous pick, or Ultramarines if none) is only a
            // preview. Continue then moves straight to difficulty select without calling
            // SelectChapter again, so WorldModel.Chapter keeps whatever SelectChapter last stored.
            selectedChapter = UnitChapter.None;
            ShowChapterDescriptions();
            continueButtonLabel.text = Localizer.GetText("MENU_BUTTON_TEXT_CONFIRM");
            titlePanelLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_CHOOSE_CHAPTER");
         }
         else if (state == ScreenState.DifficultySelect)
         {
            // Re-enabling the last highlighted button lets it be clicked again after returning to
            // this state. The hover text is then reset to Normal, not to the old highlight.
            if (highlightedDifficultyButton != null)
            {
               highlightedDifficultyButton.State = MenuButton.ButtonState.Active;
            }
            selectDifficultyPanel.SetActive(true);
            AscensionMenuEnvironment.Instance.HideChapterSelectFlags();
            HideChapterDescriptions();
            titlePanelLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_CHOOSE_DIFFICULTY");
            // Normal's texts are filled in before any hover happens, so the description labels are
            // never empty when the panel opens.
            OnDifficultyHover(normalDifficultyButton);
         }
         else if (state == ScreenState.CustomDifficulty)
         {
            customDifficultyPanel.Show();
            continueButton.gameObject.SetActive(true);
            continueButton.State = MenuButton.ButtonState.Active;
            continueButtonLabel.text = Localizer.GetText("MENU_BUTTON_TEXT_CONFIRM");
            titlePanelLabel.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_CUSTOM_DIFFICULTY");
         }
      }

      void ClearDifficultyHighlight()
      {
         highlightedDifficultyButton = null;
         // GetComponentsInChildren skips inactive objects by default. Buttons under an inactive
         // panel are therefore not reset here.
         MenuButton[] menuButtons = selectDifficultyPanel.GetComponentsInChildren<MenuButton>();
         foreach (MenuButton menuButton in menuButtons)
         {
            menuButton.State = MenuButton.ButtonState.Active;
         }
      }

      /// <summary>
      /// Only one difficulty button is in the Selected state at a time. The previous one goes back
      /// to Active before the new one is marked.
      /// </summary>
      void SetHighlight(MenuButton menuButton)
      {
         if (highlightedDifficultyButton != null)
         {
            highlightedDifficultyButton.State = MenuButton.ButtonState.Active;
         }
         highlightedDifficultyButton = menuButton;
         // menuButton must not be null. It comes from GetComponent on the sender, so every
         // difficulty button needs a MenuButton component.
         highlightedDifficultyButton.State = MenuButton.ButtonState.Selected;
      }


      void ShowChapterDescriptions()
      {
         chapterButtonsPanel.SetActive(true);
         chapterDescriptionPanel.SetActive(true);
      }

      void HideChapterDescriptions()
      {
         chapterButtonsPanel.SetActive(false);
         chapterDescriptionPanel.SetActive(false);
      }

      /// <summary>
      /// Exactly one description is active for a known chapter. None or any other value hides them
      /// all.
      /// </summary>
      void ShowChapterDescription(UnitChapter chapter)
      {
         chapterDescriptionBA.SetActive(chapter == UnitChapter.BloodAngels);
         chapterDescriptionUM.SetActive(chapter == UnitChapter.Ultramarines);
         chapterDescriptionSW.SetActive(chapter == UnitChapter.SpaceWolves);
         chapterDescriptionIF.SetActive(chapter == UnitChapter.ImperialFists);
         chapterDescriptionSAL.SetActive(chapter == UnitChapter.Salamanders);
         chapterDescriptionDA.SetActive(chapter == UnitChapter.DarkAngels);
         chapterDescriptionCF.SetActive(chapter == UnitChapter.CrimsonFists);
         chapterDescriptionFT.SetActive(chapter == UnitChapter.FleshTearers);
         chapterDescriptionNM.SetActive(chapter == UnitChapter.NovaMarines);
         chapterDescriptionAOR.SetActive(chapter == UnitChapter.AngelsOfRedemption);
      }

      /// <summary>
      /// Buttons are told apart only by their GameObject names. Renaming one in the scene silently
      /// stops its handling.
      /// </summary>
      void OnButtonClicked(MonoBehaviour sender)
      {
         if (sender.name == "BackButton")
         {
            if (currentState == ScreenState.ChapterSelect)
            {
               SelectChapter(UnitChapter.None);
               MainMenuController.Instance.GoToMainMenu();
               Hide();
            }
            else if (currentState == ScreenState.DifficultySelect)
            {
               SetState(ScreenState.ChapterSelect);
            }
            else if (currentState == ScreenState.CustomDifficulty)
            {
               // The custom values are written to WorldModel even on Back, so edits made in the
               // panel are kept when the player returns to difficulty select.
               customDifficultyPanel.UpdateWorldModelCustomDifficulty();
               SetState(ScreenState.DifficultySelect);
            }
         }
         else if (sender.name == "ContinueButton")
         {
            if (currentState == ScreenState.ChapterSelect)
            {
               SetState(ScreenState.DifficultySelect);
            }
            else if (currentState == ScreenState.DifficultySelect)
            {
               GotoGameScreen();
            }
            else if (currentState == ScreenState.CustomDifficulty)
            {
               customDifficultyPanel.UpdateWorldModelCustomDifficulty();
               GotoGameScreen();
            }
         }
         // This check runs after the Back and Continue handling, against the state as it is now. A
         // Back or Continue that just changed the state is therefore judged by the new state, but
         // those names never match a chapter button.
         if (currentState == ScreenState.ChapterSelect)
         {
            if (sender.name == "UltraMarinesButton")
            {
               SelectChapter(UnitChapter.Ultramarines);
            }
            else if (sender.name == "BloodAngelsButton")
            {
               SelectChapter(UnitChapter.BloodAngels);
            }
            else if (sender.name == "SpaceWolvesButton")
            {
               SelectChapter(UnitChapter.SpaceWolves);
            }
            else if (sender.name == "ImperialFistsButton")
            {
               // Chapters that need an add-on can always be picked in the editor. In a build
               // without the pack, the click opens the add-on overlay and does not change the
               // selection.
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BSPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.ImperialFists);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
            else if (sender.name == "SalamandersButton")
            {
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ATAPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.Salamanders);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
            else if (sender.name == "DarkAngelsButton")
            {
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.BOSPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.DarkAngels);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
            else if (sender.name == "CrimsonFistsButton")
            {
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ChapterPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.CrimsonFists);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
            else if (sender.name == "NovaMarinesButton")
            {
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ChapterPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.NovaMarines);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
            else if (sender.name == "FleshTearersButton")
            {
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ChapterPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.FleshTearers);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
            else if (sender.name == "AngelsOfRedemptionButton")
            {
               if (Game.Model.DLC.DLCSystem.Instance.IsUsed(Game.Model.DLC.ChapterPack.ID) || Application.isEditor)
               {
                  SelectChapter(UnitChapter.AngelsOfRedemption);
               }
               else
               {
                  Game.Model.DLC.DLCSystem.Instance.CallDLCOverlay();
               }
            }
         }
      }

      /// <summary>
      /// Easy, Normal, Hard and Impossible set the difficulty and start the game at once. An
      /// unknown name keeps the previous difficulty but still starts the game.
      /// </summary>
      void OnDifficultyButtonClicked(MonoBehaviour sender)
      {
         MenuButton menuButton = sender.GetComponent<MenuButton>();
         SetHighlight(menuButton);

         if (sender.name == "Easy")
         {
            WorldModel.Instance.GameDifficulty = GameDifficulty.Easy;
         }

         // This is a separate if, not an else-if, so "Easy" also falls through the chain below. No
         // branch matches it, so it reaches GotoGameScreen like the other fixed difficulties.
         if (sender.name == "Normal")
         {
            WorldModel.Instance.GameDifficulty = GameDifficulty.Normal;
         }
         else if (sender.name == "Hard")
         {
            WorldModel.Instance.GameDifficulty = GameDifficulty.Hard;
         }
         else if (sender.name == "Impossible")
         {
            WorldModel.Instance.GameDifficulty = GameDifficulty.Impossible;
         }
         else if (sender.name == "Custom")
         {
            // Custom does not start the game. It opens the custom panel, and the chosen values are
            // only written to WorldModel when the player leaves that panel with Back or Continue.
            WorldModel.Instance.GameDifficulty = GameDifficulty.Custom;
            SetState(ScreenState.CustomDifficulty);
            return;
         }

         GotoGameScreen();
      }

      void OnDifficultyHover(MonoBehaviour sender)
      {
         diffEffect.gameObject.SetActive(true);
         if (sender.name == "Easy")
         {
            diffHeader.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EASY");
            diffDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_EASY");
            diffEffect.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EFFECT_EASY");
         }

         // This is a separate if rather than an else-if. "Easy" still ends with the Easy texts,
         // because none of the branches below match that name.
         if (sender.name == "Normal")
         {
            diffHeader.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_NORMAL");
            diffDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_NORMAL");
            diffEffect.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EFFECT_NORMAL");
         }
         else if (sender.name == "Hard")
         {
            diffHeader.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_HARD");
            diffDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_HARD");
            diffEffect.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EFFECT_HARD");
         }
         else if (sender.name == "Impossible")
         {
            diffHeader.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_IMPOSSIBLE");
            diffDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_IMPOSSIBLE");
            diffEffect.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EFFECT_IMPOSSIBLE");
         }
         else if (sender.name == "Custom")
         {
            diffHeader.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_CUSTOM");
            diffDescription.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_DESC_CUSTOM");
            diffEffect.text = Localizer.GetText("MENU_TEXT_CAMPAIGN_DIFFICULTY_EFFECT_CUSTOM");
         }
      }

      /// <summary>
      /// Hover changes only the preview and hoverChapter, never the selection. An unknown name is
      /// logged and leaves the preview as it was.
      /// </summary>
      void OnButtonHover(MonoBehaviour sender)
      {
         if (sender.name == "SpaceWolvesButton")
         {
            hoverChapter = UnitChapter.SpaceWolves;
         }
         else if (sender.name == "UltraMarinesButton")
         {
            hoverChapter = UnitChapter.Ultramarines;
            // Ultramarines calls ShowTerminator twice, here and again after the chain. The rest
            // are shown only once, after the chain.
            terminatorHandler.ShowTerminator(hoverChapter);
         }
         else if (sender.name == "BloodAngelsButton")
         {
            hoverChapter = UnitChapter.BloodAngels;
         }
         else if (sender.name == "ImperialFistsButton")
         {
            hoverChapter = UnitChapter.ImperialFists;
         }
         else if (sender.name == "SalamandersButton")
         {
            hoverChapter = UnitChapter.Salamanders;
         }
         else if (sender.name == "DarkAngelsButton")
         {
            hoverChapter = UnitChapter.DarkAngels;
         }
         else if (sender.name == "CrimsonFistsButton")
         {
            hoverChapter = UnitChapter.CrimsonFists;
         }
         else if (sender.name == "FleshTearersButton")
         {
            hoverChapter = UnitChapter.FleshTearers;
         }
         else if (sender.name == "NovaMarinesButton")
         {
            hoverChapter = UnitChapter.NovaMarines;
         }
         else if (sender.name == "AngelsOfRedemptionButton")
         {
            hoverChapter = UnitChapter.AngelsOfRedemption;
         }
         else
         {
            Debug.LW("Chapter not implemented " + sender.name);
            return;
         }

         ShowChapterDescription(hoverChapter);
         terminatorHandler.ShowTerminator(hoverChapter);
         AscensionMenuEnvironment.Instance.ChapterOnHover(hoverChapter);
      }

      void OnButtonLeave(MonoBehaviour sender)
      {
      }
   }
}
