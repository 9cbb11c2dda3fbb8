// Stands in for the NGUI plug-in's layout components (UIGrid, UITable, UIScrollView, UIAnchor): children are really laid out, nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

// Reference fields below carry [HideInInspector] so the stand-in's scene loading leaves them unset (an unset reference means none) instead of filling them with some object of the scene.

/// <summary>Lays its children out in fixed-size cells, in child order.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	/// <summary>Cells per row (or column when Vertical); 0 puts them all on one line.</summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	/// <summary>Set to lay the children out again on the next Update.</summary>
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		int x = 0;
		int y = 0;
		foreach (Transform t in NGUITools.GetLayoutChildren(transform, hideInactive))
		{
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				pos.x = cellWidth * x;
				pos.y = -cellHeight * y;
			}
			else
			{
				pos.x = cellWidth * y;
				pos.y = -cellHeight * x;
			}
			t.localPosition = pos;
			if (maxPerLine > 0 && ++x >= maxPerLine)
			{
				x = 0;
				++y;
			}
			else if (maxPerLine <= 0)
			{
				++x;
			}
		}
	}
}

/// <summary>Lays its children out in a table whose cells fit each child's widget bounds.</summary>
public class UITable : MonoBehaviour
{
	/// <summary>Children per row; 0 puts them all in one row.</summary>
	public int columns = 0;
	public Vector2 padding = Vector2.zero;
	public bool hideInactive = true;

	void Start()
	{
		Reposition();
	}

	public void Reposition()
	{
		List<Transform> children = NGUITools.GetLayoutChildren(transform, hideInactive);
		int count = children.Count;
		if (count == 0) return;
		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;

		Bounds[] bounds = new Bounds[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < count; i++)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			Vector3 s = t.localScale;
			b = new Bounds(Vector3.Scale(b.center, s), Vector3.Scale(b.size, s));
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}

		// Each child's bounds go to the top-left corner of its cell (plus padding).
		float top = 0f;
		for (int r = 0; r < rows; r++)
		{
			float left = 0f;
			for (int c = 0; c < cols; c++)
			{
				int i = r * cols + c;
				if (i >= count) break;
				Transform t = children[i];
				Bounds b = bounds[i];
				Vector3 pos = t.localPosition;
				pos.x = left + padding.x - b.min.x;
				pos.y = top - padding.y - b.max.y;
				t.localPosition = pos;
				left += colWidth[c] + padding.x * 2f;
			}
			top -= rowHeight[r] + padding.y * 2f;
		}
	}
}

/// <summary>Scrolls its content (the children) vertically inside the clip area of its UIPanel.</summary>
public class UIScrollView : MonoBehaviour
{
	[HideInInspector] public UIProgressBar verticalScrollBar;
	/// <summary>Part of the view height one unit of mouse wheel scrolls.</summary>
	public float scrollWheelFactor = 0.25f;

	Vector3 mStartPos;
	bool mStarted;
	float mOffset;

	void Awake()
	{
		mStartPos = transform.localPosition;
		mStarted = true;
	}

	float viewHeight
	{
		get
		{
			UIPanel panel = GetComponent<UIPanel>();
			return panel != null && panel.baseClipRegion.w > 0f ? panel.baseClipRegion.w : float.MaxValue;
		}
	}

	float scrollRange
	{
		get
		{
			float view = viewHeight;
			if (view == float.MaxValue) return 0f;
			float content = NGUIMath.CalculateRelativeWidgetBounds(transform).size.y;
			return Mathf.Max(0f, content - view);
		}
	}

	/// <summary>True when the content is taller than the clip area.</summary>
	public bool shouldMoveVertically
	{
		get { return scrollRange > 0f; }
	}

	/// <summary>Back to the top of the content.</summary>
	public void ResetPosition()
	{
		if (!mStarted) Awake();
		mOffset = 0f;
		Apply();
		UpdateScrollbars(true);
	}

	/// <summary>Mouse wheel: a positive delta moves towards the top.</summary>
	public void Scroll(float delta)
	{
		if (!enabled || !shouldMoveVertically) return;
		if (!mStarted) Awake();
		mOffset = Mathf.Clamp(mOffset - delta * scrollWheelFactor * viewHeight, 0f, scrollRange);
		Apply();
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (verticalScrollBar == null) return;
		float range = scrollRange;
		verticalScrollBar.value = range > 0f ? mOffset / range : 0f;
	}

	void Apply()
	{
		Vector3 pos = mStartPos;
		pos.y += mOffset;
		transform.localPosition = pos;
	}
}

/// <summary>Keeps an object at a side of the screen; a holder here.</summary>
public class UIAnchor : MonoBehaviour
{
}
