using UnityEngine;

/// <summary>
/// Sits on the root of each mission's scene. Once the scene has loaded, its transform becomes the
/// scene container, and vfx is switched off when the settings hide visual effects.
/// </summary>
public class LevelSetupData : MonoBehaviour
{
	/// <summary>
	/// Root of the scene's particle effects.
	/// </summary>
	public GameObject vfx;
}
