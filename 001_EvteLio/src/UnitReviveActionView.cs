/*
 * Revives friendly unconscious units on the three tiles the current unit faces. IsAvaliable
 * requires a Faction1 unit that is not free, has at least the revive AP cost, and has at least one
 * such tile. SelectAction fills usableTiles with those tiles and highlights them, and
 * PerformAction sends a ReviveAction for the unit on the chosen tile.
 */
using System.Collections;
using System.Collections.Generic;

using GarroTix.NetworkedCombatSystem;
using Game.Model.Actions;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model.Phases;

public class UnitReviveActionView : ActionView
{
	public UnitReviveActionView ()
	{
	}
	
	/// <summary>
	/// A free unit gets an empty list; empty tiles, conscious units and enemies of the reviver are
	/// skipped.
	/// </summary>
	private List<SHTileModel> GetReviveTiles(SHUnit unit)
	{
		List<SHTileModel> tiles = new List<SHTileModel>();
		if (unit.IsFree())
			return tiles;
		
		ArrayList facingTiles = unit.Get3FacingTiles();
		foreach (SHTileModel tile in facingTiles) {
			if (tile.IsEmpty())
				continue;

			SHUnit unconsUnit = tile.Unit;
			if (!unconsUnit.Unconscious)
				continue;
			
			if (unconsUnit.IsEnemy(unit))
				continue;

			tiles.Add(tile);
		}
		return tiles;
	}
	
	public override bool IsAvaliable (params object[] args)
	{
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		if (currentUnit.IsFree())
			return false;
		if (currentUnit.AP < ReviveAction.APCost)
			return false;
		if (currentUnit.Faction != UnitFaction.Faction1)
			return false;
		// The tile scan runs last, after the cheaper AP and faction checks have passed.
		var unconsUnits = GetReviveTiles(currentUnit);
		return unconsUnits.Count > 0;
	}
	
	public override void PerformAction (Hashtable actionData)
	{
		SHTileModel tile = actionData["tile"] as SHTileModel;
		ActionManager.Instance.PerformAction(new ReviveAction(tile.Unit));
	}
	
	public override void SelectAction (params object[] args)
	{
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		var unconsTiles = GetReviveTiles(currentUnit);
		ArrayList tmp = new ArrayList();
		Grid grid = GameManager.Instance.Grid;
		usableTiles.Clear();
		foreach(SHTileModel model in unconsTiles)
		{
			GridTile tile = GameManager.Instance.Grid.GetTile(model.Id);
			tmp.Add(tile);
			usableTiles.Add(model);
		}
		// The highlight group is set only when at least one revive target exists.
		if (tmp.Count > 0)
			grid.SetGroupState("selectionExtra", "selectedDeploy", tmp);
	}
	
	public override bool CanDefault()
	{
		return false;
	}
	
	public override bool IsImmediate()
	{
		return false;
	}
}
