using GarroTix.Core;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem{
  public interface IUnit {
    int Id { get; set; }
    /// <summary>
    /// Read-only tile id; SetTileId is the way to change it.
    /// </summary>
    int SafeTileId { get; }
    string Name { get; set; }
    int Life { get; set; }


    /// <summary>
    /// Is this unit dead
    /// </summary>
    /// <returns><c>true</c>, if the unit is dead, <c>false</c> otherwise.</returns>
    bool IsDead();

    /// <summary>
    /// Assigns the tile the unit stands on.
    /// </summary>
    void SetTileId(int id);

  }
}
