/*
 * Supplies animation curves for lights. One scene instance holds four curves set in the inspector
 * and is found lazily through Instance. GetCurve maps a LightCurve value to the matching curve.
 */
using UnityEngine;
using System.Linq;
using EvteLio.Helpers;

public class LightCurveManager : MonoBehaviour
{
	public AnimationCurve linearCurve;
	public AnimationCurve flickerCurve;
	public AnimationCurve flickerDiscreet;
	public AnimationCurve idleCurve;

	private static LightCurveManager _instance = null;
	/// <summary>
	/// The instance is accessable from everywhere and logs an error, if it does not exist in the gameobject-hierarchy.
	/// </summary>
	/// <value>The instance.</value>
	public static LightCurveManager Instance
	{
		get
		{
			// The lookup result is cached. OnDestroy clears the cache, so the next access searches
			// the scene again rather than returning a destroyed object.
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(LightCurveManager)) as LightCurveManager;
			}
			
			if(_instance == null)
			{
				Debug.LogError("LightCurveManager is missing from this scene. Please add it using Tools-> and reexport the scene.");
			}
			
			return _instance;
		}
	}
	
	private void OnDestroy()
	{
		_instance = null;
	}

	
	public AnimationCurve GetCurve(LightCurve lightCurve)
	{
		AnimationCurve curve = null;
		switch(lightCurve)
		{
			// An unhandled value logs an error and returns null.
			default:
				Debug.LogError("Unhandled lightCurve: " + lightCurve);
				break;
			case LightCurve.Linear:
			{
				curve = linearCurve;
				break;
			}
			case LightCurve.Flicker:
			{
				curve = flickerCurve;
				break;
			}
			case LightCurve.Idle:
			{
				curve = idleCurve;
				break;
			}
			case LightCurve.FlickerDiscreet:
			{
				curve = flickerDiscreet;
				break;
			}
		}
		return curve;
	}
}
