/*
 * Offers, targets and launches Psychic Storm for a Faction1 Librarian in Target or Area mode,
 * given as the first argument. Candidate tiles come from a box around the unit, sized by the range
 * for that mode. Target mode keeps tiles with non-Broodlord enemies; Area mode keeps tiles without
 * a Faction1 unit. SelectAction stores the mode and fills usableTiles, and PerformAction and the
 * confirmation handlers use both afterwards. Every confirmation is forwarded to the event subview.
 */
using System.Collections.Generic;
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;

public class PsychicStormActionView : ActionView
{
    private PsychicAttackType attackType;

    private List<SHTileModel> GetAvailableTiles(SHUnit unit, PsychicAttackType attack)
    {
        List<SHTileModel> tiles = new List<SHTileModel>();
        // Area mode uses AreaAttackRange and Target mode uses TargetAttackRange, so the two modes
        // can search boxes of different sizes.
        ArrayList losTiles = SHModel.Instance.GetTilesInBoxRange(unit.SafeTile, attack == PsychicAttackType.Area? PsychicStormAction.AreaAttackRange:PsychicStormAction.TargetAttackRange);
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
                // Empty tiles stay available in Area mode; only tiles holding a Faction1 unit are
                // dropped.
                if (tile.IsEmpty() != true && tile.Unit.Faction == UnitFaction.Faction1)
                    continue;
            }
            tiles.Add(tile);
        }
        return tiles;
    }

    public override bool IsAvaliable(params object[] args)
    {
        // Local copy of the mode, so the attackType field stays as SelectAction last set it.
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
        if (unit.PsiPoints < GameConstants.PsychicStormPsiCost)
            return false;
        // With no candidate tile in range, the power is not offered in that mode.
        if (GetAvailableTiles(unit, attackType).Count == 0)
            return false;
        return true;
    }

    public override void PerformAction(Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        SHTileModel tile = actionData["tile"] as SHTileModel;
        ActionManager.Instance.PerformAction(new PsychicStormAction(unit, tile, attackType));
    }

    public override void SelectAction(params object[] args)
    {
        usableTiles.Clear();
        // Stored so that PerformAction and ConfirmationTileChanged build the action and the
        // preview with the mode the player chose.
        attackType = (PsychicAttackType)args[0];
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        List<SHTileModel> tiles = GetAvailableTiles(unit, attackType);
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

    public override bool CompareArguments(object[] args1, object[] args2)
    {
        // Empty arrays never match. Otherwise equality depends only on the first argument, so Area
        // and Area match even if later arguments differ.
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
        if (update)
            AudioHandler.Instance.PlayAudio(
                GUIAudio.Instance.MovementSelect,
                GameManager.Instance.Grid.GetTile(tile.Id).GetObjectPosition());
        ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.moveTileSelectorMat);
        // Target mode sends an empty list, so the subview gets no area tiles, while Area mode
        // sends the whole usableTiles list.
        ArrayList arr = attackType == PsychicAttackType.Area ? usableTiles : new System.Collections.ArrayList();
        ActivateItemEventSubview subview = EventManager.Instance.GetSubview<PsychicStormEventSubview>();
        subview.ConfirmationTileChanged(null, arr, tile);
    }

    public override void CancelAction()
    {
        ViewManager.Instance.ClearPsiAreaRange();
        ViewManager.Instance.ClearSelectionFire();
    }
}
