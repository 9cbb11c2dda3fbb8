/*
 * Deploys an object unit by teleport onto the single tile the user faces. That tile is refused if
 * it is off-game, cannot take a unit, is an air duct, is flamed, or is one of the marine spawn
 * points for the user's squad. Activate pays the AP cost and drops the object facing away from the
 * user along the line to the target.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class TeleportDeployOtherKit : SHKit
  {
    protected TeleportDeployOtherKit(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

    public TeleportDeployOtherKit(WeaponKit kit)
      : base(kit)
    {
    }

    public override int ApCost
    {
      get
      {
        return GameConstants.TeleportDeployOtherAPCost;
      }
    }

    public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
    {
      SHTileModel target = tile as SHTileModel;
      SHUnit unit = GetUnit();

      unit.RemoveAP(ApCost);

      // The facing comes from the user-to-target direction rather than the user's current
      // direction.
      SHUnit deployedUnit = unit.DropObject(this, target, unit.GetDirection(target));
      deployedUnit.Pickable = false;

      Combat.ActionResolver.ResultEvents.Add(new ObjectUnitActivatedEvent(unit, deployedUnit));
      result = null;

      return true;
    }

    public override ArrayList GetAvailableTiles()
    {
      ArrayList list = new ArrayList();

      SHUnit unit = GetUnit();

      // The spawn points are copied into an ArrayList so Contains can be used to test the facing
      // tile.
      ArrayList marineStartPoints = new ArrayList(SHModel.Instance.GetMarineSpawnPoints(unit.Squad, unit));

      SHTileModel facing = unit.GetFacingTile();

      if (facing == null) return list;

      if (!facing.IsGame) return list;

      // CanPlaceUnit decides occupancy here, in place of the IsEmpty and ObjectUnit checks used by
      // the other kits.
      if (!facing.CanPlaceUnit()) return list;
      if (facing.IsAirDuct) return list;
      if (list.Contains(facing)) return list;
      if (marineStartPoints.Contains(facing)) return list;
      if (facing.Flamed) return list;

      list.Add(facing);

      return list;
    }
  }
}
