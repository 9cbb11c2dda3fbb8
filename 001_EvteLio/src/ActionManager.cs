using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvteLio.SpaceHulk.GUI;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;
using GarroTix.NetworkedCombatSystem.Model;

/// <summary>
/// Turns the player's clicks into actions. One ActionView per type is kept; the current one gets
/// the tile and scene clicks (CombatViewMessages TileClicked, SceneUIClicked, EmptyClick). A tile
/// under the pointer that the view can use becomes TileToConfirm (ConfirmationTileChanged); a
/// click on it performs the view's action. An empty click cancels the view and falls back to the
/// phase's default view. Actions go to the model through GameController; input is closed
/// (StateManager) until their events are played.
/// </summary>
public class ActionManager : MonoBehaviour, IActionManager, IMessageSubscriber
{
	private static ActionManager instance;

	private readonly Dictionary<Type, ActionView> views = new Dictionary<Type, ActionView>();
	private readonly Dictionary<string, object> restrictedActions = new Dictionary<string, object>();

	private ActionView currentActionView;
	private SHTileModel tileToConfirm;
	private SHTileModel lastConfirmationTile;

	public static IActionManager Instance
	{
		get { return instance; }
	}

	private void Awake()
	{
		instance = this;
		List<int> types = new List<int>();
		types.Add((int)CombatViewMessages.TileClicked);
		types.Add((int)CombatViewMessages.SceneUIClicked);
		types.Add((int)CombatViewMessages.EmptyClick);
		MessageBroker.Instance.AddSubscriber(CombatViewQueues.Default, this, types);
	}

	protected void OnDestroy()
	{
		MessageBroker.Instance.RemoveSubscriber(this);
		if (instance == this)
			instance = null;
	}

	#region properties

	public Dictionary<string, object> RestrictedActions
	{
		get { return restrictedActions; }
	}

	public ActionView CurrentActionView
	{
		get { return currentActionView; }
	}

	public SHTileModel LastConfirmationTile
	{
		get { return lastConfirmationTile; }
	}

	public SHTileModel TileToConfirm
	{
		get { return tileToConfirm; }
		set
		{
			tileToConfirm = value;
			if (value != null)
				lastConfirmationTile = value;
		}
	}

	public string RefuseMessage { get; set; }

	public Type RequestedActionViewType { get; set; }

	public object[] RequestedActionArguments { get; set; }

	#endregion

	#region selection

	public ActionView FindActionView(Type actionViewType)
	{
		ActionView view;
		if (!views.TryGetValue(actionViewType, out view))
		{
			view = Activator.CreateInstance(actionViewType) as ActionView;
			views[actionViewType] = view;
		}
		return view;
	}

	public bool IsActionAvailable<T>(params object[] args) where T : ActionView
	{
		return IsAvaliable(typeof(T), args);
	}

	/// <summary>
	/// A restricted view (by its type name) is never available.
	/// </summary>
	public bool IsAvaliable(Type actionViewType, params object[] args)
	{
		if (restrictedActions.ContainsKey(actionViewType.Name))
			return false;
		return FindActionView(actionViewType).IsAvaliable(args);
	}

	public SelectActionResult SafeSelectActionView<T>(params object[] args) where T : ActionView
	{
		return SafeSelectAction(typeof(T), args);
	}

	/// <summary>
	/// Selects the view with the arguments when it is available: Refused (RefuseMessage says why
	/// when a view set it), Deselected when the view was already selected with the same arguments
	/// (the default view is selected instead), else Selected. An immediate view performs at once.
	/// </summary>
	public SelectActionResult SafeSelectAction(Type type, params object[] args)
	{
		if (args == null)
			args = new object[0];
		RefuseMessage = null;
		if (StateManager.State != GameStates.UserInput || !IsAvaliable(type, args))
		{
			RefuseAction();
			return NotifySelection(SelectActionResult.Refused);
		}

		ActionView view = FindActionView(type);
		if (view == currentActionView && !view.CanDefault() && view.CompareArguments(view.Arguments, args))
		{
			SelectDefaultAction();
			return NotifySelection(SelectActionResult.Deselected);
		}

		SelectView(view, args);
		return NotifySelection(SelectActionResult.Selected);
	}

	private void SelectView(ActionView view, object[] args)
	{
		ActionView previous = currentActionView;
		if (previous != null)
			previous.CloseAction();
		ClearTileToConfirm();
		ViewManager.Instance.ClearSelection();

		currentActionView = view;
		view.Arguments = args;
		if (!view.BeforeSelectAction(previous, args))
			view.SelectAction(args);

		if (view.IsImmediate())
			view.PerformAction(new Hashtable());
	}

