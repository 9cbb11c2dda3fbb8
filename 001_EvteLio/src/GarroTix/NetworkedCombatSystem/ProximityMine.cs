/*
 * Lays a proximity mine on the tile directly in front of the user. Only that single tile can be
 * offered, and only if it is empty, in play, free of object units and flames, and has no closed,
 * intact door. Activate pays the AP cost and drops the mine as an object unit that cannot be
 * picked up.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class ProximityMine : SHKit
  {
    protected ProximityMine(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public ProximityMine(WeaponKit kit)
      : base(kit)
    {
    }

    public override int ApCost
    {
      get
      {
        return GameConstants.ProximityMineAPCost;
      }
    }

    public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
    {
      SHTileModel target = tile as SHTileModel;
      SHUnit unit = GetUnit();

      unit.RemoveAP(ApCost);

      SHUnit deployedUnit = unit.DropObject(this, target, unit.Direction);
      deployedUnit.Pickable = false;

      // This uses the target tile, which is where DropObject placed the mine.
      target.RecalculateObjectBlocks();  /// Recalculate Unblockables in LoS

      Combat.ActionResolver.ResultEvents.Add(new ObjectUnitActivatedEvent(unit, deployedUnit));
      result = null;

      return true;
    }

    public override ArrayList GetAvailableTiles()
    {
      ArrayList list = new ArrayList();

      SHUnit unit = GetUnit();

      // Only the facing tile is a candidate, so turning the unit changes where the mine can go.
      SHTileModel facing = unit.SafeTile.GetTileInDirection(unit.Direction);

      // The facing tile is null at the grid edge, which gives an empty list.
      if (facing == null) return list;

      if (!facing.IsEmpty()) return list;

      if (facing.ObjectUnit != null) return list;

      if (facing.Flamed) return list;

      if (!facing.IsGame) return list;

      SHDoor door = facing.GetDoor();

      // A door tile is only refused while its door is both closed and intact. For example, an open
      // door, or a closed but crashed one, still passes.
      if (door != null && !door.Opened && !door.Crashed) return list;

      list.Add(facing);

      return list;
    }
  }
}
