using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MonoBehaviour UI framework manager class.
/// 
/// This class holds references to all UI Panels and Windows.
/// It is also used by both to register and unregister their instances.
/// 
/// The class also invokes a custom OnRearrange event which
/// should notify the background UI class to adjust it's size
/// to the new screen size.
/// </summary>
public class UIFrameworkManager : MonoBehaviour
{
	/// <summary>
	/// Screen Size changed delegate.
	/// </summary>
	public delegate void ScreenSizeChanged();

	/// <summary>
	/// Gets the instance of this class.
	/// </summary>
	/// <value>The instance.</value>
	public static UIFrameworkManager Instance { get; private set;}

	/// <summary>
	/// Regular HUD size.
	/// </summary>
	public Vector2 ScreenSize = Vector2.zero;


	// Anchors
	public UIAnchor	AnchorBL;
	/// <summary>
	/// Anchors are assigned in the scene, and this class does not read them.
	/// </summary>
	public UIAnchor	AnchorB;
	public UIAnchor	AnchorBR;
	public UIAnchor	AnchorC; // Center
	public UIAnchor	AnchorTL;
	public UIAnchor	AnchorT;
	public UIAnchor	AnchorTR;

	public BoxCollider ModalPreventer;

	/// <summary>
	/// List order is the stacking order, with the last entry frontmost. Each panel's z is
	/// -index*20-100, so index 0 is at -100 and index 2 is at -140.
	/// </summary>
	private List<TXPanel> panelList = new List<TXPanel>();

	public ScreenSizeChanged OnRearrange;

	void Awake()
	{
		// ScreenSize is seeded in Awake, so CheckScreenSize fires only on a real change and not on
		// the first frame.
		Instance = this;

		ScreenSize = new Vector2(Screen.width, Screen.height);
	}

	/// <summary>
	/// MonoBehaviour Start handler.
	/// </summary>
	void Start()
	{
		StartCoroutine(CheckScreenSize());
		setModalPreventer();
	}

	/// <summary>
	/// Registers the panel.
	/// </summary>
	/// <param name="panel">Panel.</param>
	public void RegisterPanel(TXPanel panel)
	{
		panelList.Add(panel);

		Vector3 pos = panel.transform.localPosition;
		// The new panel takes the next slot, giving the third panel a z of -140, in front of the
		// earlier ones.
		pos.z = -(panelList.Count - 1)*20-100;
		panel.transform.localPosition = pos;

		setModalPreventer();
	}

	/// <summary>
	/// Unregisters the panel.
	/// </summary>
	/// <param name="panel">Panel.</param>
	public void UnregisterPanel(TXPanel panel)
	{
		int index = panelList.FindIndex(delegate(TXPanel item){
			return (item == panel);
		});

		// If the panel was never registered, FindIndex returns -1 and RemoveAt throws.
		panelList.RemoveAt(index);

		// rearrange
		Transform panelTransform;
		// Only panels after the removed one move, each shifting one slot forward so the z values
		// stay contiguous.
		for (int i = index; i < panelList.Count; i++)
		{
			panelTransform = panelList[i].transform;

			Vector3 pos = panelTransform.localPosition;
			pos.z = -i*20-100;
			panelTransform.localPosition = pos;
		}

		setModalPreventer();
	}

	/// <summary>
	/// Brings the panel to front.
	/// </summary>
	/// <param name="panel">Panel.</param>
	public void BringPanelToFront(TXPanel panel)
	{
		int index = panelList.FindIndex(delegate(TXPanel item){
			return (item == panel);
		});
		
		// The panel is moved to the end of the list. Every entry from its old index onward is then
		// re-slotted, which covers both the panels that shift down and the moved panel.
		panelList.RemoveAt(index);
		panelList.Add(panel);

		// rearrange from index 
		Transform panelTransform;
		for (int i = index; i < panelList.Count; i++)
		{
			panelTransform = panelList[i].transform;
			
			Vector3 pos = panelTransform.localPosition;
			pos.z = -i*20-100;
			panelTransform.localPosition = pos;
		}

		setModalPreventer();
	}

	private void setModalPreventer()
	{
		ModalPreventer.size = new Vector3(ScreenSize.x, ScreenSize.y, 0);

		// The scan runs from the front. The topmost modal panel puts the full-screen blocking
		// collider 1.5 behind itself, so input to everything below it is caught.
		for (int i = panelList.Count - 1; i >= 0; i--)
		{
			if (panelList[i].Modal)
			{
				ModalPreventer.transform.localPosition = new Vector3(0, 0, panelList[i].transform.localPosition.z + 1.5f);
				ModalPreventer.enabled = true;
				return;
			}
		}

		ModalPreventer.enabled = false;
	}

	/// <summary>
	/// Screen size is polled once a second instead of every frame. A resize can therefore take up
	/// to a second to reach the layout.
	/// </summary>
	private IEnumerator CheckScreenSize()
	{
		while (true)
		{
			Vector2 screenSize = new Vector2(Screen.width, Screen.height);
			
			if (ScreenSize != screenSize)
			{
				ScreenSize = screenSize;
				Rearrange();
			}
			
			yield return new WaitForSeconds(1f);
		}
	}

	private void Rearrange()
	{
		Debug.Log("Screen Rearrange");

		// This is a multicast delegate with no default value, so it is null until someone
		// subscribes.
		if (OnRearrange != null) OnRearrange();
	}

	/// <summary>
	/// MonoBehaviour OnDestroy handler
	/// </summary>
	protected void OnDestroy()
	{
		Instance = null;
	}
}
