/*
 * Offers Nocturne's Fire to a Faction1 Librarian who has not used a psi power and can pay its
 * cost, and runs it at once on the current unit with no target.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class NocturnesFireActionView : ActionView
{
    public NocturnesFireActionView()
    {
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
        // The cost comes from NocturnesFireAction itself rather than from GameConstants.
        int pspCost = NocturnesFireAction.GetPsiCost();
        if (unit.PsiPoints < pspCost)
            return false;
        return true;
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        ActionManager.Instance.PerformAction(new NocturnesFireAction(unit));
    }

    /// <summary>
    /// There is no target or mode to record, since PerformAction needs only the current unit.
    /// </summary>
    public override void SelectAction(params object[] args)
    {
    }

    public override bool CanDefault()
    {
        return false;
    }

    public override bool IsImmediate()
    {
        return true;
    }
}
