/*
 * Lets a conscious Faction1 unit whose ranged weapon has MoveCombine pick a free-shot target.
 * SelectAction scans every grid tile, keeps those where GetFreeShotTarget yields a unit or a door,
 * and highlights them; PerformAction sends the clicked tile as a SelectFreeShotTargetAction.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class SelectFreeShotTargetActionView: ActionView {
    /// <summary>
    /// The checks run in order, so a missing unit or weapon returns false before any of its members
    /// is read.
    /// </summary>
    public override bool IsAvaliable(params object[] args) {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        if (unit == null) {
            return false;
        }
        if (unit.Faction != UnitFaction.Faction1) {
            return false;
        }
        if (!unit.Conscious) {
            return false;
        }
        SHWeapon weapon = unit.GetRangeWeapon();
        if (weapon == null) {
            return false;
        }
        if (!weapon.MoveCombine) {
            return false;
        }
        return true;
    }

    public override void PerformAction(Hashtable actionData) {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        SHTileModel targetTile = actionData["tile"] as SHTileModel;
        ActionManager.Instance.PerformAction(new SelectFreeShotTargetAction(unit, targetTile));
    }

    public override void SelectAction(params object[] args) {
        usableTiles.Clear();

        ArrayList tiles = new ArrayList();

        Grid grid = GameManager.Instance.Grid;
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        // A tile qualifies when either out value is non-null; grid view tiles are collected for
        // highlighting and model tiles go into usableTiles.
        foreach (SHTileModel targetTile in SHModel.Instance.Grid.Tiles) {
            SHUnit targetUnit;
            SHDoor targetLevelObject;
            SHUnit.GetFreeShotTarget(targetTile, unit, out targetUnit, out targetLevelObject);
            if (targetUnit == null && targetLevelObject == null) {
                continue;
            }
            GridTile targetGridTile = GameManager.Instance.Grid.GetTile(targetTile.Id);
            tiles.Add(targetGridTile);
            usableTiles.Add(targetTile);
        }
        
        // No highlight call is made when no tile qualifies.
        if (tiles.Count > 0) {
            grid.SetGroupState("selectionExtra", "selectedDeploy", tiles, null, false);
        }
    }
    
    public override bool CanDefault() { return false; }

    public override bool IsImmediate() { return false; }
}
