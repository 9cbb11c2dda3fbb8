/*
 * Receives toolbar button callbacks and keeps the toggle buttons in step with the UI state. Start
 * subscribes UIChanged to panel rearrangement and to view-mode changes. Whenever either changes,
 * the assets, inspector and perspective buttons show the current state.
 */
using EvteLio.TXEditor.Commands;
using UnityEngine;
using EvteLio.TXEditor;

public class ToolGUIHandler : MonoBehaviour 
{

	
	public ToggleButton SelectorToolButton;
	public ToggleButton ShowInspectorButton;
	public ToggleButton ShowAssetsButton;
	public ToggleButton PerspectiveViewButton;
	
	
	private void Start()
	{
		UIBackground.Instance.OnRearrange += UIChanged;
		ViewportManager.Instance.OnPerspectiveViewChanged += UIChanged;
	}
	
	public void OnDeleteClick(object sender)
	{
		if (SelectionManager.Instance.SelectionCount <= 0) 
			return;
		
		if(SelectionManager.Instance.SelectionCount <= 0)
			return;
		
		// Deleting from the toolbar works only while the Selector tool is active, not during
		// placement.
		if(ViewportToolManager.Instance.CurrentViewportTool != ViewportToolManager.Tools.Selector)
			return;
		
		CommandStack.Instance.AddCommand(
			new DeleteSceneAssets(SelectionManager.Instance.GetSelectedSceneAssets())
		);
	}
	
	public void OnShowInspectorClick(object sender)
	{
		Debug.LogWarning("Inspector is disabled");
	}
	
	public void OnShowAssetsClick(object sender)
	{
		UIBackground.Instance.ShowAssetsPanel = !UIBackground.Instance.ShowAssetsPanel;
		UIBackground.Instance.Rearrange();
	}

	public void OnSelectInInspector(object sender)
	{
	
	}
	
	public void OnPerspectiveClick(object sender)
	{
		ViewportManager.Instance.SetViewMode(!ViewportManager.Instance.IsPerspectiveView);
	}
	
	private void UIChanged()
	{
		ShowAssetsButton.IsDown = UIBackground.Instance.ShowAssetsPanel;
		ShowInspectorButton.IsDown = UIBackground.Instance.ShowInspectorPanel;
		// The perspective button shows as pressed in orthographic mode.
		PerspectiveViewButton.IsDown = !ViewportManager.Instance.IsPerspectiveView;
	}
}
