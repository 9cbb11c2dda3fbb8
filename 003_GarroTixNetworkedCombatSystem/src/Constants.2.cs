using System;
using UnityEngine;


namespace GarroTix.NetworkedCombatSystem{
  /// <summary>
  /// Used as the key for the given-name lists in NameGenerator.
  /// </summary>
  public enum Gender{
    Male,
    Female
  }

  public enum CombatTypes{
    /// <summary>
    /// Values are fixed explicitly, so their numbers stay stable if they are stored or sent.
    /// </summary>
    Single=0,
    Multiplayer=1
  }
}
