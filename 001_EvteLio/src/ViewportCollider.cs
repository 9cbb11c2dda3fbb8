/*
 * Turns NGUI events on the viewport's box collider into ViewportManager calls for presses, drags,
 * double clicks, scrolling and keys. isDragging separates a click from a drag: a press resets it
 * and any drag sets it. On release the manager then gets either a click or, for the left button,
 * the end of a drag. Each frame, Update also tells the manager whether the last touch lies inside
 * the collider's bounds. A static Instance is set in Awake and cleared in OnDestroy.
 */
using System;
using UnityEngine;
using EvteLio.TXEditor;
using EvteLio.TXEditor.Viewport;
using EvteLio.TXEditor.Commands;

public class ViewportCollider : MonoBehaviour 
{
	// SINGLETON
	public static ViewportCollider Instance { get; private set; }
	
	private ViewportManager manager;
	private bool isDragging = false;
	private Bounds bounds;
	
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
	private void Start() 
	{
		manager = ViewportManager.Instance;
		UpdateBounds();
	}
	
	// ======================================================================
	// UpdateBounds
	// ----------------------------------------------------------------------
	public void UpdateBounds()
	{
		BoxCollider box = collider as BoxCollider;
		// Bounds come from the collider's local center and size only, with no transform applied;
		// call this again when the collider is resized.
		bounds = new Bounds(box.center, box.size);
	}
	
	// ======================================================================
	// Update
	// ----------------------------------------------------------------------
	private void Update()
	{
		// The touch y is shifted down by the screen height before the test: on a 768-pixel screen,
		// y = 700 becomes -68.
		manager.SetMouseInViewport(bounds.Contains(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y - Screen.height, 0.0f)));
	}
	
	private void OnPress(bool isDown)
	{
		if(isDown)
		{
			isDragging = false;
		}
		else
		{
			if(!isDragging)
			{
				OnClickHandler();
			}
			else
			{
				// Only the left button (-1) ends a tool drag; right and middle drags only rotate
				// or pan.
				if(UICamera.currentTouchID == -1)
				{
					OnDragEnd();
				}
			}
		}
	}
	
	private void OnClickHandler()
	{
		if(!isDragging)
		{
			manager.OnClick(UICamera.currentTouchID);
		}
	}
	
	private void OnDoubleClick()
	{
		manager.OnDoubleClick(UICamera.currentTouchID);
	}
	
	private void OnDrag(Vector2 delta)
	{
		// Pan is tested first because Alt+Command on the left button would otherwise also match
		// the Alt rotate case.
		if (UICamera.currentTouchID == -3 || (UICamera.currentTouchID == -1 && Input.GetKey(KeyCode.LeftAlt) &&  Input.GetKey(KeyCode.LeftApple))) 
		{
			manager.PanBy(-delta);
		}
		else if (UICamera.currentTouchID == -2 || (UICamera.currentTouchID == -1 && Input.GetKey(KeyCode.LeftAlt))) 
		{
			// Vertical movement tilts the view (x) and horizontal movement turns it (y).
			manager.RotateBy(new Vector2(-delta.y, delta.x));
		}	
		else if(!isDragging)
		{
			manager.OnDragStart(UICamera.currentTouchID);
		}
		
		isDragging = true;
	}
	
	public void OnDragEnd()
	{	
		manager.OnDragEnd();
		isDragging = false;
	}
	
	private void OnScroll(float delta)
	{
		// Scaled by frame time, so each scroll step's zoom depends on frame duration.
		manager.ZoomBy(delta * Time.deltaTime);
	}

	private void OnGUI()
	{
		if (Input.anyKeyDown)
		{
			Event e = Event.current;
			// Keys are ignored while an NGUI input field has focus, so typing does not delete or
			// rotate.
			if(e.isKey && !UICamera.inputHasFocus)
			{
				manager.OnKey(e.keyCode);
			}
		}
	}

	protected void OnDestroy()
    {
        Instance = null;
    }
}
