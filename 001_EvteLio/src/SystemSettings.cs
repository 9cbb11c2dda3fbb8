/*
 * Keeps one shared settings object, built on the first read of Instance, whose fields mirror the
 * PlayerPrefs keys of the same names. LoadOptions and SaveOptions go through the same keys in the
 * same groups, and bools are stored as ints (1 or 0) through SetBool and GetBool. FirstGame is the
 * exception: it has no field and reads or writes its key directly on every access. LanguageChosen
 * is not a stored key; it is true when the PreferredLanguage key exists.
 */
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// The player's options. The values are read from PlayerPrefs when the settings are first used,
/// fall back to the *Default constants when nothing was saved yet, and are written back only by
/// SaveOptions. Audio and video values are applied to the running game as soon as they are set, so
/// the option panels can preview them.
/// </summary>
public class SystemSettings
{
    /// <summary>
    /// These constants are LoadOptions' fallbacks; BattleLog, ShowStatsPanelOnMissionStart,
    /// ScreenEdgeScroll, UseTerminatorTurnTime, TerminatorTurnTime, DefaultDifficultyIndex,
    /// SpaceWolvesFirstTry and Chapter take literal fallbacks there instead.
    /// </summary>
    public const float musicVolumeDefault = 0.8f;
    public const float sfxVolumeDefault = 1f;
    public const float ambientVolumeDefault = 1f;
    public const float voiceoverVolumeDefault = 1f;

    public const float gammaDefault = 0.5f;
    public const float vignetteDefault = 0.5f;
    public const float colorCorrectionDefault = 0.5f;
    public const float bloomDefault = 0.5f;
    public const float noiseGrainDefault = 0.5f;

    /// <summary>
    /// Index into the engine's quality levels; it reaches QualitySettings only when the
    /// QualitySetting property is set.
    /// </summary>
    public const int qualitySettingDefault = 3;
    public const int vsyncSettingDefault = 1;
    public const bool fullscreenDefault = true;
    public const bool showVFXDefault = true;
    public const bool disableVolLightDefault = false;
    public const bool disableOverwatchConesDefault = false;

    public const bool overrideSkinIdDefault = false;
    public const string genestealerSkinIdDefault = "spacehulk";
    public const bool objectivesListDefault = true;
    public const bool povCameraDefault = true;
    public const bool endTurnConfirmationDefault = true;
    public const bool showObjectiveMarkersDefault = true;
    public const int animationSpeedIndexDefault = 0;
    public const int plasmaColorIndexDefault = 0;

    /// <summary>
    /// Used when no PreferredLanguage key exists; LanguageChosen is then false.
    /// </summary>
    private const string DefaultLanguage = "US";

    /// <summary>
    /// Animation speed factors, indexed by AnimationSpeedIndex: normal, fast, very fast.
    /// </summary>
    private static readonly float[] animationSpeeds = { 1f, 1.5f, 2f };

    /// <summary>
    /// Assigned only by the Instance getter, so every caller shares one object for the life of the
    /// process.
    /// </summary>
    private static SystemSettings instance;

    /// <summary>
    /// LoadOptions writes these backing fields directly, so loading triggers no audio handler call
    /// and no engine change.
    /// </summary>
    private float musicVolume;
    private float sfxVolume;
    private float ambientVolume;
    private float voiceoverVolume;
    private int qualitySetting;
    private int vsyncSetting;
    private bool fullscreen;

    public static SystemSettings Instance
    {
        get
        {
            // The object is stored before LoadOptions runs, so a read of Instance made during
            // loading would see it with unloaded fields.
            if (instance == null)
            {
                instance = new SystemSettings();
                instance.LoadOptions();
            }
            return instance;
        }
    }

    #region Audio

    public float MusicVolume
    {
        get { return musicVolume; }
        set
        {
            // The field is assigned before the call because SetMusicVolume takes no argument. When
            // there is no handler, the value is only kept.
            musicVolume = value;
            if (MusicHandler.Instance != null)
            {
                MusicHandler.Instance.SetMusicVolume();
            }
        }
    }

