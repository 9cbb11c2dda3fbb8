/*
 * Deploys a power field generator as a fixed object unit on a tile within line of sight.
 * GetAvailableTiles lists the tiles that can take it, and Activate pays the AP cost, places the
 * object, fixes its line-of-sight blocking and life, then queues an activation event.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class PowerFieldGenerator : SHKit
  {
    protected PowerFieldGenerator(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

    public PowerFieldGenerator(WeaponKit kit) 
      : base(kit)
    {
    }

    public override int ApCost
    {
      get
      {
        return GameConstants.PowerFieldGeneratorAPCost;
      }
    }

    public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
    {
      SHTileModel target = tile as SHTileModel;
      SHUnit unit = GetUnit();

      // AP is deducted before the object is dropped. Activate does not re-check the target, so
      // callers are expected to pick it from GetAvailableTiles.
      unit.RemoveAP(ApCost);

      // The dropped unit faces the user's current direction, not the direction of the target tile.
      SHUnit deployedUnit = unit.DropObject(this, target, unit.Direction);
      deployedUnit.Pickable = false;

      // Blocking is recalculated on the deployed unit's own tile, so line-of-sight queries take
      // the new object into account.
      deployedUnit.SafeTile.RecalculateObjectBlocks();
      deployedUnit.Life = GameConstants.PowerFieldGeneratorLifes;

      Combat.ActionResolver.ResultEvents.Add(new ObjectUnitActivatedEvent(unit, deployedUnit));
      result = null;

      return true;
    }

    public override ArrayList GetAvailableTiles()
    {
      ArrayList list = new ArrayList();

      SHUnit unit = GetUnit();

      // With too little AP, no tile is offered at all.
      if (unit.AP < ApCost) return list;

      ArrayList tiles = SHUnit.GetLoSTiles(unit, unit.SafeTile, GameConstants.PowerFieldGeneratorDeployRange, null);

      foreach (SHTileModel tile in tiles)
      {
        if (!tile.IsEmpty()) continue;

        if (tile.ObjectUnit != null) continue;

        if (tile.Flamed) continue;

        if (!tile.IsGame) continue;

        SHDoor door = tile.GetDoor();

        // Any door on the tile rules it out, even an open or crashed one.
        if (door != null) continue;

        list.Add(tile);
      }
      return list;
    }
  }
}
