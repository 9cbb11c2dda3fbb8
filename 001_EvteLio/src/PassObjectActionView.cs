/*
 * Lets a Faction1 unit hand its mission kit to the unit on the tile it faces, as an immediate
 * action. IsAvaliable and PerformAction both find the recipient through GetRecepient, so the
 * checks and the queued PassObjectAction use the same facing tile.
 */
using UnityEngine;
using System.Collections;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

using EvteLio.SpaceHulk.GUI;
using Game.Model.Actions;

public class PassObjectActionView: ActionView
{
  public PassObjectActionView()
  {
  }

  private SHUnit GetRecepient(SHUnit unit)
  {
    SHTileModel tile = unit.GetFacingTile();
    if (tile == null) return null;
    // No recipient when the facing tile is missing, empty or held by an enemy.
    if (tile.IsEmpty() || tile.Unit.IsEnemy(unit)) return null;
    return tile.Unit;
  }

  public override bool IsAvaliable(params object[] args)
  {
      // allowed only for marines
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    // Needs at least one AP, a kit as mission item, and a recipient that isn't already holding an
    // object.
    if (unit.AP < 1) return false;
      
    if (unit.Faction != UnitFaction.Faction1) return false;

    SHKit item = unit.GetMissionItem() as SHKit;
    if (item == null) return false;

    SHUnit target = GetRecepient(unit);
    if (target == null) return false;
    if (target.HasObject()) return false;

    return true;
  }

  public override void PerformAction(Hashtable actionData)
  {
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    SHKit item = unit.GetMissionItem() as SHKit;
    SHUnit target = GetRecepient(unit);
    ActionManager.Instance.PerformAction( new PassObjectAction(unit, target, item) );
  }

  public override void SelectAction(params object[] args)
  {
  }
  
  public override bool CanDefault()
  {
    return false;
  }

  public override bool IsImmediate()
  {
    return true;
  }
}
