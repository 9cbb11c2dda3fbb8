/*
 * Offers, targets and launches Murderous Hurricane for a Faction1 Librarian in one of two modes,
 * given as the first argument. Candidate tiles come from a box around the unit's tile. In Target
 * mode a tile must hold a non-Broodlord enemy; in Area mode it must not hold a Faction1 unit.
 * SelectAction stores the mode in attackType and fills usableTiles, and PerformAction and the
 * confirmation handlers read both later. Only in Area mode is the confirmed tile forwarded to the
 * event subview.
 */
using System.Collections.Generic;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;

public class MurderousHurricaneActionView : ActionView
{
    private PsychicAttackType attackType;

    private List<SHTileModel> GetAvailableTiles(SHUnit unit, PsychicAttackType attack)
    {
        List<SHTileModel> tiles = new List<SHTileModel>();
        // The same AreaAttackRange bounds the box in both modes.
        ArrayList losTiles = SHModel.Instance.GetTilesInBoxRange(unit.SafeTile, MurderousHurricaneAction.AreaAttackRange);
        foreach (SHTileModel tile in losTiles)
        {
            if (!tile.IsGame)
                continue;
            if (attack == PsychicAttackType.Target)
            {
                if (tile.IsEmpty())
                    continue;
                SHUnit lUnit = tile.Unit;
                if (!lUnit.IsEnemy(unit))
                    continue;
                if (lUnit.ClassID == UnitClassID.Broodlord)
                    continue;
            }
            else
            {
                // Area mode keeps empty tiles and tiles holding any unit outside Faction1, so the
                // area can be centred on open floor.
                if (tile.IsEmpty() != true && tile.Unit.Faction == UnitFaction.Faction1)
                    continue;
            }
            tiles.Add(tile);
        }
        return tiles;
    }

    public override bool IsAvaliable(params object[] args)
    {
        // Reads the mode into a local variable, so checking availability leaves the attackType
        // field as SelectAction last set it.
        PsychicAttackType attackType = (PsychicAttackType)args[0];
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        if (unit == null)
            return false;
        if (unit.Faction != UnitFaction.Faction1)
            return false;
        if (unit.ClassID != UnitClassID.Librarian)
            return false;
        if (unit.PsiPowerUsed)
            return false;
        if (unit.PsiPoints < GameConstants.MurderousHurricanePsiCost)
            return false;
        if (GetAvailableTiles(unit, attackType).Count == 0)
            return false;
        return true;
    }

    public override void PerformAction(Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        SHTileModel tile = actionData["tile"] as SHTileModel;
        // Uses the mode stored by SelectAction, not any value from actionData.
        ActionManager.Instance.PerformAction(new MurderousHurricaneAction(unit, tile, attackType));
    }

    public override void SelectAction(params object[] args)
    {
        usableTiles.Clear();
        attackType = (PsychicAttackType)args[0];
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        List<SHTileModel> tiles = GetAvailableTiles(unit, attackType);
        foreach (SHTileModel tile in tiles)
        {
            usableTiles.Add(tile);
        }
        if(tiles.Count > 0)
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

    public override bool CompareArguments(object[] args1, object[] args2)
    {
        // Empty argument arrays never match, which avoids reading index 0. Otherwise two argument
        // sets match when their first elements are the same mode: Target vs Target gives true, and
        // Target vs Area gives false.
        if (args1.Length == 0 || args2.Length == 0)
            return false;
        PsychicAttackType firstType = (PsychicAttackType)args1[0];
        PsychicAttackType secondType = (PsychicAttackType)args2[0];
        return firstType == secondType;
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
        if(update) 
            AudioHandler.Instance.PlayAudio(
                GUIAudio.Instance.MovementSelect,
                GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.moveTileSelectorMat);
        // Target mode only highlights the tile; Area mode also sends usableTiles to the subview.
        if (attackType == PsychicAttackType.Area)
        {
            ActivateItemEventSubview subview = EventManager.Instance.GetSubview<MurderousHurricaneEventSubview>();
            subview.ConfirmationTileChanged(null, usableTiles, tile);
        }
    }

    public override void CancelAction()
    {
        ViewManager.Instance.ClearPsiAreaRange();
        ViewManager.Instance.ClearSelectionFire();
    }
}
