using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		/// <summary>
		/// Groups the selection, or ungroups a single selected group, based on the selection
		/// captured when the command is built. The first run makes the group (or the parts); an
		/// undo or redo puts the same assets back, so the other commands on the stack still find
		/// them.
		/// </summary>
		public class GroupSelection : ICommand, IRedoableCommand, IUndoableCommand
		{
			SceneState sceneState;
			SceneAsset newGroup;
			SceneAsset[] parts;
			bool isUngroup;

			public GroupSelection(bool isUngroup)
			{
				this.isUngroup = isUngroup;
                if (!isUngroup)
                {
                    CommandName = "Group selection";
                    
                }
                else 
                {
                    CommandName = "Ungroup selection";
                }
                sceneState = SceneState.Create();
                if (!isUngroup) parts = sceneState.SelectedSceneAssets;
                else if (sceneState.SelectedSceneAssets.Length == 1) newGroup = sceneState.SelectedSceneAssets[0];
			}

			public void Execute()
			{
				Redo();
			}

			public void Redo()
			{
                if (!isUngroup)
                {
                    Group();
                }
                else if (newGroup != null)
                {
                    Ungroup();
                }
                else
                {
                    Debug.LogWarning("Can only ungroup one object at a time. Ungrouping canceled!");
                }
			}

			public void Undo()
			{
                if (!isUngroup)
                {
                    Ungroup();
                    SelectionManager.Instance.SelectSceneAssets(sceneState.SelectedSceneAssets, false);
                }
                else if (parts != null)
                {
                    Group();
                }
                sceneState.Restore();
			}

			private void Group()
			{
                if (newGroup == null) newGroup = SceneAssetTools.GroupAssets(parts);
                else
                {
                    foreach (SceneAsset part in parts) part.RemoveFromScene();
                    newGroup.PutToScene();
                }
				SelectionManager.Instance.SelectSceneAsset(newGroup, false);
				ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.Selector);
			}

			private void Ungroup()
			{
				// a selected asset that is no group stays as it is (no parts)
				if (parts == null) parts = SceneAssetTools.UngroupAsset(newGroup);
				else
				{
					newGroup.RemoveFromScene();
					foreach (SceneAsset part in parts) part.PutToScene();
				}
				SelectionManager.Instance.RemoveAllSceneAssetsFromSelection();
				ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.Selector);
			}

			public string CommandName
			{
				get;
				set;
			}
		}
	}
}
