/*
 * Clears heat from the weapon passed as the first argument. It is available when the current unit
 * has at least the unheat AP cost and the weapon's Overheat and Heat are both above zero.
 * SelectAction stores the weapon, and PerformAction sends an UnjamAction for the current unit and
 * that stored weapon.
 */
using System.Collections;

using GarroTix.NetworkedCombatSystem;
using Game.Model.Actions;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model.Phases;

public class UnjamActionView : ActionView
{
	SHWeapon selectedWeapon;
	public UnjamActionView ()
	{
	}

	public override bool IsAvaliable (params object[] args)
	{
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		if (currentUnit == null || currentUnit.AP < GameConstants.UnheatAPCost)
			return false;
		SHWeapon weapon = null;
		// A missing or non-weapon argument leaves the weapon null, which makes the action
		// unavailable.
		if (args.Length >= 1)
			weapon = args[0] as SHWeapon;
		if (weapon == null || weapon.Overheat <= 0 || weapon.Heat <= 0)
			return false;
		return true;
	}

	public override void SelectAction (params object[] args)
	{
		SHWeapon weapon = null;
		if (args.Length >= 1)
			weapon = args[0] as SHWeapon;
		selectedWeapon = weapon;
	}

	void SelectTiles() {
	}

	public override void PerformAction (Hashtable actionData)
	{
		SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
		ActionManager.Instance.PerformAction(new UnjamAction(unit, selectedWeapon));
	}

	public override bool CanDefault ()
	{
		return false;
	}

	public override bool IsImmediate()
	{
		return true;
	}
}
