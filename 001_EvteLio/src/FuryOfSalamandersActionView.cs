/*
 * Offers the Fury of Salamanders psychic power to the current Faction1 Librarian as a flamer-style
 * attack. Valid targets come from the attack helper's flamer tile search between the skill's
 * minimum and maximum range. IsAvaliable needs at least one such tile, and SelectAction copies
 * them into usableTiles and highlights them. Moving the confirmation tile recomputes the area the
 * flames would cover and shows it with the action's fire template. PerformAction issues the attack
 * on the tile under "tile".
 */
using System.Collections;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
public class FuryOfSalamandersActionView : ActionView
{

    public FuryOfSalamandersActionView()
    {
    }

    /// <summary>
    /// Reads both range bounds from the skill data on each call, so a change to the skill data
    /// applies to the next check.
    /// </summary>
    private ArrayList GetAvailableTiles(SHUnit unit)
    {
        SkillData skill = FuryOfSalamandersAction.GetSkillData();
        int minRange = skill.MinRange;
        int maxRange = skill.Range;
        var tiles = AttackHelper.GetAvailableFlamerTiles(unit, unit.SafeTile, minRange, maxRange, null);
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

        int psyCost = FuryOfSalamandersAction.GetPsiCost();
        if (unit.PsiPoints < psyCost)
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

        ActionManager.Instance.PerformAction(new FuryOfSalamandersAction(unit, selectedTile));
    }

    //selects usable tiles
    public override void SelectAction(params object[] args)
    {
        usableTiles.Clear();

        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();

        ArrayList objectsToSelect = GetAvailableTiles(unit);

        foreach (SHTileModel tile in objectsToSelect)
        {
            usableTiles.Add(tile);
        }

        if (objectsToSelect.Count > 0)
        {
            // SelectBattleTiles takes a typed list, so the ArrayList is converted; Cast throws if
            // any element is not an SHTileModel.
            var objects = objectsToSelect.Cast<SHTileModel>().ToList();
            ViewManager.Instance.SelectBattleTiles(unit, objects);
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

        // The affected area depends on both the caster and the hovered tile, so it is recomputed
        // on every change rather than taken from usableTiles.
        ArrayList range = FuryOfSalamandersAction.GetAreaTiles(SHTurnController.Instance.GetCurrentUnit(), tile);

        FireTemplateId fire = FuryOfSalamandersAction.GetFireTemplate();
        ViewManager.Instance.SelectPsiAreaRange(tile, range, fire);
    }

    public override void CancelAction()
    {
        // Removes both the area preview and the battle-tile highlight left by selection and
        // hovering.
        ViewManager.Instance.ClearPsiAreaRange();
        ViewManager.Instance.ClearSelectionFire();
    }
}
