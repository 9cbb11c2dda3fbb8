// Stands in for the NGUI plug-in's UICamera: the static input state the project reads, Notify, and a small helper the host uses to deliver clicks and hovers to objects.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>State of one pointer (mouse button or finger).</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
		public GameObject pressed;
	}

	static readonly List<UICamera> list = new List<UICamera>();
	static GameObject mSelected;

	/// <summary>The UI camera handling the current event.</summary>
	public static UICamera current;
	/// <summary>-1 left mouse button, -2 right, -3 middle; 0 and up are fingers.</summary>
	public static int currentTouchID = -1;
	public static KeyCode currentKey = KeyCode.None;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;

	public bool useTouch = false;

	/// <summary>The object with the keyboard focus. Changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	/// <summary>True while a text input has the keyboard focus.</summary>
	public static bool inputHasFocus
	{
		get { return mSelected != null && mSelected.activeInHierarchy && mSelected.GetComponent<UIInput>() != null; }
	}

	/// <summary>Sends funcName(obj) to the object's behaviours if it is active; obj null sends it without argument.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The UI camera that draws the given layer, null if none does.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera cam in list)
		{
			Camera c = cam.GetComponent<Camera>();
			if (c != null && (c.cullingMask & mask) != 0) return cam;
		}
		return null;
	}

	void Awake()
	{
		if (current == null) current = this;
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }

	void OnDestroy()
	{
		if (current == this) current = list.Count > 0 ? list[0] : null;
	}

	// ---- Used by the host to deliver pointer and key events the way the UI camera would. ----

	/// <summary>Moves the pointer onto (or off, with null) an object: OnHover(false) to the old one, OnHover(true) to the new one.</summary>
	public static void Hover(GameObject go)
	{
		if (hoveredObject == go) return;
		GameObject old = hoveredObject;
		hoveredObject = go;
		currentTouch.current = go;
		if (old != null) Notify(old, "OnHover", false);
		if (go != null) Notify(go, "OnHover", true);
	}

	/// <summary>A full click with the given mouse button (-1 left, -2 right, -3 middle) on the object:
	/// hover, OnPress(true), selection, OnPress(false), and OnClick if the press was not cancelled meanwhile.</summary>
	public static void Click(GameObject go, int touchID = -1)
	{
		if (go == null) return;
		currentTouchID = touchID;
		currentKey = touchID == -2 ? KeyCode.Mouse1 : touchID == -3 ? KeyCode.Mouse2 : KeyCode.Mouse0;
		Hover(go);
		currentTouch.pressed = go;
		Notify(go, "OnPress", true);
		selectedObject = go;
		Notify(go, "OnPress", false);
		if (currentTouch.pressed == go) Notify(go, "OnClick", null);
		currentTouch.pressed = null;
		currentKey = KeyCode.None;
		currentTouchID = -1;
	}
}
