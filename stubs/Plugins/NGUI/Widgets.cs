// Stands in for the NGUI plug-in's drawable widgets (UIRect, UIWidget, sprites, UILabel, UITexture, UIPanel, UIRoot, UIAtlas): value holders, nothing is drawn.
using UnityEngine;

// Reference fields below carry [HideInInspector] so the stand-in's scene loading leaves them unset (an unset reference means none) instead of filling them with some object of the scene.

public class UIRect : MonoBehaviour
{
	public virtual float alpha { get; set; } = 1f;
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Offset of the pivot inside the widget: (0,0) bottom-left .. (1,1) top-right.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			float x = (p % 3) * 0.5f;
			float y = 1f - (p / 3) * 0.5f;
			return new Vector2(x, y);
		}
	}

	/// <summary>The widget's rectangle in its own local space: x, y of the bottom-left corner, then width, height.</summary>
	public Vector4 drawingDimensions
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth;
			float y0 = -po.y * mHeight;
			return new Vector4(x0, y0, x0 + mWidth, y0 + mHeight);
		}
	}

	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		pos.z = Mathf.Round(pos.z);
		transform.localPosition = pos;
	}
}

public class UIAtlas : MonoBehaviour
{
}

public class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;

	public virtual Type type
	{
		get { return mType; }
		set { mType = value; }
	}

	public FillDirection fillDirection
	{
		get { return mFillDirection; }
		set { mFillDirection = value; }
	}

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	[SerializeField, HideInInspector] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

/// <summary>Older NGUI name of a sprite drawn as nine slices.</summary>
public class UISlicedSprite : UISprite
{
	public override Type type
	{
		get { return Type.Sliced; }
	}
}

/// <summary>Older NGUI name of a sprite drawn tiled.</summary>
public class UITiledSprite : UISlicedSprite
{
	public override Type type
	{
		get { return Type.Tiled; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	/// <summary>Height of one line of text in UI units.</summary>
	public int fontSize = 20;

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}

public class UIPanel : UIRect
{
	float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Clip area: centre x, centre y, width, height.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	public float pixelSizeAdjustment
	{
		get { return GetPixelSizeAdjustment(Screen.height); }
	}

	/// <summary>UI units per screen pixel for a screen of the given height.</summary>
	public float GetPixelSizeAdjustment(int height)
	{
		height = Mathf.Max(2, height);
		if (scalingStyle == Scaling.FixedSize)
			return (float)manualHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}

	/// <summary>The pixel adjustment of the UIRoot above the object, 1 when there is none.</summary>
	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(go);
		return root != null ? root.pixelSizeAdjustment : 1f;
	}
}

/// <summary>Sets the render queue of the materials below it (a community add-on to NGUI).</summary>
public class NGUISetRenderQueue : MonoBehaviour
{
	public int m_RenderQueueNum = 3000;
}

/// <summary>Extension helpers on NGUI widgets that the project calls as label.TextSize() and input.SelectLabel().</summary>
public static class NGUIExtensions
{
	/// <summary>Size of the label's printed text in its local units: lines are wrapped at the label's
	/// width with characters half a line high in width, and each line is fontSize high.</summary>
	public static Vector2 TextSize(this UILabel label)
	{
		float charWidth = label.fontSize * 0.5f;
		int perLine = Mathf.Max(1, (int)(label.width / charWidth));
		int lines = 0;
		int widest = 0;
		foreach (string line in label.text.Split('\n'))
		{
			int n = line.Length;
			int wrapped = Mathf.Max(1, (n + perLine - 1) / perLine);
			lines += wrapped;
			widest = Mathf.Max(widest, Mathf.Min(n, perLine));
		}
		return new Vector2(widest * charWidth, lines * label.fontSize);
	}

	/// <summary>Gives the input the keyboard focus so typing goes into it.</summary>
	public static void SelectLabel(this UIInput input)
	{
		input.isSelected = true;
	}
}
