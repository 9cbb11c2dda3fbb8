/*
 * Viewport tool that carries a scene asset under the mouse until a drag ends, then commits or
 * undoes the move through the command stack. SetCurrentAsset stores the asset and switches to this
 * tool. That switch triggers OnSelect, which puts the asset into the scene if needed and parents
 * it under the selection container. Update then moves that container to the snapped ground point
 * and eases the asset toward the rotation chosen with the arrow keys. OnDragEnd or Escape finishes
 * the placement, using the offset and rotation saved in OnSelect to restore the asset or to record
 * the change.
 */
using UnityEngine;
using EvteLio.TXEditor.Commands;

namespace EvteLio.TXEditor.Viewport {
	public class PlaceSceneAssetTool : IViewportTool
	{
		private SceneAsset sceneAsset;
		/// <summary>
		/// Offset and rotation from before the move, kept for the undo command and for cancelling.
		/// </summary>
		private Vector3 originalPosition;
		private Quaternion originalRotation;
		/// <summary>
		/// Target rotation the asset eases toward in Update; set by OnSelect and the arrow keys.
		/// </summary>
		private Quaternion newRotation;
		/// <summary>
		/// True when the asset already had a container when the tool was selected; callers may
		/// override it after SetCurrentAsset, as the duplicate path in SceneSelectorTool does.
		/// </summary>
		public bool isAlreadyInScene;
		
		public PlaceSceneAssetTool()
		{
			// The static Instance is the most recently constructed tool; ViewportToolManager
			// creates one as a field.
			Instance = this;
		}
		
		public static PlaceSceneAssetTool Instance { get; private set; }
		
		
		public void Update()
		{
			Vector3 mousePosition = ViewportManager.Instance.GetMousePosition(sceneAsset.Asset.Snapping);
			SelectionManager.Instance.SelectionContainer.transform.position = mousePosition;
			// A Slerp factor of deltaTime*15 covers a fixed share of the remaining angle each
			// frame, about a quarter at 60 fps.
			sceneAsset.GetContainer().transform.localRotation = Quaternion.Slerp(
				sceneAsset.GetContainer().transform.localRotation, 
				newRotation, 
				Time.deltaTime * 15.0f
			);
			
			if(sceneAsset.Asset.ShowTileMarker)
			{
	            // Centers the tile marker on a 2-unit cell: x = 3.4 gives Floor(1.7)*2+1 = 3, and
	            // x = -0.5 gives Floor(-0.25)*2+1 = -1.
	            mousePosition.x = Mathf.Floor(mousePosition.x / 2.0f) * 2.0f + 1.0f;
	            mousePosition.z = Mathf.Floor(mousePosition.z / 2.0f) * 2.0f + 1.0f;
	            SelectionManager.Instance.TileMarker.transform.position = mousePosition;
			}
		}
		
		public void OnSelect()
		{
			newRotation = Quaternion.identity;
			// No container means the asset is not in the scene yet, so PutToScene creates it and
			// there is nothing to restore.
			if(sceneAsset.GetContainer() == null)
			{
				sceneAsset.PutToScene();
				isAlreadyInScene = false;
			}
			else
			{
				isAlreadyInScene = true;
				originalPosition = sceneAsset.Offset;
				originalRotation = newRotation = sceneAsset.Rotation;
			}
			sceneAsset.GetContainer().transform.parent = SelectionManager.Instance.SelectionContainer.transform;
            // Zero offset so the asset sits exactly at the selection container, which Update moves
            // with the mouse.
            sceneAsset.Offset = Vector3.zero;
			
			SelectionManager.Instance.TileMarker.SetActive(sceneAsset.Asset.ShowTileMarker);
		}
		
		public void OnDeselect()
		{
			
			SelectionManager.Instance.TileMarker.SetActive(false);
		}
		
		public void OnClick(int mouseButton)
		{
		}
		
		public void OnDragEnd(bool isInViewport)
		{
			if(isInViewport)
			{
				sceneAsset.PutToScene();
				sceneAsset.Rotation = newRotation;
				if (isAlreadyInScene)
				{
					// Records the original position and rotation so the move can be undone.
					ChangeTransform command = new ChangeTransform(sceneAsset, originalPosition, originalRotation);
					CommandStack.Instance.AddCommand(command);
				}
				else
				{
					PlaceSceneAsset command = new PlaceSceneAsset(sceneAsset);
					CommandStack.Instance.AddCommand(command);
				}
			}
			else
			{
				// Dropped outside the viewport: an existing asset is put back where it was and
				// removed through a DeleteSceneAssets command, while a new one is simply
				// destroyed.
				if(isAlreadyInScene)
				{
					sceneAsset.PutToScene();
					sceneAsset.Offset = originalPosition;
					sceneAsset.Rotation = originalRotation;
					DeleteSceneAssets command = new DeleteSceneAssets(new SceneAsset[] { sceneAsset });
					CommandStack.Instance.AddCommand(command);
				}
				else
				{
					UnityEngine.Object.Destroy(sceneAsset.GetContainer().gameObject);
					ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.Selector);
				}
				
			}
		}
		
		public void OnKey (KeyCode keyCode)
		{
			if((int) keyCode == (int) KeyCode.LeftArrow)
			{
				Vector3 euler = sceneAsset.Rotation.eulerAngles;
				// Steps 90 degrees from the asset's current rotation and rounds to a multiple of
				// 90: a y of 87 gives Round(177/90) = 2, so 180.
				euler.y = Mathf.Round((euler.y + 90.0f) / 90.0f) * 90.0f;
				newRotation = Quaternion.Euler(euler);
			}
			else if((int) keyCode == (int) KeyCode.RightArrow)
			{
				Vector3 euler = sceneAsset.Rotation.eulerAngles;
				euler.y = Mathf.Round((euler.y - 90.0f) / 90.0f) * 90.0f;
				newRotation = Quaternion.Euler(euler);
			}
			if(keyCode == KeyCode.Escape)
			{
				// Escape puts an existing asset back under the scene container at its original
				// offset and rotation, or destroys a new one; either way the Selector tool takes
				// over.
				if (isAlreadyInScene)
				{
					sceneAsset.GetContainer().transform.parent = SceneManager.Instance.SceneContainer;
					sceneAsset.Offset = originalPosition;
					sceneAsset.Rotation = newRotation = originalRotation;
					sceneAsset = null;
				}
				else
				{
					UnityEngine.Object.Destroy(sceneAsset.GetContainer().gameObject);
				}
				ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.Selector);
			}
		}
		
		public void OnDragStart (int mouseButton)
		{
		}
		
		public void OnDoubleClick (int mouseButton)
		{
		}

		public string InfoText {
			get {
				return "Release MB to place object. Rotate object with left/right arrow keys.";
			}
		}

		public void SetCurrentAsset(SceneAsset asset)
		{
			sceneAsset = asset;
			// sceneAsset must be set before the tool switch, because OnSelect and Update read it.
			SelectionManager.Instance.TileMarker.SetActive(sceneAsset.Asset.ShowTileMarker);
			ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.PlaceSceneObject);
		}
    }

}
