using System;
using UnityEngine;
using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem{
  /// <summary>
  /// Interface to all Tile classes. Labels it as a valid tile.
  /// </summary>
  public interface ITile {

    /// <summary>
    /// IPos and JPos are model grid coordinates, and Id is the tile's id.
    /// </summary>
    int IPos { get; set; }
    int JPos { get; set; }
    int Id { get; set; }

    /// <summary>
    /// Type
    /// </summary>
    /// <value>Returns the unique tile Type</value>
    int Type { get; set; }

  }
}
