/*
 * Enums for animation code: a direction, which foot leads, and the actions a unit can play, from
 * idles and walks to attacks, turns and deaths.
 */
using UnityEngine;


public enum AnimationDirection
{
    NONE,
    FRONT,
    BACK,
    LEFT,
    RIGHT
}

public enum ActiveFoot
{
    LEFT,
    RIGHT
}

public enum AnimationActions
{
    /// <summary>
    /// Only Idle has an explicit value and the rest count up from it, so inserting a member shifts
    /// the value of every later one.
    /// </summary>
    Idle = 0,
    Los_Idle, //for special units
    Crawl_Idle, //for special units
    Overwatch_Idle,
    Guard_Idle,
    Idle_To_Walk,
    Idle_To_WalkBack,
    StartOverwatch,
    StopOverwatch,
    StartGuard,
    StopGuard,
    Run,
    Walk,
    Crawl_Walk, //for special units
    Walk_To_Idle,
    WalkBack_To_Idle,
    Walk_Back,
    Walk_Back_Right,
    Walk_Back_Left,
    Attack,
    Reload,
    OverwatchAttack,
    CloseAttack,
    CloseAttackSpecial,
    Dodge,
    Psi,
    Pray,
    AttackMiss,
    AttackStart,
    AttackEnd,
    Turn_Left,
    Turn_Right,
    Turn_180,
    Step_Left,
    Step_Right,
    Death,
    Hibernate,
    DeathBySB,
    DeathByPS,
    DeathByPF,
    DeathByHF,
    DeathByLC,
    DeathByPSI,
    WoundBySB,
    Deploy
}
