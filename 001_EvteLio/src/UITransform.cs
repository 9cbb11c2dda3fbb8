using static EvteLio.TXEditor.Events;
using UnityEngine;

/// <summary>
/// UITransform component.
/// 
/// A little helper if you need custom
/// position, size and extend values
/// because the normal unity transform
/// works relative to parent objects.
/// </summary>
public class UITransform : MonoBehaviour
{
	/// <summary>
	/// The size is serialized so it can be set in the inspector, and it is kept independent of the
	/// parent-relative scale.
	/// </summary>
	[SerializeField]
	private Vector2 _size = Vector2.one;

	/// <summary>
	/// Whether the transform's scale should be updated with size.
	/// </summary>
	public bool LinkSizeToScale = false;

	/// <summary>
	/// Whether the clip region of the attached panel should be updated with the height.
	/// </summary>
	public bool LinkToPanelClipping = false;

	/// <summary>
	/// UITransformEvent delegate.
	/// </summary>
	public delegate void UITransformEvent(float value);

	/// <summary>
	/// UITransform PositionX changed Event.
	/// </summary>
	public UITransformEvent	OnPosXChanged = delegate {};
	/// <summary>
	/// UITransform ExtentX changed Event.
	/// </summary>
	public UITransformEvent OnExtXChanged = delegate {};
	/// <summary>
	/// UITransform PositionY changed Event.
	/// </summary>
	public UITransformEvent OnPosYChanged = delegate {};
	/// <summary>
	/// UITransform ExtentY changed Event.
	/// </summary>
	public UITransformEvent OnExtYChanged = delegate {};

	private UIPanel uiPanel;

	/// <summary>
	/// The Start handler.
	/// </summary>
	private void Start()
	{
		uiPanel = GetComponent<UIPanel>();
	}

	/// <summary>
	/// Gets or sets PositionX
	/// </summary>
	/// <value>The position x.</value>
	public float PositionX
	{
		get
		{
			return transform.localPosition.x;
		}
		set
		{
			// The position change comes first, so the extent event reports the right edge at the
			// new position while the width stays the same.
			transform.localPosition = new Vector3(value, transform.localPosition.y, transform.localPosition.z);
			
			OnPosXChanged(value);
			OnExtXChanged(transform.localPosition.x + _size.x);
		}
	}
	
	/// <summary>
	/// Gets or sets ExtentX
	/// </summary>
	/// <value>The ExtentX.</value>
	public float ExtentX
	{
		get
		{
			return transform.localPosition.x + _size.x;
		}
		set
		{
			// Setting the extent changes the width rather than moving the position. For example,
			// with x at 10 and an extent of 110, the width becomes 100.
			_size.x = value - transform.localPosition.x;

			if (LinkSizeToScale)
				transform.localScale = new Vector3(_size.x, transform.localScale.y, transform.localScale.z);

			OnExtXChanged(value);
		}
	}

	/// <summary>
	/// Gets or sets the width henceforth SizeX
	/// </summary>
	/// <value>The size x.</value>
	public float SizeX
	{
		get
		{
			return _size.x;
		}
		set
		{
			_size.x = value;
			
			if (LinkSizeToScale)
				transform.localScale = new Vector3(_size.x, transform.localScale.y, transform.localScale.z);

			OnExtXChanged(transform.localPosition.x + _size.x);
		}
	}
	
	/// <summary>
	/// Gets or sets PositionY
	/// </summary>
	/// <value>The position y.</value>
	public float PositionY
	{
		get
		{
			return transform.localPosition.y;
		}
		set
		{
			transform.localPosition = new Vector3(transform.localPosition.x, value, transform.localPosition.z);
			
			OnPosYChanged(value);
			// Y grows upward, so the lower edge is position minus height. With y at -35 and a
			// height of 100, the extent is -135.
			OnExtYChanged(transform.localPosition.y - _size.y);
		}
	}
	
	/// <summary>
	/// Gets or sets ExtentY
	/// </summary>
	/// <value>The ExtentY.</value>
	public float ExtentY
	{
		get
		{
			return transform.localPosition.y - _size.y;
		}
		set
		{
			_size.y = transform.localPosition.y - value;

			if (LinkSizeToScale)
				transform.localScale = new Vector3(transform.localScale.x, _size.y, transform.localScale.z);

			if (LinkToPanelClipping)
			{
				// The clip region is recentered at -height/2 so that it hangs down from the
				// panel's top edge.
				uiPanel.baseClipRegion = new Vector4(uiPanel.baseClipRegion.x, -_size.y / 2.0f, uiPanel.baseClipRegion.z, _size.y);
			}
			
			OnExtYChanged(value);
		}
	}

	/// <summary>
	/// Gets or sets the height henceforth SizeY
	/// </summary>
	/// <value>The size y.</value>
	public float SizeY
	{
		get
		{
			return _size.y;
		}
		set
		{
			_size.y = value;

			if (LinkSizeToScale)
				transform.localScale = new Vector3(transform.localScale.x, _size.y, transform.localScale.z);

			if (LinkToPanelClipping)
			{
				uiPanel.baseClipRegion = new Vector4(uiPanel.baseClipRegion.x, -_size.y / 2.0f, uiPanel.baseClipRegion.z, _size.y);
			}

			OnExtYChanged(transform.localPosition.y - _size.y);
		}
	}

	/// <summary>
	/// The LateUpdate handler.
	/// </summary>
	private void LateUpdate()
	{
		// The size is taken from the scale because the scale may have been set in the scene before
		// this first frame.
		if (LinkSizeToScale)
		{
			_size.x = transform.localScale.x;
			_size.y = transform.localScale.y;
		}

		OnPosXChanged(transform.localPosition.x);
		OnExtXChanged(ExtentX);
		
		OnPosYChanged(PositionY);
		OnExtYChanged(ExtentY);

		// This runs for one frame only, so linked transforms receive initial values after every
		// Start has subscribed.
		enabled = false;
	}
}
