/*
 * Default viewport tool. Clicks select or clear, keys delete or rotate the selection, and a drag
 * hands the asset under the cursor, or a duplicate of it, to PlaceSceneAssetTool. Picking raycasts
 * from the main camera and walks up from the hit collider to its SceneAssetContainer; hits without
 * one are ignored. Selection, deletion and rotation changes are added as commands to CommandStack.
 */
using UnityEngine;
using EvteLio.TXEditor.Commands;

namespace EvteLio.TXEditor.Viewport
{

	public class SceneSelectorTool : IViewportTool
    {
        public void Update() { }

        public void OnSelect() { }

        public void OnDeselect() { }

        public void OnClick(int mouseButton)
        {
            // Only touch ID -1, which NGUI uses for the left mouse button, selects.
            if(mouseButton == -1)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if(Physics.Raycast(ray, out hit))
                {
                    SceneAssetContainer container = NGUITools.FindInParents<SceneAssetContainer>(hit.collider.gameObject);
                    if (container == null)
						return;
					SceneAsset sceneAsset = container.SceneAsset;

					SelectSceneAsset command = new SelectSceneAsset(sceneAsset);
					// Left Shift keeps the existing selection and adds the clicked asset to it.
					if(Input.GetKey(KeyCode.LeftShift))
					{
						command.KeepSelections = true;
						command.CommandName = "Object added to selection";
					}
					else
					{
						command.CommandName = "Object selected";	
					}
					                    
				    CommandStack.Instance.AddCommand(command);
                }
                else if(SelectionManager.Instance.SelectionCount > 0)
				{
					SelectSceneAsset command = new SelectSceneAsset(null);
					command.CommandName = "Selection cleared";	
					CommandStack.Instance.AddCommand(command);
				}
            }
        }

        public void OnKey(KeyCode keyCode)
        {
			// Delete and Backspace delete the whole selection, and the arrows rotate it by -90
			// (left) or +90 (right) degrees; each applies only when something is selected.
			if(keyCode == KeyCode.Delete || keyCode == KeyCode.Backspace)
			{
				if(SelectionManager.Instance.SelectionCount > 0)
				{
					CommandStack.Instance.AddCommand(
						new DeleteSceneAssets(SelectionManager.Instance.GetSelectedSceneAssets())
					);
				}
			}
			else if((int) keyCode == (int) KeyCode.LeftArrow)
			{	
				if(SelectionManager.Instance.SelectionCount > 0)
				{
					CommandStack.Instance.AddCommand(
						new RotateSelection(-90.0f)	
					);
				}
			}
			else if((int) keyCode == (int) KeyCode.RightArrow)
			{
				if(SelectionManager.Instance.SelectionCount > 0)
				{
					CommandStack.Instance.AddCommand(
						new RotateSelection(90.0f)	
					);
				}
			}
        }

        public void OnDragStart(int mouseButton)
        {
            if (mouseButton == -1)
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit))
                {
                    SceneAssetContainer container = NGUITools.FindInParents<SceneAssetContainer>(hit.collider.gameObject);
                    if (container == null)
                        return;
                    SceneAsset sceneAsset = container.SceneAsset;
					if(Input.GetKey(KeyCode.LeftShift))
					{
						// Shift duplicates the asset; with Left Control held as well, the
						// duplicate is linked to the original's components.
						SceneAsset duplicate = sceneAsset.Clone();
						// Handle shift & ctrl combination
						if(Input.GetKey(KeyCode.LeftControl))
						{
							duplicate.LinkToComponents(sceneAsset);
						}
						sceneAsset = duplicate;
						PlaceSceneAssetTool.Instance.SetCurrentAsset(sceneAsset);
						// Set after SetCurrentAsset, because switching to the place tool sets this
						// flag in OnSelect. Forcing false makes the clone count as new: dropped in
						// the viewport it adds a PlaceSceneAsset command, and dropped outside it
						// is destroyed.
						PlaceSceneAssetTool.Instance.isAlreadyInScene = false;
					}
					else
					{
						// Without Shift the existing asset itself is moved.
						PlaceSceneAssetTool.Instance.SetCurrentAsset(sceneAsset);
					}
                }
            }
        }

        public void OnDragEnd(bool isInViewport) { }

        public void OnDoubleClick(int mouseButton) { }
		
		public string InfoText {
			get {
				return "Click to select. Drag to move. Shift-drag to duplicate. Shift+Ctrl to duplicate linked.";
			}
		}

    }

}
