/*
 * Turns scene fog on or off for this camera's render only, then restores the previous global fog
 * setting.
 */
using UnityEngine;

[RequireComponent (typeof (Camera))]
public class CameraFog : MonoBehaviour {

	bool previousFogState;
	[SerializeField] bool enableFog = true;

	void OnPreRender() {
		previousFogState = RenderSettings.fog;
		RenderSettings.fog = enableFog;
	}

	void OnPostRender() {
		RenderSettings.fog = previousFogState;
	}

}
