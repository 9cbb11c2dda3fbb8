/*
 * Draws line segments from one scene component to each other component in a list, using a single
 * LineRenderer on this object. A static Instance is set in Awake and cleared in OnDestroy. Start
 * finds or adds the LineRenderer and hides it, so ShowLinks relies on Start having run. ShowLinks
 * fills and shows the line, and HideLinks hides it again.
 */
using UnityEngine;
using System.Collections.Generic;
using EvteLio.TXEditor;

public class DrawLinkedComponents : MonoBehaviour 
{
	// SINGLETON
	public static DrawLinkedComponents Instance { get; private set; }
	private LineRenderer lineRenderer;
	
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
		lineRenderer = GetComponent<LineRenderer>() as LineRenderer;
		if(lineRenderer == null)
		{
			lineRenderer = gameObject.AddComponent<LineRenderer>() as LineRenderer;
		}
		
		lineRenderer.enabled = false;
	}
	
	// ======================================================================
	// ShowLinks
	// ----------------------------------------------------------------------
	public void ShowLinks(List<IEditableComponent> list, SceneComponent center)
	{
		// Sized for the center appearing in the list exactly once: each other entry adds a pair of
		// points, so four entries including the center give 6 vertices.
		lineRenderer.SetVertexCount((list.Count-1) * 2);
		
		Vector3 pos = center.transform.position;
		// Both ends are set to y = 1 so the lines are drawn at a fixed height above the ground.
		pos.y = 1.0f;
		int count = 0;
		for(int i = 0; i < list.Count; i++)
		{
			SceneComponent comp = list[i] as SceneComponent;
			if(comp == center)
				continue;
			
			// Pairs are written center first, then component, so the single strip runs center, A,
			// center, B, ... and reads as spokes from the center.
			lineRenderer.SetPosition(count, pos);
			comp = list[i] as SceneComponent;
			Vector3 pos2 = comp.transform.position;
			pos2.y = 1.0f;
			lineRenderer.SetPosition(count + 1, pos2);
			count += 2;
		}
		
		lineRenderer.enabled = true;
	}
	
	public void HideLinks()
	{
		// Guarded because HideLinks may be called before Start has created the renderer.
		if(lineRenderer != null)
		{
			lineRenderer.enabled = false;
		}
	}
	
	protected void OnDestroy()
    {
        Instance = null;
    }
}
