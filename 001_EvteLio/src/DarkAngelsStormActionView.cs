/*
 * Offers the Dark Angels Storm psychic power to the current Faction1 Librarian in a targeted or an
 * area form, chosen by the PsychicAttackType passed as the first argument. IsAvaliable and
 * SelectAction filter tiles through GetAvailableTiles with that type. SelectAction also stores the
 * type in attackType, which PerformAction and the confirmation handler read later, so selection
 * must come before both. CompareArguments treats two selections as the same only when their attack
 * types match.
 */
using System.Collections.Generic;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

//Dark Angels Storm: this is the actionview that is selected by the psychic
public class DarkAngelsStormActionView : ActionView
{
    #region Properties

    // Type of the psychic attack
    private PsychicAttackType attackType;

    #endregion

    #region Constructors

    public DarkAngelsStormActionView()
    {
    }

    #endregion

    #region Methods

    /// <summary>
    /// Scans the box around the unit's SafeTile within the action's attack range. Target mode keeps
    /// only tiles holding an enemy of the unit that is not a Broodlord. Area mode, and any other
    /// value, keeps empty tiles and tiles whose unit is not Faction1.
    /// </summary>
    private List<SHTileModel> GetAvailableTiles(SHUnit unit, PsychicAttackType attack)
    {
        List<SHTileModel> tiles = new List<SHTileModel>();
        var area = SHModel.Instance.GetTilesInBoxRange(unit.SafeTile, DarkAngelsStormAction.GetAttackRange());

        foreach (SHTileModel tile in area)
        {
            if (!tile.IsGame)
                continue;

            // Considering psychic attack type...
            switch (attack)
            {
                case PsychicAttackType.Target:
                    if (tile.IsEmpty()) continue;

                    SHUnit unitTile = tile.Unit;

                    if (!unitTile.IsEnemy(unit)) continue;

                    if (unitTile.ClassID == UnitClassID.Broodlord)
                        continue;
                    break;
                case PsychicAttackType.Area:
                default:

                    //Dark Angels Storm is purely an area attack
                    if (!tile.IsEmpty())
                    {
                        if (tile.Unit.Faction == UnitFaction.Faction1)
                        {
                            continue;
                        }
                    }
                    break;
            }

            tiles.Add(tile);
        }

        return tiles;
    }

    public override bool IsAvaliable(params object[] args)
    {
        // Requires at least one argument, cast straight to the attack type. Availability is judged
        // per type, so Target can be unavailable with no enemies in range while Area is still
        // offered.
        PsychicAttackType attack = (PsychicAttackType)args[0];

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

        if (unit.PsiPoints < DarkAngelsStormAction.GetPsiCost())
            return false;

        if (GetAvailableTiles(unit, attack).Count == 0)
            return false;

        return true;
    }

    //performs the actual action, after confirmation
    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        SHTileModel selectedTile = actionData["tile"] as SHTileModel;

        ActionManager.Instance.PerformAction(new DarkAngelsStormAction(unit, selectedTile, attackType));
    }

    //selects usable tiles
    public override void SelectAction(params object[] args)
    {
        // Cleared and refilled on each selection because the area form later passes this list as
        // the affected range.
        usableTiles.Clear();
        this.attackType = (PsychicAttackType)args[0];

        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        var tiles = GetAvailableTiles(unit, this.attackType);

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

    public override bool CompareArguments(object[] args1, object[] args2)
    {
        //check length first
        if (args1.Length == 0 || args2.Length == 0)
            return false;

        PsychicAttackType type1 = (PsychicAttackType)((int)args1[0]);
        PsychicAttackType type2 = (PsychicAttackType)((int)args2[0]);

        return type1 == type2;
    }

    public override void ConfirmationTileSet(SHTileModel tile)
    {
        // Sets the confirmation tile without the selection sound; ConfirmationTileChanged plays
        // it.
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

        // Only the area form passes the usable tiles as the range; a targeted storm passes an
        // empty list instead.
        var range = this.attackType == PsychicAttackType.Area ? this.usableTiles : new System.Collections.ArrayList();
        
        ActivateItemEventSubview subview = EventManager.Instance.GetSubview<DarkAngelsStormEventSubview>();
        subview.ConfirmationTileChanged(null, range, tile);
    }

    public override void CancelAction()
    {
        ViewManager.Instance.ClearPsiAreaRange();
        ViewManager.Instance.ClearSelectionFire();
    }

    #endregion
}
