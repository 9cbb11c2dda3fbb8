/*
 * Removes a set of scene assets from the scene in an undoable way. Execute takes the scene-state
 * snapshot and each asset's component data, then deletes through Redo, which first drops the
 * assets from the selection. Undo puts each asset back, restores its component data and then
 * restores the snapshot.
 */
using System.Collections.Generic;
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class DeleteSceneAssets : ICommand, IRedoableCommand, IUndoableCommand
		{
			private SceneState sceneState;
			private SceneAsset[] assets;
			private Dictionary<string, Dictionary<string, object>>[] componentsStates;

			public DeleteSceneAssets(SceneAsset[] assets)
			{
				CommandName = "Delete objects";
				this.assets = assets;
			}

			public void Execute()
			{
				sceneState = SceneState.Create();
				componentsStates = new Dictionary<string, Dictionary<string, object>>[assets.Length];
				for (int i = 0; i < componentsStates.Length; i++)
				{
					// Component data is read at Execute time, so it reflects the assets just
					// before deletion.
					componentsStates[i] = assets[i].GetComponentsData();
				}
				Redo();
			}

			public void Undo()
			{
				for (int i = 0; i < assets.Length; i++)
				{
					assets[i].PutToScene();
					assets[i].SetComponentsData(componentsStates[i]);
				}
				sceneState.Restore();
			}

			public void Redo()
			{
				SelectionManager.Instance.RemoveSceneAssetsFromSelection(assets);
				foreach (SceneAsset asset in assets)
				{
					asset.RemoveFromScene();
				}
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
