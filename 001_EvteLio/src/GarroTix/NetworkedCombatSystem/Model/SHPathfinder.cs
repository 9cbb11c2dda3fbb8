/*
 * Runs the inherited AStar search for one unit: FindPath stores the unit, its start and goal tiles
 * and the line-of-sight tile map, then starts the base search, so the properties show that request
 * until the next call.
 */
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;

namespace GarroTix.NetworkedCombatSystem.Model
{
  public class SHPathfinder : AStar
  {
    private Dictionary<int, SHTileModel> losTiles;
    private SHUnit unit;
    private SHTileModel startTile;
    private SHTileModel endTile;

    public Dictionary<int, SHTileModel> LosTiles {
      get { return this.losTiles; }
    }

    public SHUnit Unit {
      get { return this.unit; }
    }

    public SHTileModel StartTile {
      get { return this.startTile; }
    }

    public SHTileModel EndTile {
      get { return this.endTile; }
    }

    private static SHPathfinder instance;

    /// <summary>
    /// Created on first access and shared, so it keeps the context of the last FindPath.
    /// </summary>
    public static SHPathfinder Instance {
      get {
        if (instance == null) {
          instance = new SHPathfinder();
        }

        return instance;
      }
    }

    public SHPathfinder()
    { }

    public void FindPath(SHUnit unit,
      Dictionary<int, SHTileModel> losTiles,
      AStarNode AStartNode,
      AStarNode AGoalNode
    )
    {
      this.unit = unit;
      // The start tile comes from the unit's SafeTile, not from AStartNode.
      this.startTile = unit.SafeTile;
      // AGoalNode must be a GamePathNode; otherwise the as-cast gives null and reading Tile
      // throws.
      this.endTile = (AGoalNode as GamePathNode).Tile;
      this.losTiles = losTiles;
      base.FindPath(AStartNode, AGoalNode);
    }
  }
}
