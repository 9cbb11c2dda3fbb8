/*
 * Lets the player choose one of three chapters, keeps exactly one chapter button highlighted and
 * saves the choice to SystemSettings. Show and ShowSingleDialog both go through Init, which shows
 * the screen and clears the SpaceWolvesFirstTry setting once the FangsOfFenris campaign is
 * unlocked. Init then relabels the back button a frame later. The back button returns to the main
 * menu by whichever route is available.
 */
using UnityEngine;
using System.Collections;
using EvteLio.Helpers;
using GarroTix.NetworkedCombatSystem.Model;

namespace EvteLio.SpaceHulk.GUI {
public class ChapterScreen : GUIScreen
{
    #region Fields

    /// <summary>
    /// The blood angels button.
    /// </summary>
    [SerializeField]
    private LanguageButton bloodAngelsButton;

    /// <summary>
    /// The space wolves button.
    /// </summary>
    [SerializeField]
    private LanguageButton spaceWolvesButton;

    /// <summary>
    /// The ultramarines button.
    /// </summary>
    [SerializeField]
    private LanguageButton ultramarinesButton;

    #endregion

    #region Protected

    private void Init(bool singleDialog)
    {
        base.Show();

        // This is cleared and saved once; after the flag is false the branch is skipped.
        if (SystemSettings.Instance.SpaceWolvesFirstTry && MissionController.Instance.IsCampaignUnlocked("FangsOfFenris"))
        {
            SystemSettings.Instance.SpaceWolvesFirstTry = false;
            SystemSettings.Instance.SaveOptions();
        }

        StartCoroutine(ChangeBackLabel(singleDialog));
    }

    /// <summary>
    /// Any chapter other than BloodAngels or SpaceWolves highlights the Ultramarines button.
    /// </summary>
    private void SetActiveButton(UnitChapter chapter)
    {
        if (chapter == UnitChapter.BloodAngels)
        {
            bloodAngelsButton.IsActiveLanguage = true;
            spaceWolvesButton.IsActiveLanguage = false;
            ultramarinesButton.IsActiveLanguage = false;
        }
        else if (chapter == UnitChapter.SpaceWolves)
        {
            bloodAngelsButton.IsActiveLanguage = false;
            spaceWolvesButton.IsActiveLanguage = true;
            ultramarinesButton.IsActiveLanguage = false;
        }
        else
        {
            bloodAngelsButton.IsActiveLanguage = false;
            spaceWolvesButton.IsActiveLanguage = false;
            ultramarinesButton.IsActiveLanguage = true;
        }
    }

    /// <summary>
    /// Changes the label of back button and back event (for single mission dialog screen)
    /// </summary>
    private IEnumerator ChangeBackLabel(bool singleDialog)
    {
        // The button search runs only after a frame has passed since Init showed the screen.
        yield return null;

        // GetComponentsInChildren skips inactive children by default, so a back button that is
        // inactive at this point keeps its old label; every active button named BackButton is
        // relabelled.
        MenuButton[] menuButtons = this.gameObject.GetComponentsInChildren<MenuButton>();
        foreach (MenuButton mb in menuButtons)
        {
            if (mb.name == "BackButton")
            {
                if (!singleDialog)
                {
                    mb.Text = Localizer.GetText("MENU_BUTTON_BACK");
                }
                else
                {
                    mb.Text = Localizer.GetText("GAME_BUTTON_DEBRIEFING_CONTINUE");
                }
            }
        }
    }

    #endregion

    #region Properties

    #endregion

    #region Public

    public override void Show()
    {
        Init(false);
    }

    public void ShowSingleDialog(bool singleDialog)
    {
        Init(singleDialog);
    }

    /// <summary>
    /// Returns true unconditionally.
    /// </summary>
    public static bool SpaceWolvesChapterUnlocked()
    {
        return true;
    }
    #endregion

    #region Button Calls

    /// <summary>
    /// Runs on every enable and highlights the chapter stored in settings, so the buttons match it
    /// even if the setting changed while the screen was off.
    /// </summary>
    private void OnEnable()
    {
        bloodAngelsButton.InvertFontColors = true;
        spaceWolvesButton.InvertFontColors = true;
        ultramarinesButton.InvertFontColors = true;

        SetActiveButton(SystemSettings.Instance.Chapter);

    }

    /// <summary>
    /// Called when [button clicked].
    /// </summary>
    /// <param name="sender">The sender.</param>
    private void OnButtonClicked(MonoBehaviour sender)
    {
        if (sender.name == "BackButton")
        {
            // Without a main menu screen instance, the controller's GoToMainMenu is used.
            // Otherwise the existing screen is shown if it is inactive, and its news ticker is
            // turned on before this screen hides.
            if (MainMenuScreen.Instance == null)
            {
                MainMenuController.Instance.GoToMainMenu();
                Hide();
                return;
            }
            else
            {
                if (!MainMenuScreen.Instance.gameObject.activeSelf)
                {
                    MainMenuScreen.Instance.Show();
                }
                MainMenuScreen.Instance.NewsTickerVisible = true;
                Hide();

                return;
            }
        }

        // Holds the chapter as it was before the click; sender names other than the three chapter
        // buttons change nothing.
        UnitChapter backupChapter = SystemSettings.Instance.Chapter;
        if (sender.name == "BloodAngelsButton")
        {
            SetActiveButton(UnitChapter.BloodAngels);

            SystemSettings.Instance.Chapter = UnitChapter.BloodAngels;
        }
        else if (sender.name == "SpaceWolvesButton")
        {
            SetActiveButton(UnitChapter.SpaceWolves);

            SystemSettings.Instance.Chapter = UnitChapter.SpaceWolves;
        }
        else if (sender.name == "UltramarinesButton")
        {
            SetActiveButton(UnitChapter.Ultramarines);

            SystemSettings.Instance.Chapter = UnitChapter.Ultramarines;
        }

        // Saves and updates the chapter manager only on a real change, so clicking the already
        // selected chapter writes nothing.
        if (backupChapter != SystemSettings.Instance.Chapter)
        {
            SystemSettings.Instance.SaveOptions();
            ChaptersManager.Instance.UpdateChapter();
        }
    }

    #endregion Button Calls
}
}
