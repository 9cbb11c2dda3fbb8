using static EvteLio.TXEditor.Events;
using UnityEngine;

/// <summary>
/// UITransform link class.
/// 
/// This is a little helper class, which makes it
/// convenient to link some UITransform to another.
/// A custom offset can be specified too, which
/// will be automatically added to or substracted from.
/// </summary>
[RequireComponent(typeof(UITransform))]
public class UITransformLink : MonoBehaviour {

	/// <summary>
	/// UITransform link type.
	/// </summary>
	public enum LinkTypes
	{
		/// <summary>
		/// Target position X = Source position X.
		/// </summary>
		TargetXToSourceX, 							// x to x	
		/// <summary>
		/// Target position X = Source ExtX.
		/// </summary>
		TargetXToSourceExtX, 						// x to ext	
		/// <summary>
		/// Target ExtX = Source ExtX.
		/// </summary>
		TargetExtXToSourceExtX, 					// ext to ext
		/// <summary>
		/// Target ExtX = Source position X.
		/// </summary>
		TargetExtXToSourceX, 						// ext to x
		/// <summary>
		/// Target position Y = Source position Y.
		/// </summary>
		TargetYToSourceY, 							// y to y
		/// <summary>
		/// Target position Y = Source ExtY.
		/// </summary>
		TargetYToSourceExtY, 						// y to ext
		/// <summary>
		/// Target ExtY = Source ExtY.
		/// </summary>
		TargetExtYToSourceExtY, 					// ext to ext
		/// <summary>
		/// Target ExtY = Source position Y.
		/// </summary>
		TargetExtYToSourceY 						// ext to y
	};

	/// <summary>
	/// Link types.
	/// </summary>
	public	LinkTypes Link;
	/// <summary>
	/// The UITransform source.
	/// </summary>
	public	UITransform Source;
	/// <summary>
	/// The UITransform target.
	/// </summary>
	public 	UITransform Target;
	/// <summary>
	/// The offset between Source and Target.
	/// </summary>
	public	float Offset;

	/// <summary>
	/// The Start handler.
	/// </summary>
	private void Start () {

		// if no target is set	
		if (Target == null)
			Target = GetComponent<UITransform>();

		// Links subscribe in Start, so only events raised after this point are forwarded.
		// UITransform's LateUpdate supplies the first values.
		switch (Link)
		{
		case LinkTypes.TargetXToSourceX:
			Source.OnPosXChanged += OnSetPosX;
			break;
			
		case LinkTypes.TargetXToSourceExtX:
			Source.OnExtXChanged += OnSetPosX;
			break;
			
		case LinkTypes.TargetExtXToSourceExtX:
			Source.OnExtXChanged += OnSetExtX;
			break;
			
		case LinkTypes.TargetExtXToSourceX:
			Source.OnPosXChanged += OnSetExtX;
			break;
			
		case LinkTypes.TargetYToSourceY:
			Source.OnPosYChanged += OnSetPosY;
			break;
			
		case LinkTypes.TargetYToSourceExtY:
			Source.OnExtYChanged += OnSetPosY;
			break;

		case LinkTypes.TargetExtYToSourceExtY:
			Source.OnExtYChanged += OnSetExtY;
			break;
			
		case LinkTypes.TargetExtYToSourceY:
			Source.OnPosYChanged += OnSetExtY;
			break;
		}
	}

	private void OnSetPosX(float value)
	{
		// Setting the target raises its own events, so links can chain. A cycle of links would
		// recurse without end.
		Target.PositionX = value + Offset;
	}
	
	private void OnSetExtX(float value)
	{
		Target.ExtentX = value + Offset;
	}
	
	private void OnSetPosY(float value)
	{
		Target.PositionY = value + Offset;
	}
	
	private void OnSetExtY(float value)
	{
		Target.ExtentY = value + Offset;
	}

}
