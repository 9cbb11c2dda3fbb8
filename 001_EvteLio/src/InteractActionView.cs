/*
 * Lets the current unit use an interactive object on the tile it faces. IsAvaliable finds that
 * object and stores it in InteractiveObject, and PerformAction passes the stored value to an
 * InteractAction, so availability must be checked before performing.
 */
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class InteractActionView : ActionView
{
    public InteractActionView()
    {
    }

    public SHUnit InteractiveObject
    {
        get;
        private set;
    }

    public override bool IsAvaliable(params object[] args)
    {
        // Reset first so a failed check does not leave the previous object behind.
        InteractiveObject = null;
        SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
        if (unit == null || unit.Faction == UnitFaction.Faction2 || unit.IsFree())
        {
            //Lows no pueden usar objetos.
            return false;
        }

        SHTileModel facingTile = unit.GetFacingTile();
        if (facingTile == null)
            return false;

        // Only the tile's ObjectUnit is considered, not a unit standing there.
        SHUnit facingUnit = facingTile.ObjectUnit;
        if (facingUnit == null)
            return false;

        if (facingUnit.InteractiveLogic == null)
            return false;

        // Equal cost and AP is allowed: a cost of 2 passes with 2 AP and fails with 1 AP.
        if (facingUnit.InteractiveLogic.GetCost() > unit.AP)
            return false;

        InteractiveObject = facingUnit;
        return true;
    }

    public override void SelectAction(params object[] args)
    {
    }

    public override bool IsImmediate()
    {
        return true;
    }

    public override void PerformAction(System.Collections.Hashtable actionData)
    {
        SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
        ActionManager.Instance.PerformAction(new InteractAction(unit, InteractiveObject));
    }


    public override void ConfirmationTileChanged(SHTileModel tile)
    {
    }

    public override void CancelAction()
    {
    }

    public override bool CanDefault()
    {
        return false;
    }
}
