/*
 * Offers the Smite psychic power. GetAvailableTiles, shared by the availability check and
 * SelectAction, lists line-of-sight tiles holding enemy units other than a Broodlord. SelectAction
 * makes those the usable, battle-highlighted tiles, and PerformAction sends the clicked tile as a
 * SmiteAction.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;

public class SmiteActionView: ActionView {

    /// <summary>
    /// Non-game tiles and empty tiles are skipped before tile.Unit is read, so mapUnit is only
    /// taken from occupied tiles.
    /// </summary>
    private List<SHTileModel> GetAvailableTiles(SHUnit unit) {
        List<SHTileModel> resTiles = new List<SHTileModel>();
        ArrayList tilesLoS = unit.GetLoSTiles();
        foreach (SHTileModel tile in tilesLoS) {
            if (!tile.IsGame) {
                continue;
            }
            if (tile.IsEmpty()) {
                continue;
            }
            SHUnit mapUnit = tile.Unit;
            if (!mapUnit.IsEnemy(unit)) {
                continue;
            }
            if (mapUnit.ClassID == UnitClassID.Broodlord) {
                continue;
            }

            resTiles.Add(tile);
        }
        return resTiles;
    }
    
    /// <summary>
    /// Requires a current Faction1 Librarian that has not used a psi power, holds at least
    /// SmitePsiCost psi points, and has at least one valid target in sight; the target scan runs
    /// only after the other checks pass.
    /// </summary>
    public override bool IsAvaliable(params object[] args) {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        if (unit == null) {
            return false;
        }
        if (unit.Faction != UnitFaction.Faction1) {
            return false;
        }
        if (unit.ClassID != UnitClassID.Librarian) {
            return false;
        }
        if (unit.PsiPowerUsed) {
            return false;
        }
        if (unit.PsiPoints < GameConstants.SmitePsiCost) {
            return false;
        }
        List<SHTileModel> tilesLoS = GetAvailableTiles(unit);
        if (tilesLoS.Count == 0) {
            return false;
        }
        return true;
    }

    public override void PerformAction(Hashtable actionData) {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        SHTileModel targetTile = actionData["tile"] as SHTileModel;
        ActionManager.Instance.PerformAction(new SmiteAction(unit, targetTile));
    }

    public override void SelectAction(params object[] args) {
        usableTiles.Clear();
        SHUnit u = SHTurnController.Instance.GetCurrentUnit();

        List<SHTileModel> tilesLoS = GetAvailableTiles(u);
        
        foreach (SHTileModel tileModel in tilesLoS) {
            usableTiles.Add(tileModel);
        }

        // Battle highlighting is skipped when there are no targets.
        if (tilesLoS.Count > 0) {
            ViewManager.Instance.SelectBattleTiles(u, tilesLoS);
        }
    }
    
    public override bool CanDefault() { return false; }
    
    public override bool IsImmediate() { return false; }

    public override void ConfirmationTileSet(SHTileModel tile) {
        ConfirmationTileChanged(tile, false);
    }
    
    public override void ConfirmationTileChanged(SHTileModel tile) {
        ConfirmationTileChanged(tile, true);
    }
    
    /// <summary>
    /// The sound plays only when the hovered tile changes (update true), not when the confirmation
    /// tile is set; both cases mark the tile with the move selector material.
    /// </summary>
    private void ConfirmationTileChanged(SHTileModel tile, bool update) {
        if (update) {
            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.MovementSelect, GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());
        }
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.moveTileSelectorMat);
    }
    
    /// <summary>
    /// Cancelling clears the fire-selection highlighting in the view.
    /// </summary>
    public override void CancelAction() {
        ViewManager.Instance.ClearSelectionFire();
    }
}