    public float SfxVolume
    {
        get { return sfxVolume; }
        set
        {
            // As with music, the value is stored first, because SetSFXVolume takes no argument.
            sfxVolume = value;
            if (AudioHandler.Instance != null)
            {
                AudioHandler.Instance.SetSFXVolume();
            }
        }
    }

    public float AmbientVolume
    {
        get { return ambientVolume; }
        set
        {
            ambientVolume = value;
            if (AudioHandler.Instance != null)
            {
                AudioHandler.Instance.SetAmbientVolume();
            }
        }
    }

    public float VoiceoverVolume
    {
        get { return voiceoverVolume; }
        set
        {
            voiceoverVolume = value;
            if (AudioHandler.Instance != null)
            {
                AudioHandler.Instance.SetVoiceoverVolume();
            }
        }
    }

    #endregion

    #region Video

    /// <summary>
    /// These are kept and saved here, and nothing in this class applies them to the camera.
    /// </summary>
    public float Gamma { get; set; }
    public float Vignette { get; set; }
    public float ColorCorrection { get; set; }
    public float Bloom { get; set; }
    public float NoiseGrain { get; set; }

    /// <summary>
    /// Index of the engine quality level; setting it switches the level.
    /// </summary>
    public int QualitySetting
    {
        get { return qualitySetting; }
        set
        {
            // Each set switches the engine level, even when the value is unchanged.
            qualitySetting = value;
            QualitySettings.SetQualityLevel(value);
        }
    }

    /// <summary>
    /// 0 = off, 1 = every frame, 2 = every second frame.
    /// </summary>
    public int VSyncSetting
    {
        get { return vsyncSetting; }
        set
        {
            vsyncSetting = value;
            // Copied straight to the engine's vSyncCount with no range check.
            QualitySettings.vSyncCount = value;
        }
    }

    public bool Fullscreen
    {
        get { return fullscreen; }
        set
        {
            fullscreen = value;
            // Applied to the window at once, so a preview toggle changes the screen before any
            // save.
            Screen.fullScreen = value;
        }
    }

    public bool ShowVFX { get; set; }
    public bool DisableVolLight { get; set; }
    public bool DisableOverwatchCones { get; set; }

    #endregion

    #region Gameplay

    public int AnimationSpeedIndex { get; set; }
    public bool POVCamera { get; set; }
    public bool BattleLog { get; set; }
    public bool EndTurnConfirmation { get; set; }
    public bool ObjectivesList { get; set; }
    public bool ShowObjectiveMarkers { get; set; }
    public bool ShowStatsPanelOnMissionStart { get; set; }
    public bool ScreenEdgeScroll { get; set; }
    public string GenestealerSkinId { get; set; }
    public bool OverrideSkinId { get; set; }
    public int PlasmaColorIndex { get; set; }
    public bool UseTerminatorTurnTime { get; set; }

    /// <summary>
    /// Seconds the terminator player has per turn when UseTerminatorTurnTime is on.
    /// </summary>
    public float TerminatorTurnTime { get; set; }

    public int DefaultDifficultyIndex { get; set; }

    #endregion

    #region Profile

    /// <summary>
    /// Locale code of the texts: US, IT, DE, FR, ES or RU.
    /// </summary>
    public string PreferredLanguage { get; set; }

    /// <summary>
    /// False until a language was picked and saved once; the main menu asks for it on first start.
    /// </summary>
    public bool LanguageChosen { get; private set; }

    public UnitChapter Chapter { get; set; }
    /// <summary>Kept at once: the tutorial's end clears it with no options save after it.</summary>
    public bool FirstGame { get { return GetBool("FirstGame", true); } set { SetBool("FirstGame", value); PlayerPrefs.Save(); } }
    /// <summary>
    /// LoadOptions gives this true when no value was saved.
    /// </summary>
    public bool SpaceWolvesFirstTry { get; set; }

