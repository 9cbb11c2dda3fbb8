/*
 * Snapshots the current selection on creation and, on Restore, reselects those assets and switches
 * back to the Selector tool.
 */
namespace EvteLio.TXEditor
{
    public class SceneState
    {
		private SceneState()
		{
			SelectedSceneAssets = SelectionManager.Instance.GetSelectedSceneAssets();
		}

		/// <summary>
		/// The only way to build one, since the constructor is private.
		/// </summary>
		public static SceneState Create ()
		{
			return new SceneState();
		}

        public SceneAsset[] SelectedSceneAssets { get; private set; }

        public void Restore()
		{
			SelectionManager.Instance.SelectSceneAssets(SelectedSceneAssets, false);
			ViewportToolManager.Instance.SetViewportTool(ViewportToolManager.Tools.Selector);
		}
    }

}
