/*
 * Declares GUI transition and state enums, screen and popup identifiers with fixed numbers, button
 * messages for menu navigation, integer debug category constants, and a callback delegate that
 * takes one goToShop flag.
 */
using UnityEngine;

public enum GUITransitions
{
    StartBeforeProcessing,
    StartAfterProcessing,
    StopProcessing
}

public enum GUIStatesObsolete
{
    Ready,
    ProcessingBeforeTransition,
    ProcessingAfterTransition,
    Invalid
};

/// <summary>
/// Values are explicit and do not follow declaration order; for example, TutorialPopup = 44 is
/// declared after 53. No two members share a number, and numbers such as 5, 6 and 15 are free. A
/// new screen therefore needs an unused number, and any code that stores a screen as an int depends
/// on these values.
/// </summary>
public enum GUIScreens
{
    None = 0,
    MainMenu = 1,
    GameHUD = 2,
    CreditsMenu = 3,
    OptionsMenu = 4,
    ExitMenu = 7,
    ExpiredMenu = 8,
    PiratedMenu = 9,
    StolenMenu = 10,
    InstructionsMenu = 11,
    AchievementsMenu = 12,
    DeveloperMenu = 13,
    HighscoreMenu = 14,
    EditorMenu = 16,
    ContainerEditorMenu = 18,   
    DeathMenu = 19,
    QuestionMenu = 20, // AKA ConfirmMenu
    DemoOverMenu = 21,
    GameLoadMenu = 22,
    TitleMenu = 23,
    EndScreen = 25,   
    SquadSelectMenu = 29,
    SaveSlotMenu = 30,
    CustomizeSquadMenu = 31,
    Pass2PlayMenu = 32,
    MultiplayerMenu = 39,
    ShopMenu = 43,
    
    ArmorEditPopup = 35,
    GrenadeEditPopup = 36,
    SkillsEditPopup = 37,
    DeleteUnitConfirmPopup = 54,
    ConnectionPopup = 41,
    MapUnlockPopup = 42,

    // MP
    MPConfirmPopup = 46,
    EnterFriendPopup = 48,
    CreateAccountPopup = 49,
    LoginPopup = 50,	
    
    LanguageSelectionMenu = 51,
    DeleteSlotConfirmPopup = 52,
    InformationPopup = 53,

    TutorialPopup = 44,
    HelpMenu = 45,
    MPInvitationPopup = 47,
    TestMissionDescription = 55

}

public enum GUIMessages
{
    RightButton,
    LeftButton,
    UpButton,
    DownButton,
    ActivatePressedButton,
    ActivateReleasedButton,
    BackPressedButton,
    BackReleasedButton
}

public static class DebugCategory
{
    /// <summary>
    /// These are plain int constants rather than an enum, numbered 0 to 8.
    /// </summary>
    public const int UNSPECIFIED = 0;
    public const int TRIGGERS = 1;
    public const int GUI = 2;
    public const int TXEditor = 3;
    public const int LanvodexOnly = 4;
    public const int FensanixOnly = 5;
    public const int MissionLoading = 6;
    public const int GameCore = 7;
    public const int JalranoOnly = 8;
}

public delegate void BuyCallbackDelegate(bool goToShop);
