/*
 * Places a servo skull scanner as an object unit that cannot be picked up, on the tile the user
 * faces. The tile must be empty, in play, free of object units and flames, and must not hold a
 * closed, intact door. Activate pays the AP cost, drops the object in the user's direction and
 * queues an activation event.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class ServoSkullScanner : SHKit
  {
    protected ServoSkullScanner(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public ServoSkullScanner(WeaponKit kit)
      : base(kit)
    {
    }

    public override int ApCost
    {
      get
      {
        return GameConstants.ServoSkullScannerAPCost;
      }
    }

    public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
    {
      SHTileModel target = tile as SHTileModel;
      SHUnit unit = GetUnit();

      unit.RemoveAP(ApCost);

      // Unlike the power field generator, no blocking recalculation or life value is set after the
      // drop.
      SHUnit deployedUnit = unit.DropObject(this, target, unit.Direction);
      deployedUnit.Pickable = false;

      Combat.ActionResolver.ResultEvents.Add(new ObjectUnitActivatedEvent(unit, deployedUnit));
      result = null;

      return true;
    }

    public override ArrayList GetAvailableTiles()
    {
      ArrayList list = new ArrayList();

      SHUnit unit = GetUnit();

      SHTileModel facing = unit.SafeTile.GetTileInDirection(unit.Direction);

      // This is null past the grid edge, which gives no valid tile.
      if (facing == null) return list;

      if (!facing.IsEmpty()) return list;

      if (facing.ObjectUnit != null) return list;

      if (facing.Flamed) return list;

      if (!facing.IsGame) return list;

      SHDoor door = facing.GetDoor();

      // An open door passes, and so does a closed door that has been crashed.
      if (door != null && !door.Opened && !door.Crashed) return list;

      list.Add(facing);

      return list;
    }
  }
}
