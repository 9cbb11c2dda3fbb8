/*
 * Offers the Blood Boil psychic power to the current Faction1 Librarian and drives its tile
 * targeting. IsAvaliable and SelectAction share GetAvailableTiles, so the power is offered only
 * when tiles to highlight exist. SelectAction fills the inherited usableTiles and highlights them.
 * Each confirmation-tile change hands that set and the chosen tile to the Blood Boil event
 * subview. PerformAction then issues a BloodBoilAction for the tile stored under "tile" in the
 * action data.
 */
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

//Blood Boil: this is the actionview that is selected by the psychic
public class BloodBoilActionView : ActionView
{
    #region Properties

    #endregion

    #region Constructors

    public BloodBoilActionView()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Collects the game tiles in a box around the unit's SafeTile, sized by
    /// BloodBoilAreaAttackRange. Empty tiles and tiles holding a non-Faction1 unit are kept. So a
    /// tile with a Faction1 unit on it is dropped, while a tile with an enemy or nothing on it
    /// stays.
    /// </summary>
    private List<SHTileModel> GetAvailableTiles(SHUnit unit)
    {
        List<SHTileModel> tiles = new List<SHTileModel>();

        var area = SHModel.Instance.GetTilesInBoxRange(unit.SafeTile, GameConstants.BloodBoilAreaAttackRange);

        foreach (SHTileModel tile in area)
        {
            if (!tile.IsGame)
                continue;

            if (!tile.IsEmpty())
            {
                //blood boil is purely an area attack
                if (tile.Unit.Faction == UnitFaction.Faction1)
                {
                    continue;
                }
            }

            tiles.Add(tile);
        }

        return tiles;
    }

    /// <summary>
    /// Checks run cheapest first, with the tile scan last. For example, with 2 psi points and a
    /// cost of 3 it returns false before any tile is scanned.
    /// </summary>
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

        if (unit.PsiPoints < GameConstants.BloodBoilPsiCost)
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

        ActionManager.Instance.PerformAction(new BloodBoilAction(unit, selectedTile));
    }

    //selects usable tiles
    public override void SelectAction(params object[] args)
    {
        // usableTiles is reused across selections, so it is emptied before refilling; the
        // confirmation handler later passes it to the subview.
        usableTiles.Clear();

        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        var tiles = GetAvailableTiles(unit);

        foreach (SHTileModel tile in tiles)
        {
            usableTiles.Add(tile);
        }

        if (tiles.Count > 0)
        {
            ViewManager.Instance.SelectBattleTiles(unit, tiles);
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

        ActivateItemEventSubview subview = EventManager.Instance.GetSubview<BloodBoilEventSubview>();
        subview.ConfirmationTileChanged(null, this.usableTiles, tile);
    }

    public override void CancelAction()
    {
        ViewManager.Instance.ClearPsiAreaRange();
        ViewManager.Instance.ClearSelectionFire();
    }

    #endregion
}
