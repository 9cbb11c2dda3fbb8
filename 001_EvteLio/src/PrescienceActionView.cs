/*
 * Offers Prescience to a Faction1 Librarian who has not used a psi power and has at least
 * GameConstants.PresciencePsiCost psi points, then runs it at once on the current unit.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class PrescienceActionView : ActionView
{
    public PrescienceActionView()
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
        // Equal points are enough; the check fails only when psi points are below the cost.
        if (unit.PsiPoints < GameConstants.PresciencePsiCost)
            return false;
        return true;
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        // No target is read from actionData, because the action takes only the unit.
        ActionManager.Instance.PerformAction(new PrescienceAction(unit));
    }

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
