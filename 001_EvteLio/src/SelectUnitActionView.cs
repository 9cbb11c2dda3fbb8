/*
 * Lets the player switch between their own units: SelectAction marks the tiles of selectable
 * teammates as usable, and hovering such a tile highlights that unit. PerformAction is empty, so a
 * tile click performs no action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class SelectUnitActionView: ActionView {

    public override bool IsAvaliable(params object[] args) {
        return true;
    }

    public override void SelectAction(params object[] args) {
        usableTiles.Clear();
        SHUnit u = SHTurnController.Instance.GetCurrentUnit();

        List<SHTileModel> targets = new List<SHTileModel>();

        AddTeammatesTiles(u, targets, usableTiles);
    }

    public override void PerformAction(Hashtable actionData) {
        // no tile could be selected
    }
    
    public override bool CanDefault() { return false; }
    
    public override bool IsImmediate() { return false; }

    /// <summary>
    /// Adds nothing while the given unit is active for the turn; a null unit skips both that check
    /// and the self check. Otherwise, each alive game unit of the current player, other than unit,
    /// that is not free, not an object unit, conscious and selectable, adds its tile to resTiles
    /// and, once only, to usableTiles.
    /// </summary>
    public static void AddTeammatesTiles(SHUnit unit, List<SHTileModel> resTiles, ArrayList usableTiles) {
        // fix for double-marked selected unit after move
        if (unit != null && unit.ActiveForTurn) {
            return;
        }
        
        ArrayList friendlyUnits = SHModel.Instance.GetGameAliveUnitsByPlayer(TurnController.GetCurrentPlayer());

        foreach (SHUnit teamUnit in friendlyUnits) {
            if (unit != null && teamUnit == unit) {
                continue;
            }
            if (teamUnit.IsFree()) {
                continue;
            }
            if (teamUnit.ObjectUnit) {
                continue;
            }
            if (teamUnit.Unconscious) {
                continue;
            }
            if (teamUnit.TUTORIAL_NotSelectable) {
                continue;
            }
            SHTileModel unitTile = teamUnit.SafeTile;
            if (!usableTiles.Contains(unitTile)) {
                usableTiles.Add(unitTile);
            }
            resTiles.Add(unitTile);
        }
    }

    /// <summary>
    /// Setting and changing the confirmation tile both go through the private handler, differing
    /// only in the flag passed.
    /// </summary>
    public override void ConfirmationTileSet(SHTileModel tile) {
        ConfirmationTileChanged(tile, false);
    }
    
    public override void ConfirmationTileChanged(SHTileModel tile) {
        ConfirmationTileChanged(tile, true);
    }
    
    /// <summary>
    /// On an occupied tile, its unit is highlighted only when the current unit is not active for
    /// the turn, the unit differs from it, and it shares the faction of the current unit, or of the
    /// current player when there is no current unit.
    /// </summary>
    private void ConfirmationTileChanged(SHTileModel tile, bool update) {
        SHUnit currentUnit = SHTurnController.Instance.GetCurrentUnit();
        if (!tile.IsEmpty()) {
            SHUnit selectedUnit = tile.Unit;
            bool unitActive = currentUnit != null && currentUnit.ActiveForTurn;
            UnitFaction faction = currentUnit == null ? SHTurnController.Instance.GetCurrentPlayer().Faction : currentUnit.Faction;
            if (!unitActive && selectedUnit != currentUnit && selectedUnit.Faction == faction) {
                ViewManager.Instance.SelectHighlightUnit(selectedUnit);
            }
        }
    }
}