    #endregion

    /// <summary>
    /// Speed factor for unit animations, from AnimationSpeedIndex.
    /// </summary>
    public float GetAnimationSpeed()
    {
        // Clamping keeps a stale or hand-edited index in range: 5 clamps to 2 and gives 2f, and -1
        // clamps to 0 and gives 1f.
        int index = Mathf.Clamp(AnimationSpeedIndex, 0, animationSpeeds.Length - 1);
        return animationSpeeds[index];
    }

    /// <summary>
    /// Writes every option to PlayerPrefs and flushes them to disk.
    /// </summary>
    public void SaveOptions()
    {
        // The audio and video values are read from the backing fields, so saving never calls the
        // setters and has no side effect on the running game.
        PlayerPrefs.SetFloat("MusicVolume", musicVolume);
        PlayerPrefs.SetFloat("SfxVolume", sfxVolume);
        PlayerPrefs.SetFloat("AmbientVolume", ambientVolume);
        PlayerPrefs.SetFloat("VoiceoverVolume", voiceoverVolume);

        PlayerPrefs.SetFloat("Gamma", Gamma);
        PlayerPrefs.SetFloat("Vignette", Vignette);
        PlayerPrefs.SetFloat("ColorCorrection", ColorCorrection);
        PlayerPrefs.SetFloat("Bloom", Bloom);
        PlayerPrefs.SetFloat("NoiseGrain", NoiseGrain);
        PlayerPrefs.SetInt("QualitySetting", qualitySetting);
        PlayerPrefs.SetInt("VSyncSetting", vsyncSetting);
        SetBool("Fullscreen", fullscreen);
        SetBool("ShowVFX", ShowVFX);
        SetBool("DisableVolLight", DisableVolLight);
        SetBool("DisableOverwatchCones", DisableOverwatchCones);

        PlayerPrefs.SetInt("AnimationSpeedIndex", AnimationSpeedIndex);
        SetBool("POVCamera", POVCamera);
        SetBool("BattleLog", BattleLog);
        SetBool("EndTurnConfirmation", EndTurnConfirmation);
        SetBool("ObjectivesList", ObjectivesList);
        SetBool("ShowObjectiveMarkers", ShowObjectiveMarkers);
        SetBool("ShowStatsPanelOnMissionStart", ShowStatsPanelOnMissionStart);
        SetBool("ScreenEdgeScroll", ScreenEdgeScroll);
        PlayerPrefs.SetString("GenestealerSkinId", GenestealerSkinId);
        SetBool("OverrideSkinId", OverrideSkinId);
        PlayerPrefs.SetInt("PlasmaColorIndex", PlasmaColorIndex);
        SetBool("UseTerminatorTurnTime", UseTerminatorTurnTime);
        PlayerPrefs.SetFloat("TerminatorTurnTime", TerminatorTurnTime);
        PlayerPrefs.SetInt("DefaultDifficultyIndex", DefaultDifficultyIndex);

        // A save marks the language as chosen even when it is still the default "US", so the
        // first-start language prompt is not shown again.
        PlayerPrefs.SetString("PreferredLanguage", PreferredLanguage);
        LanguageChosen = true;
        // The chapter is stored as the enum's int, so reordering UnitChapter members would change
        // which chapter a saved game loads.
        PlayerPrefs.SetInt("Chapter", (int)Chapter);
        SetBool("SpaceWolvesFirstTry", SpaceWolvesFirstTry);

        // This flushes the preferences to disk at once, instead of only when the game quits
        // normally.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads the saved options; keys never saved get their defaults.
    /// </summary>
    private void LoadOptions()
    {
        musicVolume = PlayerPrefs.GetFloat("MusicVolume", musicVolumeDefault);
        sfxVolume = PlayerPrefs.GetFloat("SfxVolume", sfxVolumeDefault);
        ambientVolume = PlayerPrefs.GetFloat("AmbientVolume", ambientVolumeDefault);
        voiceoverVolume = PlayerPrefs.GetFloat("VoiceoverVolume", voiceoverVolumeDefault);

        Gamma = PlayerPrefs.GetFloat("Gamma", gammaDefault);
        Vignette = PlayerPrefs.GetFloat("Vignette", vignetteDefault);
        ColorCorrection = PlayerPrefs.GetFloat("ColorCorrection", colorCorrectionDefault);
        Bloom = PlayerPrefs.GetFloat("Bloom", bloomDefault);
        NoiseGrain = PlayerPrefs.GetFloat("NoiseGrain", noiseGrainDefault);
        // The loaded level goes only into the field, so the engine keeps its current level until
        // QualitySetting is assigned.
        qualitySetting = PlayerPrefs.GetInt("QualitySetting", qualitySettingDefault);
        vsyncSetting = PlayerPrefs.GetInt("VSyncSetting", vsyncSettingDefault);
        fullscreen = GetBool("Fullscreen", fullscreenDefault);
        ShowVFX = GetBool("ShowVFX", showVFXDefault);
        DisableVolLight = GetBool("DisableVolLight", disableVolLightDefault);
        DisableOverwatchCones = GetBool("DisableOverwatchCones", disableOverwatchConesDefault);

        AnimationSpeedIndex = PlayerPrefs.GetInt("AnimationSpeedIndex", animationSpeedIndexDefault);
        POVCamera = GetBool("POVCamera", povCameraDefault);
        // BattleLog has no constant; it defaults to shown.
        BattleLog = GetBool("BattleLog", true);
        EndTurnConfirmation = GetBool("EndTurnConfirmation", endTurnConfirmationDefault);
        ObjectivesList = GetBool("ObjectivesList", objectivesListDefault);
        ShowObjectiveMarkers = GetBool("ShowObjectiveMarkers", showObjectiveMarkersDefault);
        ShowStatsPanelOnMissionStart = GetBool("ShowStatsPanelOnMissionStart", true);
        ScreenEdgeScroll = GetBool("ScreenEdgeScroll", true);
        GenestealerSkinId = PlayerPrefs.GetString("GenestealerSkinId", genestealerSkinIdDefault);
        OverrideSkinId = GetBool("OverrideSkinId", overrideSkinIdDefault);
        PlasmaColorIndex = PlayerPrefs.GetInt("PlasmaColorIndex", plasmaColorIndexDefault);
        UseTerminatorTurnTime = GetBool("UseTerminatorTurnTime", false);
        // The default turn time is 180 seconds, used only when UseTerminatorTurnTime is on.
        TerminatorTurnTime = PlayerPrefs.GetFloat("TerminatorTurnTime", 180f);
        // The default difficulty is stored as the int of GameDifficulty.Normal, to match how
        // SaveOptions writes it.
        DefaultDifficultyIndex = PlayerPrefs.GetInt("DefaultDifficultyIndex", (int)GameDifficulty.Normal);

        // HasKey is checked before GetString, because GetString supplies the default and would
        // hide whether a language was ever saved.
        LanguageChosen = PlayerPrefs.HasKey("PreferredLanguage");
        PreferredLanguage = PlayerPrefs.GetString("PreferredLanguage", DefaultLanguage);
        // The saved int is cast back without checking that UnitChapter defines it.
        Chapter = (UnitChapter)PlayerPrefs.GetInt("Chapter", (int)UnitChapter.BloodAngels);
        SpaceWolvesFirstTry = GetBool("SpaceWolvesFirstTry", true);
    }

    private static void SetBool(string key, bool value)
    {
        // Bools are kept as ints: true is 1 and false is 0.
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    private static bool GetBool(string key, bool defaultValue)
    {
        // The default is mapped to 1 or 0, so a missing key returns it. Any nonzero stored int
        // reads as true, so 2 gives true.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }
}
