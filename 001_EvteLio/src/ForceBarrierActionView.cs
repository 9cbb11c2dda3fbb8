/*
 * Offers the Force Barrier psychic power to the current Faction1 Librarian and lets it pick a
 * placement tile. GetAvailableTiles feeds both the availability check and SelectAction.
 * SelectAction highlights the grid view tiles in the deploy style and records the models in
 * usableTiles. Moving the confirmation tile shows a Force Barrier fire template at that tile, and
 * PerformAction issues a ForceBarrierAction for the tile under "tile".
 */
using System.Collections;
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class ForceBarrierActionView : ActionView
{
    public ForceBarrierActionView()
    {
    }

    /// <summary>
    /// A tile within ForceBarrierAction.PlaceRange of the unit's SafeTile qualifies only if it is a
    /// game tile with no unit and no object unit. It must also have no flames and no movement block
    /// from an object or a door. Failing any one test excludes it.
    /// </summary>
    private List<SHTileModel> GetAvailableTiles(SHUnit unit)
    {
        List<SHTileModel> tiles = new List<SHTileModel>();
        var area = SHModel.Instance.GetTilesInBoxRange(unit.SafeTile, ForceBarrierAction.PlaceRange);

        foreach (SHTileModel tile in area)
        {
            if (!tile.IsGame)
                continue;

            if (!tile.IsEmpty())
                continue;

            if (tile.ObjectUnit != null)
                continue;

            if (tile.Flamed)
                continue;

            if (tile.MoveBlockedByObject || tile.MoveBlockedByDoor)
                continue;

            tiles.Add(tile);
        }

        return tiles;
    }

    public override bool IsAvaliable(params object[] args)
    {
        //check for unavailable view (e.g. units are out of ap)
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        if (unit == null)
            return false;

        if (unit.Faction != UnitFaction.Faction1)
            return false;

        if (unit.ClassID != UnitClassID.Librarian)
            return false;

        if (unit.PsiPowerUsed)
            return false;

        // Psi cost is the fixed GameConstants value, checked before the tile scan; for example, 1
        // point against a cost of 2 makes the power unavailable.
        if (unit.PsiPoints < GameConstants.ForceBarrierPsiCost)
            return false;

        if (GetAvailableTiles(unit).Count == 0)
            return false;

        return true;
    }

    //performs the actual action, after confirmation
    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        SHTileModel selectedTile = actionData["tile"] as SHTileModel;

        ActionManager.Instance.PerformAction(new ForceBarrierAction(unit, selectedTile));
    }

    //selects usable tiles
    public override void SelectAction(params object[] args)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        ArrayList objectsToSelect = new ArrayList();

        Grid grid = GameManager.Instance.Grid;

        var tiles = GetAvailableTiles(unit);

        // Cleared after the tiles are computed and refilled in step with objectsToSelect, so the
        // view highlight and usableTiles hold the same tiles.
        usableTiles.Clear();
        foreach (SHTileModel tileModel in tiles)
        {
            GridTile tile = grid.GetTile(tileModel.Id);
            objectsToSelect.Add(tile);
            usableTiles.Add(tileModel);
        }

        if (objectsToSelect.Count > 0)
        {
            grid.SetGroupState(GridGroupID.selectionExtra, GridStateID.selectedDeploy, objectsToSelect, null, false);
        }
    }

    public override bool CanDefault()
    {
        return false;
    }

    public override bool IsImmediate()
    {
        return false;
    }


    public override void ConfirmationTileSet(SHTileModel tile)
    {
        ConfirmationTileChanged(tile, false);
    }

    public override void ConfirmationTileChanged(SHTileModel tile)
    {
        ConfirmationTileChanged(tile, true);
    }

    private void ConfirmationTileChanged(SHTileModel tile, bool update)
    {
        if (update)
        {
            AudioHandler.Instance.PlayAudio(GUIAudio.Instance.MovementSelect, GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());
        }

        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.moveTileSelectorMat);
        
        FireTemplateId fire = FireTemplateId.ForceBarrier;
        // Passes an empty range list; only the tile and the ForceBarrier template are given.
        ViewManager.Instance.SelectPsiAreaRange(tile, new ArrayList(), fire);
    }
    
}
