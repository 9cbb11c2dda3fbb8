/*
 * Lets any game tile be picked and passes it to a CheatTestDistanceAction. SelectAction rebuilds
 * usableTiles from the whole grid and marks the matching view tiles with the deploy selection
 * state. PerformAction reads the chosen tile from the "tile" entry.
 */
using System.Collections;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class CheatTestDistanceActionView : ActionView
{
    public CheatTestDistanceActionView()
    {
    }

    public override bool IsAvaliable(params object[] args)
    {
        // Always offered, regardless of the current unit or phase.
        return true;
    }

    public override void UpdateRestrictions()
    {
    }

    public override bool BeforeSelectAction(ActionView previousActionView, params object[] args)
    {
        return false;
    }

    public override void SelectAction(params object[] args)
    {
        ArrayList objectsToSelect = new ArrayList();
        Grid grid = GameManager.Instance.Grid;
        SelectUsableTiles();
        foreach (SHTileModel tileModel in usableTiles)
        {
            GridTile tile = grid.GetTile(tileModel.Id);
            objectsToSelect.Add(tile);
        }

        grid.SetGroupState(GridGroupID.selectionExtra, GridStateID.selectedDeploy, objectsToSelect);
    }

    private void SelectUsableTiles()
    {
        // Unlike the place-unit view, occupancy is not checked: every tile with IsGame set is
        // usable, occupied or not.
        this.usableTiles = new ArrayList();
        SHModel shModel = SHModel.Instance;

        foreach (var tileModel in shModel.Grid.Tiles)
        {
            SHTileModel tile = (SHTileModel)tileModel;
            if (!tile.IsGame)
                continue;

            this.usableTiles.Add(tile);
        }
    }

    public override void PerformAction(Hashtable actionData)
    {
        SHTileModel tile = actionData["tile"] as SHTileModel;

        // The action receives only the tile; no unit is passed.
        ActionManager.Instance.PerformAction(new CheatTestDistanceAction(tile));
    }


    public override void ConfirmationTileChanged(SHTileModel tile)
    {
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.deployTileSelectorMat);
    }

    public override void CancelAction()
    {
    }
}
