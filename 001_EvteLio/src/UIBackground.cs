using UnityEngine;
using EvteLio.Helpers;
using EvteLio.TXEditor;
using static EvteLio.TXEditor.Events;

/// <summary>
/// Background UI manager.
/// <para>Manages Background objects.</para>
/// </summary>
public class UIBackground : MonoBehaviour
{
	/// <summary>
	/// Gets a value indicating whether this <see cref="UIBackground"/> has assets panel.
	/// </summary>
	/// <value><c>true</c> if has assets panel; otherwise, <c>false</c>.</value>
	public bool ShowAssetsPanel = true;
	/// <summary>
	/// Gets a value indicating whether this <see cref="UIBackground"/> has inspector panel.
	/// </summary>
	/// <value><c>true</c> if has inspector panel; otherwise, <c>false</c>.</value>
	public bool ShowInspectorPanel;

	/// <summary>
	/// Width of the actual inspector and assets panel.
	/// Background should be resized accordingly.
	/// </summary>
	public float panelWidth = 300.0f;
	/// <summary>
	/// The height of the top pane.
	/// </summary>
	public float topPaneHeight = 35.0f;
	/// <summary>
	/// The height of the bottom pane.
	/// </summary>
	public float bottomPaneHeight = 25.0f;
	/// <summary>
	/// Label for file information
	/// </summary>
	public UILabel FileInfoText;

	/// <summary>
	/// Frame pieces are looked up by name under "BackgroundFrame" in Init and resized on every
	/// Rearrange.
	/// </summary>
	UITiledSprite frameTopPane;
	UITiledSprite frameBottomPane;
	UITiledSprite framePanel;

	UISlicedSprite frameTL;
	UISlicedSprite frameTR;
	UISlicedSprite frameBL;
	UISlicedSprite frameBR;
	
	UISlicedSprite infobar;
	UISlicedSprite fileInfoBar;
	
	private Transform inspectorPanel;
	private UISlicedSprite inspectorPanelFrame;

	private Transform assetsPanel;
	private UISlicedSprite assetsPanelFrame;

	private Transform PanelsAnchor;
	private UITransform bottomAnchor;

	private Transform logo;

	private BoxCollider viewportColliderCollider;
	private ViewportCollider viewportCollider;

	

	/// <summary>
	/// Gets the instance.
	/// </summary>
	/// <value>The instance.</value>
	public static UIBackground Instance { get; private set;}

	public NoParams OnRearrange = delegate {};

	/// <summary>
	/// Instance is set in Awake so that other components can reach it from their Start, which runs
	/// after every Awake.
	/// </summary>
	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// UI Start handler.
	/// </summary>
	void Start ()
	{
		// Register for resize event
		UIFrameworkManager.Instance.OnRearrange += Rearrange;

		// Fetch references to all panel elements 
		// which are used during run-time
		Init();

		// Force a rearrangement to get all elements 
		// in their expected positions
		Rearrange();
	}

	/// <summary>
	/// Do initial initialization of background.
	/// </summary>
	public void Init()
	{
		// Every lookup here depends on the child names in the scene hierarchy. Renaming a child
		// makes the lookup fail and the following GetComponent throw.
		Transform backFrame = TransformHelper.FindChildRecursively(transform, "BackgroundFrame");

		frameTopPane = TransformHelper.FindChildRecursively(backFrame, "TopPane").GetComponent<UITiledSprite>();
		frameBottomPane = TransformHelper.FindChildRecursively(backFrame, "BottomPane").GetComponent<UITiledSprite>();
		framePanel = TransformHelper.FindChildRecursively(backFrame, "PanelBack").GetComponent<UITiledSprite>();

		frameTL = TransformHelper.FindChildRecursively(backFrame, "TL").GetComponent<UISlicedSprite>();
		frameTR = TransformHelper.FindChildRecursively(backFrame, "TR").GetComponent<UISlicedSprite>();
		frameBL = TransformHelper.FindChildRecursively(backFrame, "BL").GetComponent<UISlicedSprite>();
		frameBR = TransformHelper.FindChildRecursively(backFrame, "BR").GetComponent<UISlicedSprite>();

		infobar = TransformHelper.FindChildRecursively(backFrame, "Infobar").GetComponent<UISlicedSprite>();
		fileInfoBar = TransformHelper.FindChildRecursively(backFrame, "FileInfo").GetComponent<UISlicedSprite>();
		logo = TransformHelper.FindChildRecursively(backFrame, "Logo");

		Transform normalUI = TransformHelper.FindChildRecursively(transform, "Normal UI");

		PanelsAnchor = TransformHelper.FindChildRecursively(normalUI, "PanelsAnchor");

		inspectorPanel = TransformHelper.FindChildRecursively(normalUI, "Inspector Panel");
		inspectorPanelFrame = inspectorPanel.FindChild("frame").GetComponent<UISlicedSprite>();

		assetsPanel = TransformHelper.FindChildRecursively(normalUI, "Assets Panel");
		assetsPanelFrame = assetsPanel.FindChild("frame").GetComponent<UISlicedSprite>();

		bottomAnchor = TransformHelper.FindChildRecursively(normalUI, "BottomAnchor").GetComponent<UITransform>();

		// This lookup uses a path relative to this transform rather than a name under backFrame,
		// so it depends on the "TopLeft" parent staying in place.
		viewportCollider = TransformHelper.FindChildRecursively(transform, "TopLeft/BackgroundFrame/ViewportCollider").GetComponent<ViewportCollider>();
		viewportColliderCollider = viewportCollider.collider as BoxCollider;
	}

