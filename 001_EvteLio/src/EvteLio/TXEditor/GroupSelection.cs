using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		/// <summary>
		/// Groups the selection, or ungroups a single selected group, based on the selection
		/// captured when the command is built.
		/// </summary>
		public class GroupSelection : ICommand, IRedoableCommand, IUndoableCommand
		{
			SceneState sceneState;
			SceneAsset newGroup;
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
                else if (sceneState.SelectedSceneAssets.Length == 1)
                {
                    Ungroup(sceneState.SelectedSceneAssets[0]);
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
                    Ungroup(newGroup);
                    SelectionManager.Instance.SelectSceneAssets(sceneState.SelectedSceneAssets, false);
                }
                else
                {
                    Group();
                }
                sceneState.Restore();
			}

			private void Group()
			{
                // A redo creates a new group object and replaces the one kept from the previous
                // run.
                newGroup = SceneAssetTools.GroupAssets(sceneState.SelectedSceneAssets);
				SelectionManager.Instance.SelectSceneAsset(newGroup, false);
				ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.Selector);
			}

			private void Ungroup(SceneAsset selected)
			{
				
				SceneAssetTools.UngroupAsset(selected);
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
