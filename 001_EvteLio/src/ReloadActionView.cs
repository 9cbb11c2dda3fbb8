/*
 * Offers a weapon reload to the current unit: SelectAction stores the weapon passed as the first
 * argument, and PerformAction later issues a ReloadAction for that stored weapon, so selection
 * must come before performing.
 */
using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;

public class ReloadActionView: ActionView {
    SHWeapon selectedWeapon;

    /// <summary>
    /// Available only when the first argument is a reloadable weapon and the current unit has at
    /// least its ReloadCost in AP; 1 AP against a cost of 2 fails.
    /// </summary>
    public override bool IsAvaliable(params object[] args) {
        SHWeapon weapon = args[0] as SHWeapon;

        SHUnit unit = Combat.TurnController.GetCurrentUnit() as SHUnit;

        if (weapon == null || !weapon.CanReload()) {
            return false;
        }

        if (unit.AP < weapon.ReloadCost) {
            return false;
        }

        return true;
    }

    public override void SelectAction(params object[] args) {
        selectedWeapon = args[0] as SHWeapon;
    }

    private void SelectTiles() {
    }

    public override void PerformAction(Hashtable actionData) {
        SHUnit unit = Combat.TurnController.GetCurrentUnit() as SHUnit;
        ActionManager.Instance.PerformAction(new ReloadAction(unit, selectedWeapon));
    }

    public override bool CanDefault() { return false; }

    public override bool IsImmediate() { return true; }
}