	/// <summary>
	/// Selects the view asked for by RequestedActionViewType when it is available, else the
	/// phase's default view.
	/// </summary>
	public void SelectDefaultAction()
	{
		if (RequestedActionViewType != null)
		{
			Type requested = RequestedActionViewType;
			object[] args = RequestedActionArguments ?? new object[0];
			RequestedActionViewType = null;
			RequestedActionArguments = null;
			if (IsAvaliable(requested, args))
			{
				SelectView(FindActionView(requested), args);
				return;
			}
		}

		Type defaultType = SHModel.Instance.Phase.DefaultActionViewType;
		if (defaultType == null)
			return;
		ActionView view = FindActionView(defaultType);
		if (IsAvaliable(defaultType))
		{
			SelectView(view, new object[0]);
		}
		else
		{
			// nothing can be done with the current unit: keep the view without tiles
			if (currentActionView != null)
				currentActionView.CloseAction();
			ClearTileToConfirm();
			ViewManager.Instance.ClearSelection();
			currentActionView = view;
			view.Arguments = new object[0];
		}
	}

	private SelectActionResult NotifySelection(SelectActionResult result)
	{
		IngameGUIManager gui = IngameGUIManager.Instance;
		if (gui != null && gui.faction1Elements.UnitPanel != null)
			gui.faction1Elements.UnitPanel.ActionSelectionChanged(result);
		return result;
	}

	#endregion

	#region turn flow

	/// <summary>
	/// Input opens for the player: the view requested or the default one is selected.
	/// </summary>
	public void TurnStarted()
	{
		ClearTileToConfirm();
		if (!SelectLivingUnit())
			SelectDefaultAction();
	}

