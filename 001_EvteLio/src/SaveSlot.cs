using System;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// What the save lists show about one saved game: its slot, name and time, the game type and
/// difficulty, the chapter, the mission it was saved in (if any) and the progress of the six
/// campaigns in percent.
/// </summary>
public class SaveSlot
{
    public int SlotId;
    public string SlotName;
    public DateTime Timestamp;
    public GameType GameType;
    public GameDifficulty GameDifficulty;
    public UnitChapter Chapter;

    /// <summary>
    /// True when the game was saved during a mission; MissionKey is that mission.
    /// </summary>
    public bool InMission;
    public string MissionKey;

    public int SodProgress;
    public int FojProgress;
    public int OmahProgress;
    public int BSProgress;
    public int ATAProgress;
    public int BOSProgress;

    /// <summary>
    /// Name of the saved mission in the current language, or empty outside a mission.
    /// </summary>
    public string LocalizedMissionName
    {
        get
        {
            if (string.IsNullOrEmpty(MissionKey))
            {
                return string.Empty;
            }
            MissionData mission = MissionController.Instance.GetMission(MissionKey);
            return mission != null ? mission.LocalizedName : MissionKey;
        }
    }
}