	/// <summary>
	/// Rearrange all backgorund elements according to new screen size.
	/// </summary>
	public void Rearrange()
	{
		Rearrange(UIFrameworkManager.Instance.ScreenSize);
	}

	/// <summary>
	/// Rearrange all backgorund elements according to new screen size.
	/// </summary>
	public void Rearrange(Vector2 screenSize)
	{
		// Only x is recomputed. With both panels hidden, the panel column shrinks to a 40 pixel
		// strip at the right edge.
		Vector3 panelAnchorPosition = PanelsAnchor.localPosition;
		panelAnchorPosition.x = screenSize.x - 40.0f;

		if (ShowInspectorPanel)
		{
			NGUITools.SetActive(inspectorPanel.gameObject, true);
			
			if (ShowAssetsPanel)
			{
				NGUITools.SetActive(assetsPanel.gameObject, true);
				
				// With both panels shown they sit side by side. For example, with panelWidth 300
				// and a screen 1280 wide, the anchor x is 1280 - 600 - 5 = 675, and the inspector
				// is offset one panel width plus 4 to the right of the assets panel.
				panelAnchorPosition.x = screenSize.x - panelWidth * 2.0f - 5.0f;
				inspectorPanel.localPosition = new Vector3(panelWidth + 4.0f, -topPaneHeight, 0); 
				
				// Frame height covers everything below the top pane. For example, at 720 high with
				// topPaneHeight 35 it is 720 - 35 - 1 = 684.
				assetsPanelFrame.transform.localScale = new Vector3(panelWidth, screenSize.y - topPaneHeight - 1.0f, 1);
			}
			else
			{
				NGUITools.SetActive(assetsPanel.gameObject, false);

				// With a single panel the anchor x is screen width minus panelWidth minus 3, so
				// 1280 - 300 - 3 = 977.
				panelAnchorPosition.x = screenSize.x - panelWidth - 3.0f;
				inspectorPanel.localPosition = new Vector3(2.0f, -topPaneHeight, 0); 
			}
			
			inspectorPanelFrame.transform.localScale = new Vector3(panelWidth, screenSize.y - topPaneHeight - 1.0f, 1);
		}
		else if (ShowAssetsPanel)
		{
			NGUITools.SetActive(inspectorPanel.gameObject, false);
			NGUITools.SetActive(assetsPanel.gameObject, true);
			
			panelAnchorPosition.x = screenSize.x - panelWidth - 3.0f;
			assetsPanel.localPosition = new Vector3(2.0f, -topPaneHeight, 0);
			
			assetsPanelFrame.transform.localScale = new Vector3(panelWidth, screenSize.y - topPaneHeight - 1.0f, 1);
		}
		else
		{
			NGUITools.SetActive(inspectorPanel.gameObject, false);
			NGUITools.SetActive(assetsPanel.gameObject, false);
		}

		// Everything below depends on panelAnchorPosition.x, so it must run after the panel branch
		// above has set it.
		frameTL.transform.localPosition = new Vector3(0, -topPaneHeight, 0);
		// The left corner pieces stop 100 pixels before the anchor, and TR and BR fill that last
		// 100 pixel column. If the anchor x drops under 100, the width goes negative.
		frameTL.transform.localScale = new Vector3(panelAnchorPosition.x - 100, screenSize.y - 100 - topPaneHeight - bottomPaneHeight, 1);
		
		frameTR.transform.localPosition = new Vector3(panelAnchorPosition.x-100, -topPaneHeight, 0);
		frameTR.transform.localScale = new Vector3(100, screenSize.y - 100 - topPaneHeight - bottomPaneHeight, 1);
		
		// The top pane is drawn 300 wider than the screen so it still covers the screen edge while
		// a resize is pending.
		frameTopPane.transform.localScale = new Vector3(screenSize.x + 300, topPaneHeight, 1);
		
		framePanel.transform.localPosition = new Vector3(panelAnchorPosition.x, -topPaneHeight, 0);
		// The panel background spans from the anchor to the right screen edge. Its height excludes
		// both the top and bottom panes.
		framePanel.transform.localScale = new Vector3(screenSize.x - panelAnchorPosition.x, screenSize.y - topPaneHeight - bottomPaneHeight, 1);
		
		// UI y grows upward from the top-left anchor, so rows near the bottom use negative
		// positions measured from -screenSize.y.
		frameBL.transform.localPosition = new Vector3(0, bottomPaneHeight + 100 - screenSize.y, 0);
		frameBL.transform.localScale = new Vector3(panelAnchorPosition.x - 100, 100, 1);
		
		frameBR.transform.localPosition = new Vector3(panelAnchorPosition.x - 100, bottomPaneHeight + 100 - screenSize.y, 0);
		
		frameBottomPane.transform.localPosition = new Vector3(0, bottomPaneHeight - screenSize.y, 0);
		frameBottomPane.transform.localScale = new Vector3(screenSize.x + 300, bottomPaneHeight + 300, 1);
		
		infobar.transform.localPosition = new Vector3(2, bottomPaneHeight - screenSize.y, 0);
		// The infobar leaves 233 pixels before the anchor for the file info bar and logo, which
		// are placed 230 and 193 before it.
		infobar.transform.localScale = new Vector3(panelAnchorPosition.x-233, bottomPaneHeight - 1, 1);
		
		fileInfoBar.transform.localPosition = new Vector3(panelAnchorPosition.x-230, bottomPaneHeight - screenSize.y, 0); 
		FileInfoText.transform.localPosition = new Vector3(panelAnchorPosition.x-225, 23, 0); 
		
		logo.localPosition = new Vector3(panelAnchorPosition.x - 193, bottomPaneHeight + 50 - screenSize.y, 0);

		// The anchor is written back only after every element has been sized from the local copy.
		PanelsAnchor.localPosition = panelAnchorPosition;
		bottomAnchor.PositionY = -screenSize.y;

		// The collider covers the viewport left of the panels, between the top and bottom panes.
		// Its center is shifted by half its size because the box extends right and down from the
		// top-left frame origin.
		viewportColliderCollider.size = new Vector3(panelAnchorPosition.x - 3, screenSize.y - bottomPaneHeight - topPaneHeight + 2.0f, 0);
		viewportColliderCollider.center = new Vector3(viewportColliderCollider.size.x / 2.0f + 2, -viewportColliderCollider.size.y / 2.0f - topPaneHeight, 0);
		// Bounds are refreshed after the box changes, so the viewport collider uses the new size.
		viewportCollider.UpdateBounds();
		
		// Kinda camera viewport clipping in conjunction with viewport collider ...
		Camera.main.pixelRect = new Rect(2, topPaneHeight - 10.0f, viewportColliderCollider.size.x, viewportColliderCollider.size.y);
		// The selection camera is a child named "SelectionCam" under the main camera. It gets the
		// same pixel rect so that picking lines up with the rendered viewport.
		Camera uiCam = TransformHelper.FindChildRecursively(Camera.main.transform, "SelectionCam").camera;
		uiCam.pixelRect = new Rect(2, topPaneHeight - 10.0f, viewportColliderCollider.size.x, viewportColliderCollider.size.y);
	}

	/// <summary>
	/// Clearing Instance keeps callers from reaching a destroyed component through the static
	/// reference.
	/// </summary>
	protected void OnDestroy()
	{
		Instance = null;
	}
}