	/// <summary>
	/// No living unit is selected (from the third marine turn on the turn controller selects none, or the
	/// selected one died): the player's first living unit on the board is selected through the model, whose
	/// events bring the input back (SelectPlayerUnit). False when a living unit is selected or none is left.
	/// </summary>
	private bool SelectLivingUnit()
	{
		SHUnit current = Combat.TurnController.GetCurrentUnit() as SHUnit;
		if (current != null && !current.IsDead())
			return false;
		foreach (SHUnit unit in SHModel.Instance.GetGameUnitsByPlayer(Combat.TurnController.GetCurrentPlayer()))
		{
			if (!unit.IsDead() && !unit.Unconscious && !unit.IsFree())
			{
				PerformAction(new SelectUnitAction(unit, true));
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The current unit changed: its views start again from the default.
	/// </summary>
	public void SelectPlayerUnit()
	{
		if (currentActionView != null)
			currentActionView.CloseAction();
		currentActionView = null;
		if (!SelectLivingUnit())
			SelectDefaultAction();
	}

	/// <summary>
	/// Forgets the views (a new game or a loaded state).
	/// </summary>
	public void Cleanup()
	{
		ClearState();
		views.Clear();
		restrictedActions.Clear();
	}

	/// <summary>
	/// Drops the current view, the confirmation and any requested view.
	/// </summary>
	public void ClearState()
	{
		if (currentActionView != null)
			currentActionView.CloseAction();
		currentActionView = null;
		ClearTileToConfirm();
		RequestedActionViewType = null;
		RequestedActionArguments = null;
	}

	public void RestrictAction(string action, object hintMessage)
	{
		restrictedActions[action] = hintMessage;
		foreach (ActionView view in views.Values)
			view.UpdateRestrictions();
	}

	public void AllowAllActions()
	{
		restrictedActions.Clear();
		foreach (ActionView view in views.Values)
			view.UpdateRestrictions();
	}

	#endregion

	#region clicks

	public bool CanUseTile(GridTile tile)
	{
		if (tile == null || currentActionView == null)
			return false;
		return currentActionView.CanUseTile(SHModel.Instance.GetTile(tile.GetId()));
	}

	public void ClearTileToConfirm()
	{
		tileToConfirm = null;
		if (ViewManager.Instance != null)
			ViewManager.Instance.DeselectConfirmation();
	}

	/// <summary>
	/// Cancels the current view; a view that is not the default one gives way to it.
	/// </summary>
	public void ProcessEmptyClick()
	{
		ClearTileToConfirm();
		if (currentActionView == null)
			return;
		currentActionView.CancelAction();
		Type defaultType = SHModel.Instance.Phase.DefaultActionViewType;
		if (currentActionView.GetType() != defaultType)
			SelectDefaultAction();
	}

	/// <summary>
	/// The player cancels what the current view is doing (a click on the HUD's background).
	/// </summary>
	public void CancelCurrentAction()
	{
		ProcessEmptyClick();
	}

	/// <summary>
	/// The click is refused: the confirmation goes and the refusal is shown.
	/// </summary>
	public void RefuseAction()
	{
		ClearTileToConfirm();
		if (!string.IsNullOrEmpty(RefuseMessage) && IngameGUIManager.Instance != null)
			IngameGUIManager.Instance.DisplayIngameHintText(RefuseMessage);
	}

	/// <summary>
	/// Performs the action on the model; input stays closed until its events are played. An action
	/// the model refuses reopens input at once.
	/// </summary>
	public void PerformAction(IAction action)
	{
		ClearTileToConfirm();
		StateManager.Apply(GameTransitions.UserAction);
		List<IResultEvent> before = Combat.ActionResolver.ResultEvents;
		GameController.Instance.StartActionImmediately(action);
		if (Combat.ActionResolver.ResultEvents == before)
		{
			StateManager.SetState(GameStates.UserInput);
			RefuseAction();
			if (currentActionView != null && currentActionView.IsImmediate())
				SelectDefaultAction();
		}
	}

	/// <summary>
	/// Moves the confirmation to the next usable tile in the direction of the angle (degrees
	/// clockwise from north, as the pad reports them).
	/// </summary>
	public void NextTile(float angle)
	{
		if (currentActionView == null || currentActionView.UsableTiles.Count == 0)
			return;
		SHTileModel from = tileToConfirm;
		if (from == null)
		{
			SHUnit unit = Combat.TurnController.GetCurrentUnit() as SHUnit;
			from = unit != null && !unit.IsFree() ? unit.SafeTile : currentActionView.UsableTiles[0] as SHTileModel;
		}
		// screen direction: north is row -1, east column +1
		float rad = angle * Mathf.Deg2Rad;
		Vector2 dir = new Vector2(Mathf.Sin(rad), Mathf.Cos(rad));
		SHTileModel best = null;
		float bestScore = float.MaxValue;
		foreach (SHTileModel tile in currentActionView.UsableTiles)
		{
			if (tile == from)
				continue;
			Vector2 delta = new Vector2(tile.JPos - from.JPos, from.IPos - tile.IPos);
			float along = Vector2.Dot(delta, dir);
			if (along <= 0)
				continue;
			float across = Mathf.Abs(delta.x * dir.y - delta.y * dir.x);
			float score = along + across * 2;
			if (score < bestScore)
			{
				bestScore = score;
				best = tile;
			}
		}
		if (best != null)
			ConfirmTile(best, false);
	}

	private void ConfirmTile(SHTileModel tile, bool hover)
	{
		TileToConfirm = tile;
		if (hover)
			currentActionView.ConfirmationTileChanged(tile);
		else
			currentActionView.ConfirmationTileSet(tile);
	}

	public void OnMessage(string queueName, Message message)
	{
		if (currentActionView == null || StateManager.State != GameStates.UserInput)
			return;
		if (InputManager.Instance != null && !InputManager.Instance.ControlsEnabled)
			return;

		Hashtable hash = message.MessageObject as Hashtable;
		if (hash == null)
			return;
		TileClickType type = (TileClickType)hash["type"];
		int mb = hash.ContainsKey("mb") ? (int)hash["mb"] : 0;

		if (message.Is(CombatViewMessages.TileClicked))
		{
			OnTileClicked(hash["main_tile"] as GridTile, type, mb);
		}
		else if (message.Is(CombatViewMessages.SceneUIClicked))
		{
			OnSceneObjectClicked(hash, type, mb);
		}
		else if (message.Is(CombatViewMessages.EmptyClick))
		{
			if (type == TileClickType.Click)
				ProcessEmptyClick();
		}
	}

	private void OnTileClicked(GridTile gridTile, TileClickType type, int mb)
	{
		SHTileModel tile = gridTile != null ? SHModel.Instance.GetTile(gridTile.GetId()) : null;
		bool usable = tile != null && currentActionView.CanUseTile(tile);

		if (type == TileClickType.Over)
		{
			if (usable)
			{
				ConfirmTile(tile, true);
			}
			else
			{
				ClearTileToConfirm();
				ViewManager.Instance.HideTileInfo();
			}
			return;
		}

		if (type == TileClickType.Hold)
		{
			if (usable)
				ConfirmTile(tile, false);
			return;
		}

		if (type != TileClickType.Click)
			return;

		// the right button cancels
		if (mb != 0 || !usable)
		{
			ProcessEmptyClick();
			return;
		}

		// a tile is confirmed before it is used: by the pointer over it or by a first click
		if (tileToConfirm != tile)
		{
			ConfirmTile(tile, false);
			return;
		}

		Hashtable data = new Hashtable();
		data["tile"] = tile;
		currentActionView.PerformAction(data);
	}

	private void OnSceneObjectClicked(Hashtable hash, TileClickType type, int mb)
	{
		if (type != TileClickType.Click || (hash.ContainsKey("out") && (bool)hash["out"]))
			return;
		GameObject obj = hash["obj"] as GameObject;
		if (obj == null || mb != 0)
			return;
		if (!currentActionView.HandleSceneClicks() || !currentActionView.CanUseSceneObject(obj))
		{
			ProcessEmptyClick();
			return;
		}
		Hashtable data = new Hashtable();
		data["obj"] = obj;
		currentActionView.PerformAction(data);
	}

	#endregion
}
