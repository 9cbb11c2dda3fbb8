/*
 * Offers overwatch to the current unit as an immediate action and queues an OverwatchAction when
 * performed. While the unit is already in overwatch, the option stays available unless the model
 * marks overwatch as undisablable. Otherwise the unit needs OverwatchAPCost AP and a loaded
 * overwatch weapon whose range isn't 1.
 */
using UnityEngine;
using System.Collections;

using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;

using EvteLio.SpaceHulk.GUI;
using Game.Model.Actions;

public class OverwatchActionView: ActionView
{
  public OverwatchActionView ()
  {
  }
 
  public override bool IsAvaliable(params object[] args)
  {
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    if (unit.OverwatchMode) 
    {
      return (!SHModel.Instance.OverwatchUndisablable);
    }
    else {
      if (unit.AP < GameConstants.OverwatchAPCost) return false;

      SHWeapon weapon = unit.GetOverwatchWeapon();

      // Weapons with range 1 cannot take overwatch.
      if (weapon == null || weapon.Range == 1 || !weapon.Overwatch || !weapon.IsLoaded()) return false;
    }

    return true;
  }

  public override void SelectAction(params object[] args)
  {
  }

  private void SelectTiles()
  {
  }

  public override void PerformAction(Hashtable actionData)
  {
    SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
    ActionManager.Instance.PerformAction(new OverwatchAction(unit, false));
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
