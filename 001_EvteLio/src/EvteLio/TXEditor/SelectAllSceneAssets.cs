/*
 * Selects every asset held by a SceneAssetContainer under the scene container and switches to the
 * selector tool. The scene-state snapshot is taken when the command is built, so Undo restores the
 * state from before the command.
 */
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class SelectAllSceneAssets : ICommand, IRedoableCommand, IUndoableCommand
		{
			SceneState sceneState;

			public SelectAllSceneAssets()
			{
                CommandName = "Select all objects";
                sceneState = SceneState.Create();
			}

			public void Execute()
			{
				Redo();
			}

			public void Undo()
			{
                sceneState.Restore();
			}

			public void Redo()
			{
				// GetComponentsInChildren also finds containers nested below other containers.
				SceneAssetContainer[] containers = SceneManager.Instance.SceneContainer.GetComponentsInChildren<SceneAssetContainer>();
				SceneAsset[] assets = new SceneAsset[containers.Length];
				for(int i = 0; i < assets.Length; i++)
				{
					assets[i] = containers[i].SceneAsset;
				}
				SelectionManager.Instance.SelectSceneAssets(assets, false);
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
