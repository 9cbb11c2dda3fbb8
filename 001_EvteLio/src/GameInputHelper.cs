using System.Collections;
using System.Linq;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.Achievements;

// This class is mostly about dealing with raycasting and communication with the View
public class GameInputHelper {
	private GameInputHelper(){}
	
	private static GameInputHelper instance = null;
	public static GameInputHelper Instance{
		get
		{
			if (instance == null){
				instance = new GameInputHelper();
			}
			return instance;
		}
	}

	private GridTile downTile = null;
	private GameObject lastOverObject;
	private GridTile lastOverTile = null;

	/// <summary>
	/// Returns false only when a hover repeats the last hovered tile or object and nothing was
	/// sent. Otherwise it returns true.
	/// </summary>
	public bool RaycastTile(int mb, TileClickType type){
		Vector3 mouse = Input.mousePosition;
		
		// Cast a ray and see if it hovers over a GridTile
		Camera cam = CameraManager.Instance.GetActiveCamera(); 
		Ray ray = cam.ScreenPointToRay(mouse);
		RaycastHit hit;
		// Layer 19 is checked first, so an in-scene interface object takes priority over any tile
		// behind it.
		if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.SceneUI)) // Then we have hit a scene ui element
		{
			// Cast as a scene UI element
			GameObject clickedObj = hit.collider.gameObject;
			return HandleClickedSceneUI(mb, type, clickedObj);
		}
		else
		{
			if (type == TileClickType.Over){
				// Every hover that misses layer 19 sends an out message and clears lastOverObject,
				// so hovering the same object again is reported again.
				ObjectOut();
			}
			// Try to raycast on the special tile
			if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.UnitsLayer))
			{
				GridTile clickedTile = GameManager.Instance.Grid.GetTile(hit.collider.transform.position);
				return HandleClickedTile(mb, type, clickedTile);
			}
			else if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.GridLayer))
			{
				GridTile clickedTile = GameManager.Instance.Grid.GetTile(hit.point);
				return HandleClickedTile(mb, type, clickedTile);
			}
			else
			{
				// Clearing this makes the next hover over the previous tile count as new.
				lastOverTile = null;
				this.EmptyClick(mb, type);
				return true;	
			}
		}
	}

	public GridTile SimpleRaycastTile(Vector3 position){
		Camera cam = CameraManager.Instance.GetActiveCamera(); 
		Ray ray = cam.ScreenPointToRay(position);
		RaycastHit hit;
		// Try to raycast on the special tile
		if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.UnitsLayer))
		{
			GridTile clickedTile = GameManager.Instance.Grid.GetTile(hit.collider.transform.position);
			return clickedTile;
		}
		else if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.GridLayer))
		{
			GridTile clickedTile = GameManager.Instance.Grid.GetTile(hit.point);
			return clickedTile;
		}
		return null;
	}

	public GameObject SimpleRaycastObject(Vector3 position){
		Camera cam = CameraManager.Instance.GetActiveCamera(); 
		Ray ray = cam.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << (int)GameLayers.SceneUI)) // Then we have hit a scene ui element
		{
			GameObject clickedObj = hit.collider.gameObject;
			return clickedObj;
		}
		return null;
	}

	/// <summary>
	/// Lets the next hover on the current tile be sent again.
	/// </summary>
	public void ResetLastOverTile(){
		lastOverTile = null;
	}

	private bool HandleClickedTile(int mb, TileClickType type, GridTile clickedTile){
		if (clickedTile != null)
		{
			// Doesn't happen when hovering the tile that's already hovered
			if (type == TileClickType.Over){
				if (lastOverTile == clickedTile){
					return false;
				}else{
					lastOverTile = clickedTile;
				}
			}
			// The ray has hit a grid tile
			this.TileClicked(clickedTile, mb, type);
			return true;
		}
		else 
		{
			// The ray has hit nothing
			this.EmptyClick(mb, type);
			return true;	
		}
	}

	private bool HandleClickedSceneUI(int mb, TileClickType type, GameObject clickedObj){
		if (type == TileClickType.Over){
			if (lastOverObject == clickedObj){
				return false;
			}else{
				lastOverObject = clickedObj;
			}
		}
		this.ObjectClicked(clickedObj,mb, type);
		return true;	
	}

	private void TileClicked(GridTile clickedTile, int mb, TileClickType type){
		// Down only records the tile and sends nothing. Up on a different tile becomes an empty
		// click, so a drag never reaches the view as a tile click. downTile is never cleared.
		if (type == TileClickType.Down){
			downTile = clickedTile;
			return;
		}else if (type == TileClickType.Click && clickedTile != downTile){
			// You can't start from one tile and end with another.
			this.EmptyClick(mb, type);
			return;
		}

		// Send this to mediator
		var hash = new Hashtable();

		hash["main_tile"] = clickedTile;
		hash["type"] = type;
		hash["mb"] = mb;
		
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.TileClicked, hash);
	}

	public void ObjectClicked(GameObject obj, int mb, TileClickType type){
		// Send this to mediator
		var hash = new Hashtable();

		hash["obj"] = obj;
		hash["type"] = type;
		hash["mb"] = mb;
		hash["out"] = false;
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.SceneUIClicked, hash);
	}

	public void TileSimpleClicked(GridTile clickedTile, TileClickType type){
		// Send this to mediator
		var hash = new Hashtable();

		hash["main_tile"] = clickedTile;
		hash["type"] = type;
		// The button is always reported as 0.
		hash["mb"] = 0;
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.TileClicked, hash);
	}

	private void ObjectOut(){
		lastOverObject = null;

		// Send this to mediator
		var hash = new Hashtable();

		// The out message carries no object or button.
		hash["type"] = TileClickType.Over;
		hash["out"] = true;
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.SceneUIClicked, hash);
	}

	public void EmptyClick(int mb, TileClickType type){
		var hash = new Hashtable();

		hash["type"] = type;
		hash["mb"] = mb;
		MessageBroker.Instance.SendMessage(CombatViewQueues.Default, this, CombatViewMessages.EmptyClick, hash);
	}
}
