/// <summary>
/// Game enums for connectors, fire templates, flame kinds and difficulty. In GameDifficulty, None
/// (4) and Custom (5) follow Impossible (3), so numeric comparisons rank them above it.
/// </summary>
public enum ConnectorType
{
    Any,
    Entrance,
    Exit,
    None
}

public enum FireTemplateId
{
    None,
    Flamer1,
    Flamer2,
    Flamer3,
    FlamerRound,
    SBSup,
    ACNormal,
    ACBurst,
    ACFull,
    PCNormal,
    PCFull,
    CMLFrag,
    Melta,
    LivingLightning,
    MurderousHurricane,
    PsychichStormTarget,
    PsychichStormArea,
    ForceBarrier,
    Prayer,
    Prescience,
    BloodBoil,
    HellFire,
    MindWorm
}

public enum FlameType
{
    Normal,
    NormalSalamaders,
    AcidMaw,
    ZoneFlame,
    ZoneElectricity
}

public enum GameDifficulty
{
    Easy,
    Normal,
    Hard,
    Impossible,
    None,
    Custom
}
