/*
 * Shared enumerations for combat: factions, combat phases, facing directions, wall types, player
 * relations, controller kinds, gender and combat mode.
 */
using System;
using UnityEngine;


namespace GarroTix.NetworkedCombatSystem{
  public enum UnitFaction{
    None=0,
    Faction1=1,
    Faction2=2
  }

  public enum CombatState{
    Challenge,
    Game,
    Draw,
    Finished
  }

  [Serializable]
  public enum UnitDirections{
      West,
      South,
      East,
      North,
      None
  }

  [Serializable]
  public enum UnitDirections8{
      West,
      South,
      East,
      North,
      /// <summary>
      /// None stays at 4 so West through North keep the same numbers as in UnitDirections, and the
      /// diagonals take 5 to 8.
      /// </summary>
      None,
      SW,
      SE,
      NE,
      NW
  }
  public enum TileWallType {
    None,
    Solid
  }

  public enum PlayerRelation{
    Me=0,
    Friend=1,
    Enemy=2
  }

  public enum UnitControllerType {
    None,
    Player,
    AI
  }

  public enum Gender{
    Male,
    Female
  }

  public enum CombatTypes{
    Single=0,
    Multiplayer=1
  }

}
