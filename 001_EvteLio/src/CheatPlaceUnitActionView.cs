/*
 * Places a chosen unit type on any empty game tile. SelectAction stores the unit parameters from
 * its arguments and highlights every empty game tile. PerformAction then builds a
 * CheatPlaceUnitAction from those stored fields and the tile under "tile", so SelectAction must
 * run first on the same instance.
 */
using System.Collections;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public class CheatPlaceUnitActionView : ActionView
{
    private UnitDirections direction;
    private UnitSHID shid;
    private int capacity;
    private bool armor;

    public CheatPlaceUnitActionView()
    {
    }

    public override bool IsAvaliable(params object[] args)
    {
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
        // Arguments are positional: unit id, facing, then optional capacity and armor. When the
        // optional ones are omitted, the fields keep whatever an earlier selection left in them.
        shid = (UnitSHID)args[0];
        direction = (UnitDirections)args[1];
        if (args.Length > 3)
        {
            armor = (bool)args[3];
        }

        if (args.Length > 2)
        {
            capacity = (int)args[2];
        }
        if (args.Length > 3)
        {
            armor = (bool)args[3];
        }

        ArrayList objectsToSelect = new ArrayList();
        Grid grid = GameManager.Instance.Grid;
        SelectUsableTiles();
        foreach (SHTileModel tileModel in usableTiles)
        {
            GridTile tile = grid.GetTile(tileModel.Id);
            objectsToSelect.Add(tile);
        }

        // Marks the view tiles matching usableTiles with the deploy selection state.
        grid.SetGroupState(GridGroupID.selectionExtra, GridStateID.selectedDeploy, objectsToSelect);
    }

    private void SelectUsableTiles()
    {
        // Replaces usableTiles with a fresh list of every empty game tile across the whole grid,
        // not a range around any unit.
        this.usableTiles = new ArrayList();
        SHModel shModel = SHModel.Instance;

        foreach (var tileModel in shModel.Grid.Tiles)
        {
            SHTileModel tile = (SHTileModel)tileModel;
            if (!tile.IsGame)
                continue;

            if (tile.IsEmpty())
            {
                this.usableTiles.Add(tile);
            }
        }
    }

    public override void PerformAction(Hashtable actionData)
    {
        SHTileModel tile = actionData["tile"] as SHTileModel;

        ActionManager.Instance.PerformAction(new CheatPlaceUnitAction(shid, direction, capacity, tile, armor));
    }


    public override void ConfirmationTileChanged(SHTileModel tile)
    {
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.deployTileSelectorMat);
    }

    public override void CancelAction()
    {
    }
}
