// The game scene's camera controls on the HUD: the strategic view's toggle (StrategicViewPanel) with its button and its hotkey
// (Tab, through Hotkeys), and the point of view camera's HUD panel with its view and the toggle button POVCamera finds by path,
// and the template of the blood splatter it adds on a kill.
using EvteLio.SpaceHulk.CameraSystem;
using EvteLio.SpaceHulk.GUI;
using UnityEngine;

public static partial class GameScenes
{
	static void GameCameras(GameObject hud)
	{
		Transform topRight = hud.transform.Find("TopRight");
		Child(topRight.Find("POVCamera"), "POV");
		GameObject toggle = topRight.Find("toggleCamButton").gameObject;
		toggle.AddComponent<BoxCollider>();
		POVCamera pov = Object.FindObjectOfType<POVCamera>();
		toggle.AddComponent<Button>().onReleased = new ForwardEvent { Target = pov.gameObject, FunctionName = "ToggleCam" };
		// the blood splatter a kill adds to the view: its template held inactive
		GameObject templates = Child(pov, "Templates");
		Set(pov, "cameraBloodFXPrefab", Child(templates, "CameraBloodFX", typeof(POV_BloodSettings)));
		templates.SetActive(false);
		StrategicViewPanel strategic = Child(topRight, "StrategicViewPanel", typeof(StrategicViewPanel), typeof(Hotkeys)).GetComponent<StrategicViewPanel>();
		Set(strategic.GetComponent<Hotkeys>(), "hotkeys", new[] { new KeyCombination { Key = KeyCode.Tab } });
		Set(strategic.GetComponent<Hotkeys>(), "onKeyPressed", new ForwardEvent { Target = strategic.gameObject, FunctionName = "OnButtonClicked" });
		Child(strategic, "StrategicViewButton", typeof(BoxCollider), typeof(Button)).GetComponent<Button>().onReleased
			= new ForwardEvent { Target = strategic.gameObject, FunctionName = "OnButtonClicked" };
	}
}
