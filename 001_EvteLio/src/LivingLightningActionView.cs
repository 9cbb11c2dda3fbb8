/*
 * Offers, targets and launches Living Lightning for a Faction1 Librarian. IsAvaliable checks the
 * current unit and requires at least one target. SelectAction fills the inherited usableTiles list
 * and highlights those tiles. The confirmation handlers mark the chosen tile and pass it, with
 * usableTiles, to the event subview. PerformAction queues a LivingLightningAction on the tile
 * taken from actionData. SelectAction has to run before the confirmation calls, or usableTiles
 * holds stale tiles.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;

public class LivingLightningActionView : ActionView
{
    /// <summary>
    /// Keeps only in-play tiles in the unit's line of sight that hold an enemy of the unit that is
    /// not a Broodlord. Empty tiles are skipped before tile.Unit is read.
    /// </summary>
    private List<SHTileModel> GetAvailableTiles(SHUnit unit)
    {
        List<SHTileModel> tiles = new List<SHTileModel>();
        ArrayList losTiles = unit.GetLoSTiles();
        foreach (SHTileModel tile in losTiles)
        {
            if (!tile.IsGame)
                continue;
            if (tile.IsEmpty())
                continue;
            SHUnit lUnit = tile.Unit;
            if (!lUnit.IsEnemy(unit))
                continue;
            if (lUnit.ClassID == UnitClassID.Broodlord)
                continue;
            tiles.Add(tile);
        }
        return tiles;
    }

    public override bool IsAvaliable(params object[] args)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        if (unit == null)
            return false;
        if (unit.Faction != UnitFaction.Faction1)
            return false;
        if (unit.ClassID != UnitClassID.Librarian)
            return false;
        if (unit.PsiPowerUsed)
            return false;
        if (unit.PsiPoints < GameConstants.LivingLightningPsiCost)
            return false;
        // Fails when no tile qualifies, so the power is never offered with nothing to hit.
        if (GetAvailableTiles(unit).Count == 0)
            return false;
        return true;
    }

    public override void PerformAction(Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        // Hashtable returns null for a missing key, and "as" gives null for a value of another
        // type, so the tile passed on can be null.
        SHTileModel tile = actionData["tile"] as SHTileModel;
        ActionManager.Instance.PerformAction(new LivingLightningAction(unit, tile));
    }

    public override void SelectAction(params object[] args)
    {
        // Cleared first so tiles from an earlier selection do not stay in the list the subview
        // receives.
        usableTiles.Clear();
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        List<SHTileModel> tiles = GetAvailableTiles(unit);
        foreach (SHTileModel tile in tiles)
        {
            usableTiles.Add(tile);
        }
        if (tiles.Count > 0)
            ViewManager.Instance.SelectBattleTiles(unit, tiles);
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

    /// <summary>
    /// The update flag is false when a tile is first set and true when it changes, so the selection
    /// sound plays only on a change.
    /// </summary>
    private void ConfirmationTileChanged(SHTileModel tile, bool update)
    {
        if (update)
            AudioHandler.Instance.PlayAudio(
                GUIAudio.Instance.MovementSelect,
                GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.moveTileSelectorMat);     
        ActivateItemEventSubview subview = EventManager.Instance.GetSubview<LivingLightningEventSubview>();
        subview.ConfirmationTileChanged(null, usableTiles, tile);
    }

    public override void CancelAction()
    {
        ViewManager.Instance.ClearSelectionFire();
    }
}
