/*
 * Undoable placement of a scene asset. The constructor records the asset's offset, its rotation
 * and a scene-state snapshot. Redo puts the asset in the scene, reapplies the recorded transform,
 * selects the asset and switches to the selector tool. Undo removes the asset and restores the
 * snapshot.
 */
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class PlaceSceneAsset : ICommand, IRedoableCommand, IUndoableCommand
		{
			SceneAsset sceneAsset;
			SceneState sceneState;
			Vector3 position;
			Quaternion rotation;

			public PlaceSceneAsset(SceneAsset sceneAsset)
			{
				this.sceneAsset = sceneAsset;
				CommandName = "Place object";
				position = sceneAsset.Offset;
				rotation = sceneAsset.Rotation;
				sceneState = SceneState.Create();
			}

			public void Execute()
			{
				Redo();
			}

			public void Undo()
			{
                sceneAsset.RemoveFromScene();
				sceneState.Restore();                
			}

			public void Redo()
			{
                sceneAsset.PutToScene();
				sceneAsset.Offset = position;
				sceneAsset.Rotation = rotation;
				SelectionManager.Instance.SelectSceneAsset(sceneAsset, false);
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
