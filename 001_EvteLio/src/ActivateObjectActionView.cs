/*
 * Offers the current unit a choice of level objects it can use. usableObjects is refetched from
 * SHModel in IsAvaliable, IsImmediate and SelectAction. SelectAction also maps each object's tile
 * id to that object in tileObjects and highlights those grid tiles. PerformAction resolves the
 * confirmed tile through that map, or takes the first object when no tile is given, and issues a
 * LevelObjectAction.
 */
using System.Collections;
using System.Collections.Generic;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

public class ActivateObjectActionView : ActionView
{
	private List<LevelObject> usableObjects;

	/// <summary>
	/// Keyed by tile id; if two objects share a tile, the later one overwrites the earlier.
	/// </summary>
	private Dictionary<int, LevelObject> tileObjects;

	public List<LevelObject> UsableObjects
	{
		get
		{
			return this.usableObjects;
		}
	}

	public override bool IsAvaliable(params object[] args)
	{
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		// The AP check comes before the query, so when AP is too low usableObjects keeps its
		// previous contents.
		if (currentUnit.AP < GameConstants.LevelObjectActionAPCost)
		{
			return false;
		}
		this.usableObjects = SHModel.Instance.GetUsableLevelObjects(currentUnit);
		if (this.usableObjects.Count == 0)
		{
			// The refuse message is set only when there are no objects, not when AP is too low.
			ActionManager.Instance.RefuseMessage = "No objects available";
			return false;
		}
		return true;
	}

	public override bool CanDefault()
	{
		return false;
	}

	/// <summary>
	/// Returns only the first usable object, and null when that object is not an SHDoor.
	/// </summary>
	public SHDoor GetDoor()
	{
		if (this.usableObjects == null || this.usableObjects.Count == 0)
		{
			return null;
		}
		return this.usableObjects[0] as SHDoor;
	}

	public override bool IsImmediate()
	{
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		this.usableObjects = SHModel.Instance.GetUsableLevelObjects(currentUnit);
		// With exactly one object the action runs without a tile choice, and PerformAction then
		// falls back to usableObjects[0].
		if (this.usableObjects.Count == 1)
		{
			return true;
		}
		return false;
	}

	public override void SelectAction(params object[] args)
	{
		ArrayList arrayLists = new ArrayList();
		this.usableTiles.Clear();
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		this.usableObjects = SHModel.Instance.GetUsableLevelObjects(currentUnit);
		Grid grid = GameManager.Instance.Grid;
		this.tileObjects = new Dictionary<int, LevelObject>();
		foreach (LevelObject levelObject in this.usableObjects)
		{
			SHTileModel tile = levelObject.Tile as SHTileModel;
			this.tileObjects[tile.Id] = levelObject;
			GridTile gridTile = GameManager.Instance.Grid.GetTile(tile.Id);
			arrayLists.Add(gridTile);
			this.usableTiles.Add(tile);
		}
		if (arrayLists.Count > 0)
		{
			// The highlight group state is set only when at least one tile was found.
			grid.SetGroupState("selectionExtra", "selectedDeploy", arrayLists, null, false);
		}
	}

	public override void ConfirmationTileChanged(SHTileModel tile)
	{
	}

	public override void CancelAction()
	{
	}

	public override void PerformAction(Hashtable actionData)
	{
		SHTileModel item = actionData["tile"] as SHTileModel;
		LevelObject levelObject = null;
		if (item == null)
		{
			// A null tile means the immediate path, which uses the first object.
			levelObject = this.usableObjects[0];
		}
		else
		{
			levelObject = this.tileObjects[item.Id];
		}
		SHUnit currentUnit = TurnController.GetCurrentUnit() as SHUnit;
		ActionManager.Instance.PerformAction(new LevelObjectAction(currentUnit, levelObject));
	}
}
