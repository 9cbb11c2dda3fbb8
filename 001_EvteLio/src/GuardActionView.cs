/*
 * Offers guard mode to the current unit as an immediate action with no tile selection, issued as
 * an OverwatchAction with its flag set to true.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class GuardActionView : ActionView
{
    public GuardActionView()
    {
    }

    public override bool IsAvaliable(params object[] args)
    {
        SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
        // Needs the overwatch AP cost, not already guarding, and a close-combat weapon; for
        // example, 1 AP against a cost of 2 ends the check here.
        if (unit.AP < GameConstants.OverwatchAPCost)
            return false;

        if (unit.GuardMode)
            return false;

        SHWeapon weapon = unit.GetCloseWeapon();
        if (weapon == null)
            return false;

        return true;
    }

    public override void SelectAction(params object[] args)
    {
    }

    private void SelectTiles()
    {
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
        ActionManager.Instance.PerformAction(new OverwatchAction(unit, true));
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
