/*
 * Teleports the user to any in-play tile within GameConstants.TeleportDistance that can take a
 * unit and is neither an air duct nor flamed. Activate pays the AP cost, moves the unit off its
 * tile and onto the target, and removes the teleport kit from its container. It then re-runs the
 * involuntary reveal checks and queues a teleport event.
 */
using System;

using System.Collections;
using System.Runtime.Serialization;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;

namespace GarroTix.NetworkedCombatSystem
{
  [Serializable]
  public class TeleportUnitKit : SHKit
  {
    protected TeleportUnitKit(SerializationInfo info, StreamingContext context)
      : base(info, context) { }

    public TeleportUnitKit(WeaponKit kit)
      : base(kit)
    {
    }

    public override int ApCost
    {
      get
      {
        return GameConstants.TeleportUnitAPCost;
      }
    }

    public override bool Activate(TileModel tile, out object result, params object[] specialArguments)
    {
      SHTileModel target = tile as SHTileModel;
      SHUnit unit = GetUnit();

      unit.RemoveAP(ApCost);

      // The unit is removed from its old tile before it is posed on the new one, so it is never on
      // two tiles at once.
      unit.SafeTile.RemoveUnit(unit);
      target.PoseUnit(unit);

      // The kit is removed by its WeaponKitID name, so a teleport is used up after one activation.
      unit.Container.Remove(WeaponKitID.TeleportUnit.ToString());

      // telporting unit; update visibility from teleport-origin and teleport-destination
      SHModel.Instance.CheckInvoluntaryRevealing();

      //update visibility of all teleported hidden genestealers
      SHModel.Instance.CheckInvoluntaryHiddenGSRevealing();

      // The event carries the unit's current direction, since teleporting does not change its
      // facing.
      Combat.ActionResolver.ResultEvents.Add(new TeleportUnitEvent(unit, unit.Direction));
      result = null;

      return true;
    }

    public override ArrayList GetAvailableTiles()
    {
      ArrayList list = new ArrayList();

      SHUnit unit = GetUnit();

      // Every tile in the grid is scanned, and only the distance check limits how far the unit can
      // go.
      foreach (SHTileModel tile in SHModel.Instance.Grid.Tiles)
      {
        // For example, with a limit of 5 a tile at point distance 5 is offered and one at 6 is
        // not.
        if(tile.IsGame && tile.CanPlaceUnit() && !tile.IsAirDuct && !tile.Flamed && tile.PointDistance(unit.SafeTile) <= GameConstants.TeleportDistance) {
          list.Add(tile);
        }
      }

      return list;
    }
  }
}
