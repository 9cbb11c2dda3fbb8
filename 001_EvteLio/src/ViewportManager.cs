/*
 * Controls the editor camera rig and passes viewport input on to ViewportToolManager. Container is
 * the pivot: its rotation gives the view angle and its position, clamped to PanRect, gives the
 * pan. The main camera sits above it at height Zoom, and the grid lines follow the pan, snapped to
 * 20 units. Mouse picking and panning intersect rays with a ground plane at y = 0. Zoom, Rotation
 * and Position are setters that clamp and apply immediately; Start reads the initial values from
 * the scene and SetViewMode reapplies them.
 */
using EvteLio.TXEditor.Viewport;
using UnityEngine;
using EvteLio.TXEditor;
using EvteLio.Helpers;

public class ViewportManager : MonoBehaviour 
{
	
	// SINGLETON
	public static ViewportManager Instance { get; private set; }

	// Inspector
	public Camera ViewportCamera;
	public Camera SelectionCamera;
	public Transform Container;
	public Transform GridLines;

	// Other
	private Camera cam;
	/// <summary>
	/// Mode flag read by the Rotation setter, so it must be set before Rotation is reapplied.
	/// </summary>
	public bool IsPerspectiveView { get; private set; }

	// Zoom
	public float ZoomSpeed = 2000.0f;
	public float MaxZoomDistance = 1000.0f;
	public float MinZoomDistance = 10.0f;
	// Position
	public Rect PanRect;
	public float PanSensitivity = 0.2f;
	private float _zoom;

	// Rotation
    public float RotationSensitivity = 0.5f;
    public float MaxVerticalRotation = -60.0f;
	private Vector2 _rotation;
	
	/// <summary>
	/// Ground plane at y = 0 with an upward normal, used by PanBy and GetMousePosition.
	/// </summary>
	private Plane ground = new Plane(Vector3.up, Vector3.zero);
	
	public EvteLio.TXEditor.Events.NoParams OnPerspectiveViewChanged = delegate {};
	
	public bool IsMouseInViewport { get; private set; }
	
	// ======================================================================
	// Awake
	// ----------------------------------------------------------------------
	private void Awake()
	{
		Instance = this;	
	}

	// ======================================================================
	// Initialization
	// ----------------------------------------------------------------------
	private void Start () 
	{
		cam = Camera.main;
		// Initial zoom and rotation are read from the scene; SetViewMode then reapplies them
		// through the setters' clamps.
		Zoom = cam.transform.localPosition.y;
		Rotation = Container.localRotation.eulerAngles;
		SetViewMode(true);
	}
	
	public float Zoom
	{
		get 
		{
			return _zoom;
		}
		set 
		{
			// Clamped to [MinZoomDistance, MaxZoomDistance], so 5 becomes 10 with the defaults.
			// The same value drives the camera height and both orthographic sizes, so the two
			// modes zoom together.
			_zoom = Mathf.Max(value, MinZoomDistance);
			_zoom = Mathf.Min(_zoom, MaxZoomDistance);
			cam.transform.localPosition = new Vector3(0,_zoom,0);
			ViewportCamera.orthographicSize = _zoom;
			SelectionCamera.orthographicSize = _zoom;
		}
	}
	
	public Vector2 Rotation
	{
		get 
		{
			return _rotation;
		}
		set 
		{
			// Orthographic mode ignores the value and resets both angles to 0.
			if(IsPerspectiveView)
			{
				_rotation.x = AngleHelper.CenterDegrees(value.x);
				_rotation.y = value.y;
			}
			else
			{
				_rotation.x = 0.0f;
				_rotation.y = 0.0f;
			}
						
			// Pitch is kept in [MaxVerticalRotation, 0], so -75 becomes -60 with the default.
			if(_rotation.x > 0.0f)
			{
				_rotation.x = 0.0f;
			}
			
			if(_rotation.x < MaxVerticalRotation)
			{
				_rotation.x = MaxVerticalRotation;
			}
			
			Container.localRotation = Quaternion.Euler(_rotation.x, _rotation.y, 0);
		}
	}

	// ======================================================================
	// ControlActions
	// ----------------------------------------------------------------------
	public void ZoomBy(float delta)
	{
		// The step is proportional to distance: at Zoom 100, delta 0.001 gives 0.001*2000*(100/20)
		// = 10, so Zoom becomes 90.
		Zoom = Zoom - (delta * ZoomSpeed * (Zoom / 20));
	}
	
