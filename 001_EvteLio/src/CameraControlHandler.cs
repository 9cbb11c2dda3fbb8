/*
 * Enums naming who issued a camera command, which control it drives, and the message codes used
 * for camera events and for combat view updates.
 */
using UnityEngine;

public enum CameraInputSender
{
    /// <summary>
    /// Declared first, so player input is the default value of this enum.
    /// </summary>
    PLAYER_INPUT,
    GAME_LOGIC
}

public enum CameraControlType
{
    Pan,
    Zoom,
    Rotation
}

public enum CameraEventMessages
{
    /// <summary>
    /// No member has an explicit value, so members are numbered from 0 in declaration order and
    /// Move is 0.
    /// </summary>
    Move,
    Reveal,
    Kill,
    Jam,
    ExitActionCam,
    PlaceUnit,
    AutoPanStart,
    AutoPanStop,
    Flamer,
    KillClose,
    AssaultCannon,
    AssaultCannonOverwatch,
    VeryCloseKill,
    DiagonalKill,
    EnterStrategicCam,
    PreQueueModelExecution,
    PostQueueModelExecution
}

public enum CombatViewMessages
{
    UpdateView,
    EventProcessingFinished,
    EventFinished,
    NewRound,
    GameOver,
    Cleanup,
    StateChanged,
    NewEnemySpotted,
    XPGained,
    APHighlight,
    ContainerItemPickedUp,
    ContainerItemDiscarded,
    AttackOccured,
    PanelAnimationStart,
    PanelAnimationEnd,
    TileClicked,
    SceneUIClicked,
    EmptyClick,
    CameraControlStart,
    CameraControlStop
}
