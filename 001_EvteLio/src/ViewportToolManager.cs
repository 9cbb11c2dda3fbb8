/*
 * Owns one selector tool and one placement tool, switches the active one and forwards viewport
 * input to it. A switch deselects the old tool and selects the new one. It then raises
 * OnToolChanged with both tool values and updates the info text. Start selects the Selector tool.
 * Tools.None leaves no active tool, and every forwarded call then does nothing.
 */
using System.Linq;
using UnityEngine;
using EvteLio.TXEditor;
using EvteLio.TXEditor.Viewport;

public class ViewportToolManager : MonoBehaviour 
{
	// SINGLETON
	public static ViewportToolManager Instance { get; private set; }
	public delegate void ViewportToolEvent(Tools from, Tools to);
	public ViewportToolEvent OnToolChanged = delegate{};
	
	// Enums
	public enum Tools
	{
        None = 0,
        Selector,
		PlaceSceneObject
    }
	
	// Other
	public Tools CurrentViewportTool { get; private set; }
	private SceneSelectorTool sceneSelectorTool = new SceneSelectorTool();
	/// <summary>
	/// Creating this field also sets PlaceSceneAssetTool.Instance, which SceneSelectorTool uses to
	/// start placement.
	/// </summary>
	private PlaceSceneAssetTool placeSectionTool = new PlaceSceneAssetTool();
	private IViewportTool currentTool;

	private void Awake()
	{
		Instance = this;	
	}
	
	private void Start()
	{
		SetViewportTool(Tools.Selector);
	}
	
	public void SetViewportTool(Tools tool, bool forceToolUpdate)
	{
		// Skips the switch when the tool is unchanged, unless forced.
		if(!forceToolUpdate && CurrentViewportTool == tool)
			return;
		
		SetViewportTool(tool);
	}
	
	/// <summary>
	/// Always switches, even to the same tool, so that tool is deselected and selected again.
	/// </summary>
	public void SetViewportTool(Tools tool)
	{
		if(currentTool != null)
		{
			currentTool.OnDeselect();
		}
		
		Tools lastTool = CurrentViewportTool;
		CurrentViewportTool = tool;
		
		switch(CurrentViewportTool)
		{
			case Tools.Selector :
			{
				currentTool = sceneSelectorTool;
				break;
			}
			case Tools.PlaceSceneObject :
			{
				currentTool = placeSectionTool;
				break;
			}
			default :
			{
				currentTool = null;
				break;
			}
		}
		
		if(currentTool != null)
		{
			currentTool.OnSelect();
		}
		
		// lastTool is None on the first call from Start, since that is the enum's default.
		OnToolChanged(lastTool, CurrentViewportTool);
		ToolsInfoText.Instance.SetText(currentTool != null ? currentTool.InfoText : string.Empty);
	}
	
	public IViewportTool GetCurrentTool()
	{
		return currentTool;
	}
	// ======================================================================
	// Update
	// ----------------------------------------------------------------------
	private void Update()
	{
		// The active tool is updated only while the mouse is in the viewport.
		if(currentTool != null && ViewportManager.Instance.IsMouseInViewport)
		{
			currentTool.Update();
		}
	}
	
	public void OnClick(int mouseButton)
	{
		if(currentTool != null)
		{
			currentTool.OnClick(mouseButton);
		}
	}
	
	public void OnKey(KeyCode key)
	{
		if(currentTool != null)
		{
			currentTool.OnKey(key);
		}
	}
	
	public void OnDragStart(int mouseButton)
	{
		if(currentTool != null)
		{
			currentTool.OnDragStart(mouseButton);
		}
	}
	
	public void OnDoubleClick(int mouseButton)
	{
		if(currentTool != null)
		{
			currentTool.OnDoubleClick(mouseButton);
		}
	}
	
	public void OnDragEnd(bool isMouseInViewport)
	{
		if(currentTool != null)
		{
			currentTool.OnDragEnd(isMouseInViewport);
		}
	}

	protected void OnDestroy()
    {
        Instance = null;
    }
}
