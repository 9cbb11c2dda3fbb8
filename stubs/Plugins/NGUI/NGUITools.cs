// Stands in for the NGUI plug-in's helper classes NGUITools and NGUIMath (hierarchy, layers, activation, sound, widget bounds).
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	static AudioSource mSource;

	/// <summary>Creates a child of parent: a new empty object, or a copy of prefab. It takes the parent's layer and a zero local transform.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject();
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static GameObject AddChild(GameObject parent)
	{
		return AddChild(parent, null);
	}

	/// <summary>Activates or deactivates the object. Activating an object none of whose children is active activates those children too (the same rule going down).</summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state) Activate(go.transform);
		else go.SetActive(false);
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		int count = t.childCount;
		for (int i = 0; i < count; i++)
			if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < count; i++)
			Activate(t.GetChild(i));
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Puts the object and everything below it on the layer.</summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	/// <summary>The first T on the object or one of its parents.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Takes the object out of its parent at once and destroys it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// <summary>Rounds the positions of the widgets at and below t to whole units.</summary>
	public static void MakePixelPerfect(Transform t)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null) w.MakePixelPerfect();
		for (int i = 0; i < t.childCount; i++)
			MakePixelPerfect(t.GetChild(i));
	}

	/// <summary>Plays the clip once at the given volume; returns the source that plays it.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		if (clip == null || volume <= 0.01f) return null;
		if (mSource == null)
		{
			GameObject go = new GameObject("NGUI Sound");
			Object.DontDestroyOnLoad(go);
			mSource = go.AddComponent<AudioSource>();
		}
		mSource.PlayOneShot(clip, volume);
		return mSource;
	}

	/// <summary>The children a layout arranges, in child order.</summary>
	internal static List<Transform> GetLayoutChildren(Transform parent, bool activeOnly)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform t = parent.GetChild(i);
			if (!activeOnly || t.gameObject.activeSelf) list.Add(t);
		}
		return list;
	}
}

public static class NGUIMath
{
	/// <summary>Bounds of all widgets at and below root (active ones), in root's local space; zero-size bounds when there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		bool any = false;
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector4 d = w.drawingDimensions;
			Vector3[] corners =
			{
				new Vector3(d.x, d.y, 0f), new Vector3(d.x, d.w, 0f),
				new Vector3(d.z, d.w, 0f), new Vector3(d.z, d.y, 0f),
			};
			foreach (Vector3 c in corners)
			{
				Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(c));
				if (!any)
				{
					min = max = p;
					any = true;
				}
				else
				{
					min = Vector3.Min(min, p);
					max = Vector3.Max(max, p);
				}
			}
		}
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (any) b.SetMinMax(min, max);
		return b;
	}
}
