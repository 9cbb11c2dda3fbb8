/*
 * Mirrors this component's enabled state onto the POV camera, skipping when no camera instance
 * exists; the help click turns on the hotkey display.
 */
using UnityEngine;

public class POVCamSwitcher : MonoBehaviour {

	void OnEnable () 
	{
        if (EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance != null)
        {
		    EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.enabled = true;
        }
	}

	void OnDisable () 
	{
        if (EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance != null)
        {
		    EvteLio.SpaceHulk.CameraSystem.POVCamera.Instance.enabled = false;
        }
	}

	void OnHelpClicked(MonoBehaviour sender)
	{
		EvteLio.SpaceHulk.GUI.IngameGUIManager.Instance.ToggleShowHotKeys(true);
	}
}