	public void PanBy(Vector2 delta)
	{
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		float dist = 100.0f;

		Vector3 pos = Container.localPosition;

		// Moves the pivot by the ground distance between the point under the cursor and the point
		// under cursor plus delta.
		if(ground.Raycast(ray, out dist))
		{
			Vector3 start = ray.GetPoint(dist);
			ray = cam.ScreenPointToRay(Input.mousePosition + new Vector3(delta.x, delta.y, 0.0f));
			if(ground.Raycast(ray, out dist))
			{
				Vector3 end = ray.GetPoint(dist);
				pos += (end - start);
			}
			else
			{
				Debug.Log("no hit before!!");
			}
		}
		else
		{
			// If the cursor ray misses the ground, the pivot is instead translated along its own
			// axes by a zoom-scaled delta, then flattened to y = 0.
			Debug.LogWarning("Please adjust the MaxVerticalRotation to prevent using the alternative panning system");
			delta *= PanSensitivity * (Zoom/650);
			Container.Translate(delta.x, 0.0f, delta.y, Space.Self);
			pos = Container.localPosition;
			pos.y = 0.0f;
		}
		
		Position = pos;
	}
	
	public Vector3 Position
	{
		get 
		{
			return Container.localPosition;
		}
		set 
		{
			// PanRect's x range limits world x and its y range limits world z.
			if(value.x < PanRect.xMin) value.x = PanRect.xMin;
			if(value.x > PanRect.xMax) value.x = PanRect.xMax;
			if(value.z < PanRect.yMin) value.z = PanRect.yMin;
			if(value.z > PanRect.yMax) value.z = PanRect.yMax;
			Container.localPosition = value;
			// The grid snaps to 20 units so its pattern stays fixed in the world while the view
			// pans: x = 47 gives 40, and x = -5 gives -20.
			value.x = Mathf.Floor(value.x / 20.0f) * 20.0f;
			value.z = Mathf.Floor(value.z / 20.0f) * 20.0f;
			GridLines.localPosition = value;
		}
	}

	public void RotateBy(Vector2 delta)
	{
		Rotation = Rotation + delta * RotationSensitivity;
	}

	public void SetViewMode(bool perspective)
	{
		IsPerspectiveView = perspective;
		ViewportCamera.isOrthoGraphic = !perspective;
		SelectionCamera.isOrthoGraphic = !perspective;
		
		// Reassigning reapplies the new mode's rotation rules and the orthographic sizes.
		Rotation = _rotation;
		Zoom = _zoom;
		
		OnPerspectiveViewChanged();
	}
	
	public void SetMouseInViewport(bool value)
	{
		IsMouseInViewport = value;
		if (!IsMouseInViewport) 
		{
			// Moves the carried selection far above the scene so it is out of sight while the
			// mouse is outside; ViewportToolManager also stops tool updates then.
			SelectionManager.Instance.SelectionContainer.transform.position = new Vector3(0.0f, 10000.0f, 0.0f);
		}
	}
	
	public Vector3 GetMousePosition(Vector2 snapping)
	{
		Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		float dist = 1000.0f;
		if(ground.Raycast(ray, out dist))
		{
			Vector3 pos = ray.GetPoint(dist);
			// Snaps to cell centers: with a snapping of 2, x = 3.4 gives Floor(1.7)*2+1 = 3.
			pos.x = Mathf.Floor(pos.x / snapping.x) * snapping.x + (snapping.x / 2);
			pos.z = Mathf.Floor(pos.z / snapping.y) * snapping.y + (snapping.y / 2);
			return pos;
		}
		
		// Returns zero when the ray misses the ground.
		return Vector3.zero;
	}

	public void OnClick(int mouseButton)
	{
		ViewportToolManager.Instance.OnClick(mouseButton);
	}

	public void OnKey(KeyCode key)
	{
		ViewportToolManager.Instance.OnKey(key);
	}
	
	public void OnDoubleClick(int mouseButton)
	{
		ViewportToolManager.Instance.OnDoubleClick(mouseButton);
	}
	
	public void OnDragStart(int mouseButton)
	{
		ViewportToolManager.Instance.OnDragStart(mouseButton);
	}
	
	public void OnDragEnd()
	{
		// Passing IsMouseInViewport lets the tool decide whether to commit or cancel a drop.
		ViewportToolManager.Instance.OnDragEnd(IsMouseInViewport);
	}

	protected void OnDestroy()
    {
        Instance = null;
    }
}
