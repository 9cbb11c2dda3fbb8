/*
 * Selects one scene asset and switches to the selector tool; Undo restores the scene-state
 * snapshot taken when the command was built.
 */
using EvteLio.Commands;
using UnityEngine;

namespace EvteLio.TXEditor
{
	namespace Commands
	{
		public class SelectSceneAsset : ICommand, IRedoableCommand, IUndoableCommand
		{
			private SceneState sceneState;
			private SceneAsset newItem;
			/// <summary>
			/// Passed to SelectSceneAsset on each Redo, so it must be set before Execute.
			/// </summary>
			public bool KeepSelections;

			public SelectSceneAsset(SceneAsset newItem)
			{
				this.newItem = newItem;
				CommandName = "Select object";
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
                SelectionManager.Instance.SelectSceneAsset(newItem, KeepSelections);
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
