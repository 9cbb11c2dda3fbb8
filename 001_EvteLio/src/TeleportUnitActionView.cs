/*
 * Offers a teleport to the current Faction1 unit when it is not free and has at least the teleport
 * AP cost. SelectAction gathers every placeable game tile that is not an air duct and lies within
 * the teleport distance of the unit's tile, then highlights it. PerformAction sends a
 * TeleportUnitAction for the chosen tile. SelectAction must run first, because it caches the unit
 * and direction that PerformAction uses.
 */
using System.Collections;
using GarroTix.NetworkedCombatSystem;
using Game.Model.Actions;
using GarroTix.NetworkedCombatSystem.Model;

public class TeleportUnitActionView : ActionView
{
	SHUnit unit;
	UnitDirections direction;
	public TeleportUnitActionView ()
	{
	}
	
	public override bool IsAvaliable (params object[] args)
	{
		SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
		if (unit == null || unit.Faction != UnitFaction.Faction1 || unit.IsFree())
			return false;
		return unit.AP >= GameConstants.TeleportUnitAPCost;
	}

	public override void UpdateRestrictions ()
	{
	}
			
	public override bool BeforeSelectAction (ActionView previousActionView, params object[] args)
	{
		return false;
	}
	
	public override void SelectAction (params object[] args)
	{
		// Cached here so the action later keeps the facing the unit had when selected.
		unit = TurnController.GetCurrentUnit() as SHUnit;
		direction = unit.Direction;
		usableTiles = new ArrayList ();
		foreach (SHTileModel tile in SHModel.Instance.Grid.Tiles) {
			if (tile.IsGame &&
			    tile.CanPlaceUnit() &&
			    !tile.IsAirDuct &&
			    tile.PointDistance(unit.SafeTile) <= GameConstants.TeleportDistance)
				usableTiles.Add(tile);
		}
		
		Grid grid = GameManager.Instance.Grid;
		
		// The grid highlight works on GridTile views, so each model is mapped to its tile view by
		// Id.
		ArrayList tmp = new ArrayList();
		foreach(SHTileModel model in usableTiles)
		{
			GridTile tile = grid.GetTile(model.Id);
			tmp.Add(tile);
		}
		
		grid.SetGroupState("selectionExtra", "selectedDeploy", tmp);
	}
	
	public override void PerformAction (Hashtable actionData)
	{
		SHTileModel tile = actionData["tile"] as SHTileModel;
		ActionManager.Instance.PerformAction(new TeleportUnitAction(unit, direction, tile));
	}

	public override void ConfirmationTileChanged (SHTileModel tile)
	{
		ViewManager.Instance.SelectConfirmationTile(tile, ViewManager.Instance.deployTileSelectorMat);
	}
	
	public override void CancelAction ()
	{
	}
}
