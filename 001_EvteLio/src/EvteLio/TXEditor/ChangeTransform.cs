/*
 * Undoable move or rotation of a scene asset, built after the asset has been moved. The caller
 * passes the earlier offset and rotation, and the constructor reads the current ones as the new
 * values, along with a scene-state snapshot. Redo applies the new values, selects the asset and
 * switches to the selector tool. Undo restores the old values and the snapshot.
 */
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class ChangeTransform : ICommand, IRedoableCommand, IUndoableCommand
		{
			private SceneAsset sceneAsset;
			private SceneState sceneState;

			private Vector3 position;
			private Quaternion rotation;
			private Vector3 newPosition;
			private Quaternion newRotation;

			public ChangeTransform(SceneAsset asset, Vector3 originalPosition, Quaternion originalRotation)
			{
				this.sceneAsset = asset;
				CommandName = "Move/rotate object " + asset.Asset.Name;
				this.position = originalPosition;
				this.rotation = originalRotation;
				newPosition = this.sceneAsset.Offset;
				newRotation = this.sceneAsset.Rotation;

				sceneState = SceneState.Create();
			}

			public void Execute()
			{
				Redo();
			}

			public void Undo()
			{
				sceneAsset.Offset = position;
				sceneAsset.Rotation = rotation;
				sceneState.Restore();
			}

			public void Redo()
			{
				sceneAsset.Offset = newPosition;
				sceneAsset.Rotation = newRotation;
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
