/*
 * Rotates each asset in the selection snapshot taken when the command is built about its y axis by
 * a fixed number of degrees. Undo applies the negated angle and restores the snapshot.
 */
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class RotateSelection : ICommand, IRedoableCommand, IUndoableCommand
		{
			private SceneState sceneState;
			float rotation;


			public RotateSelection(float rotation)
			{
                CommandName = "Rotate object(s)";
				this.rotation = rotation;
                sceneState = SceneState.Create();    
			}

			public void Execute()
			{
				Redo();
			}

			public void Undo()
			{
				rotateBy(-rotation);
                sceneState.Restore();
			}

			public void Redo()
			{
				rotateBy(rotation);
			}

			private void rotateBy(float rotation)
			{
				foreach (SceneAsset sceneAsset in sceneState.SelectedSceneAssets)
				{
					Vector3 rot = sceneAsset.Rotation.eulerAngles;
					// Only the y Euler angle changes; for example, a rotation of 90 turns an asset
					// at y 45 to y 135.
					rot.y += rotation;
					sceneAsset.Rotation = Quaternion.Euler(rot);
				}	
			}

			public string CommandName
			{
				get;
				set;
			}
		}
	}
}
