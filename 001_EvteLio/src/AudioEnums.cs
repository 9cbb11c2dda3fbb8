/// <summary>
/// Audio enums for area states, clip categories, and priority levels ordered from Lowest (0) to
/// Untouchable (3).
/// </summary>
public enum AudioAreaStates
{
    None,
    Cramped,
    Normal,
    GreatHall
}

public enum AudioClipType
{
    Regular,
    Music,
    Ambient,
    Voiceover,
    None
}

public enum AudioPriority
{
    Lowest,
    Low,
    Standard,
    Untouchable
}
