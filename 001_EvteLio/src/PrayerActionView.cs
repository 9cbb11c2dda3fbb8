/*
 * Offers Prayer to a Faction1 Librarian who has enough action points and whose psi points are
 * below the maximum, and runs it at once on the current unit.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class PrayerActionView : ActionView
{
    public PrayerActionView()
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
        // Unlike the psi powers, Prayer is paid in action points and does not check PsiPowerUsed.
        if (unit.AP < GameConstants.PrayerAPCost)
            return false;
        // A Librarian already at MaxPsiPoints is refused: 5 of 5 fails, while 4 of 5 passes.
        if (unit.PsiPoints >= unit.MaxPsiPoints)
            return false;
        return true;
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
        ActionManager.Instance.PerformAction(new PrayerAction(unit));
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
