/*
 * Offers a zone-triggered action when the current unit stands on an enabled ActionZoneEntity.
 * IsAvaliable both decides availability and caches the qualifying zone for the Zone property. The
 * action is immediate, so PerformAction issues a CustomAction for the current unit without any
 * tile selection.
 */
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class CustomActionView : ActionView
{
    private ActionZoneEntity zone;

    public CustomActionView()
    {
    }


    public ActionZoneEntity Zone
    {
        get { return zone; }
    }
    public override bool IsAvaliable(params object[] args)
    {
        // Cleared first so Zone does not keep a zone from an earlier check.
        this.zone = null;
        SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
        if (unit == null || unit.Faction == UnitFaction.Faction2)
        {
            //Lows no pueden usar objetos.
            return false;
        }

        ActionZoneEntity zone = unit.SafeTile.GetZone<ActionZoneEntity>();
        if (zone == null)
            return false;

        if (!zone.Enabled)
            return false;

        if (unit.AP < zone.APRequired)
            return false;

        // In this branch the result rests only on carrying a VitalComponent or GenestealerObject
        // item; CheckCondition is not consulted on this path.
        if (zone.MustHaveVitalObject)
        {
            if (unit.GetItem(WeaponKitID.VitalComponent.ToString()) != null || unit.GetItem(WeaponKitID.GenestealerObject.ToString()) != null)
                return true;
            return false;
        }

        if (!zone.CheckCondition())
            return false;

        this.zone = zone;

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
        ActionManager.Instance.PerformAction(new CustomAction(unit));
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
