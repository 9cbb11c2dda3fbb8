using System.Collections;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// The view side of one kind of player action. ActionManager keeps one instance per type and
/// selects it with arguments (a weapon, a tile, an attack type...). A selected view highlights
/// the tiles it can use (usableTiles), follows the tile under the pointer (ConfirmationTileChanged)
/// and, on a click on a usable tile or scene object, builds the model action in PerformAction
/// and hands it to ActionManager.PerformAction. An immediate view performs as soon as it is
/// selected; a view that can be default is one the manager may fall back to.
/// </summary>
public abstract class ActionView
{
	/// <summary>
	/// The SHTileModels a click may use while the view is selected.
	/// </summary>
	protected ArrayList usableTiles = new ArrayList();

	/// <summary>
	/// The combat's turn controller.
	/// </summary>
	protected static TurnController TurnController
	{
		get { return Combat.TurnController; }
	}

	/// <summary>
	/// The arguments the view was last selected with.
	/// </summary>
	public object[] Arguments { get; set; }

	public ArrayList UsableTiles
	{
		get { return usableTiles; }
	}

	/// <summary>
	/// Whether the view can be selected now with the arguments.
	/// </summary>
	public abstract bool IsAvaliable(params object[] args);

	/// <summary>
	/// Called before SelectAction with the view selected until now; true means the view took
	/// the selection over itself and SelectAction is not called.
	/// </summary>
	public virtual bool BeforeSelectAction(ActionView previousActionView, params object[] args)
	{
		return false;
	}

	/// <summary>
	/// Sets the view up for the arguments: chooses and highlights the usable tiles.
	/// </summary>
	public abstract void SelectAction(params object[] args);

	/// <summary>
	/// Called with actionData "tile" (the clicked SHTileModel) or "obj" (the clicked scene
	/// object); an immediate view gets an empty table.
	/// </summary>
	public abstract void PerformAction(Hashtable actionData);

	/// <summary>
	/// The pointer moved onto a usable tile.
	/// </summary>
	public virtual void ConfirmationTileChanged(SHTileModel tile)
	{
	}

	/// <summary>
	/// A usable tile was chosen for confirmation without moving the pointer (touch, pad).
	/// </summary>
	public virtual void ConfirmationTileSet(SHTileModel tile)
	{
		ConfirmationTileChanged(tile);
	}

	/// <summary>
	/// The player cancelled the view (empty click).
	/// </summary>
	public virtual void CancelAction()
	{
	}

	/// <summary>
	/// The view is left for another one.
	/// </summary>
	public virtual void CloseAction()
	{
	}

	/// <summary>
	/// Restricted actions changed (tutorial): the view reapplies what it may offer.
	/// </summary>
	public virtual void UpdateRestrictions()
	{
	}

	/// <summary>
	/// True when the view performs its action as soon as it is selected, without a tile.
	/// </summary>
	public virtual bool IsImmediate()
	{
		return false;
	}

	/// <summary>
	/// True when the manager may fall back to this view after an action.
	/// </summary>
	public virtual bool CanDefault()
	{
		return true;
	}

	/// <summary>
	/// True when the view takes clicks on scene objects (layer 19) as well as on tiles.
	/// </summary>
	public virtual bool HandleSceneClicks()
	{
		return false;
	}

	public virtual bool CanUseSceneObject(GameObject sceneObject)
	{
		return false;
	}

	/// <summary>
	/// Whether two argument lists select the view the same way (selecting it again with the same
	/// arguments deselects it).
	/// </summary>
	public virtual bool CompareArguments(object[] args1, object[] args2)
	{
		if (args1 == null || args2 == null)
			return args1 == args2;
		if (args1.Length != args2.Length)
			return false;
		for (int i = 0; i < args1.Length; i++)
		{
			if (!Equals(args1[i], args2[i]))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Whether a click on the tile is for this view.
	/// </summary>
	public virtual bool CanUseTile(SHTileModel tile)
	{
		return tile != null && usableTiles.Contains(tile);
	}
}
