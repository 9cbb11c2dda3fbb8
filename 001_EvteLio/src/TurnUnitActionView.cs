/*
 * Lets the player turn a unit, or during GamePhase move to a walkable tile and pick the facing to
 * end with. IsAvaliable filters by AP, phase and the clicked tile. SelectAction stores that tile
 * and shows the turn widget with the path cost. PerformAction then needs two clicks: the first
 * arms the widget's click mode, and the second, on the TurnPlane, moves or turns the unit. The
 * selected tile field links SelectAction to PerformAction.
 */
using System.Collections;
using UnityEngine;

using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem.Model.Phases;
using GarroTix.NetworkedCombatSystem.GameActions;
using Game.Model.Actions;

public class TurnUnitActionView : ActionView
{
	SHTileModel selectedTileModel;
	public TurnUnitActionView ()
	{
	}

	public override bool IsAvaliable (params object[] args)
	{
		SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
		if (unit == null)
			return false;
		// Faction1 units always need AP to turn; other units need it only when they have no free
		// turn left, so they may turn at 0 AP.
		if (unit.Faction == UnitFaction.Faction1 || !unit.HasFreeTurn) {
			if (unit.AP == 0)
				return false;
		}
		
		// Outside GamePhase, turning is allowed only during the placement, blip reveal and
		// lurk-zone entry phases.
		bool game = SHModel.Instance.IsPhase<GamePhase>();
		if (!game && !SHModel.Instance.IsPhase<PlaceUnitsPhase>() && !SHModel.Instance.IsPhase<BlipRevealPhase>() && !SHModel.Instance.IsPhase<EnterFromLurkZonePhase>())
			return false;
		
		SHTileModel tileModel = args[0] as SHTileModel;
		if (!tileModel.IsEmpty() && tileModel.Unit.ClassID == UnitClassID.Blip)
			return false;
			
		// In setup phases the tile must hold the unit to be turned. In GamePhase, movement must be
		// the current action, and the tile must be the unit's own or reachable.
		if (!game) {
			if (tileModel.IsEmpty())
				return false;
		}
		else {
			if (unit.ClassID == UnitClassID.Blip)
				return false;
			if (!(ActionManager.Instance.CurrentActionView is MoveActionView))
				return false;
			if (tileModel.UnitId != unit.Id && !unit.CanWalkToTile(tileModel))
				return false;
		}
			
		return true;
	}
	
	public override void SelectAction (params object[] args)
	{
		SHUnit unit = TurnController.GetCurrentUnit() as SHUnit;
		if (unit == null)
			return;
		UnitManager unitManager = UnitManager.GetInstance(unit);
		if (unitManager.AsyncEvent != null)
			return;
		
		// Turning highlights no tiles, so any previous selection is dropped.
		usableTiles.Clear();
		selectedTileModel = args[0] as SHTileModel;
		
		int cost = 0;
		bool canWalk = unit.CanWalkToTile(selectedTileModel);
		
		// With tutorial movement disabled, the method returns before the turn widget is shown.
		if (unit.TUTORIAL_DisableMovement)
			return;
		
		UnitDirections direction = UnitDirections.North;
		GamePathNode pathNode = null;
		
		// For a reachable tile, the path node, AP cost and arrival facing come from the move
		// view's pathing. Otherwise the widget opens facing North at cost 0.
		if (canWalk) {
			MoveActionView mav = ActionManager.Instance.FindActionView(typeof(MoveActionView)) as MoveActionView;
			pathNode = mav.GetTileNode(selectedTileModel);
			cost = mav.GetTileCost(selectedTileModel);
			direction = pathNode.Direction;
		}
		
		ViewManager.Instance.ShowTurnObjects(selectedTileModel, direction, canWalk, cost, pathNode);
	}
	
	public override bool IsImmediate()
	{
		return false;
	}
	
	public override void PerformAction (Hashtable actionData)
	{
		SHUnit unit = SHTurnController.Instance.GetCurrentUnit();
		if (unit == null)
			return;
		UnitManager unitManager = UnitManager.GetInstance(unit);
		if (unitManager.AsyncEvent != null)
			return;
		
		GameObject obj = actionData["obj"] as GameObject;
		TurnType turnType = TurnType.None;
		// The first click only switches the widget into click mode; the turn happens on the next
		// click.
		if (!ViewManager.Instance.TurnObject.ClickMode) {
			ViewManager.Instance.TurnObject.ActivateClickMode();
			return;
		}
		if (obj.name == "TurnPlane") {
			turnType = ViewManager.Instance.TurnObject.TurnType;
		} else {
			ActionManager.Instance.ProcessEmptyClick();
			return;
		}
			
		// In move mode the unit walks to the selected tile with the chosen facing, and the blink
		// coroutine hides the widget when it ends. Otherwise the unit on that tile is turned,
		// which in setup phases need not be the current unit.
		if (ViewManager.Instance.TurnObject.MoveMode)
		{
			StateManager.Apply(GameTransitions.PreUserAction);
			GameManager.Instance.StartCoroutine(BlinkDirection(turnType));
			MoveActionView mav = ActionManager.Instance.FindActionView(typeof(MoveActionView)) as MoveActionView;
			mav.PerformMovement(unit, selectedTileModel, turnType);
		}
		else {
			SHUnit unitAtTile = selectedTileModel.Unit;
			if (turnType == TurnType.None) {
				ActionManager.Instance.ProcessEmptyClick();
				return;
			}
			ViewManager.Instance.HideTurnObjects();
			ActionManager.Instance.PerformAction(new TurnUnitAction(unitAtTile, turnType));
		}
	}
	
	/// <summary>
	/// Waits for the blink to finish before hiding the widget.
	/// </summary>
	IEnumerator BlinkDirection(TurnType turnType) {
		yield return GameManager.Instance.StartCoroutine(ViewManager.Instance.TurnObject.Blink(turnType));
		ViewManager.Instance.HideTurnObjects();
	}

	public override void ConfirmationTileChanged (SHTileModel tile)
	{
    }
	
	//called when the player cancels the action
	public override void CancelAction ()
	{
	}

	public override bool CanDefault ()
	{
		return false;
	}

    /// <summary>
    /// Only the TurnPlane counts as a clickable scene object for this action.
    /// </summary>
    public override bool CanUseSceneObject(GameObject sceneObject)
    {
        if (sceneObject.name == "TurnPlane")
            return true;
        
        return false;
    }

    public override bool HandleSceneClicks()
    {
        return true;
    }
}
