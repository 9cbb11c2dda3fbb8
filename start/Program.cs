// The start: a console host doing the engine's part. It registers the scenes (GameScenes), loads the first one,
// runs frames on the stand-in clock and reads commands from standard input, typed or piped from a file:
//   click [object name]   key <KeyCode>   type <text>   wait <seconds>   show   quit
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EvteLio.SpaceHulk.GUI;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;
	/// <summary>Stand-in seconds run after a start, click, key or typing, so transitions and handlers settle.</summary>
	const float SettleTime = 0.5f;

	public static int Main(string[] args)
	{
		return Run(args, Console.In, Console.Out, Console.IsInputRedirected);
	}

	/// <summary>The program on the given input and output: Main's console, or a test's own script in the test's process.</summary>
	public static int Run(string[] args, TextReader input, TextWriter output, bool echo)
	{
		GameScenes.Register();
		EngineLoop.FrameEnded += BoardViews.Watch;
		Application.LoadLevel(args.Length > 0 && args[0] == GameScenes.EditorScene ? GameScenes.EditorScene : Scenes.Intro);
		EngineLoop.Run(SettleTime, FrameTime);
		try { return Run(input, output, echo); }
		// in a test's process the engine goes on after the program
		finally { EngineLoop.FrameEnded -= BoardViews.Watch; }
	}

	/// <summary>Reads commands until quit, the end of the input or Application.Quit; echo repeats each command (for piped runs).</summary>
	static int Run(TextReader input, TextWriter output, bool echo)
	{
		string line;
		while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (echo) output.WriteLine("> " + line);
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (command)
			{
				case "click":
					if (!Click(arg, output)) continue;
					break;
				case "key":
					KeyCode key;
					if (!Enum.TryParse(arg, true, out key)) { output.WriteLine("no key " + arg); continue; }
					Input.PressKey(key);
					UICamera.Notify(UICamera.selectedObject, "OnKey", key);
					break;
				case "type":
					Input.TypeText(arg);
					UICamera.Notify(UICamera.selectedObject, "OnInput", arg);
					break;
				case "wait":
					float seconds;
					if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) output.WriteLine("wait <seconds>");
					else EngineLoop.Run(seconds, FrameTime);
					continue;
				case "show":
					Show(output);
					continue;
				case "quit":
					return 0;
				default:
					output.WriteLine("commands: click [object name], key <KeyCode>, type <text>, wait <seconds>, show, quit");
					continue;
			}
			EngineLoop.Run(SettleTime, FrameTime);
		}
		return 0;
	}

	/// <summary>A left click: the mouse button for scripts that read Input and, on a named object that has an enabled
	/// collider, the UI camera's hover, press, release and click after the button's down frame.</summary>
	static bool Click(string name, TextWriter output)
	{
		if (GameScenes.EditorClick(name, output, out bool done)) return done;
		int tileId;
		if (name.StartsWith("tile ") && int.TryParse(name.Substring(5), out tileId)) return ClickTile(tileId, output);
		GameObject target = null;
		if (name.Length > 0)
		{
			target = UnityEngine.Object.FindObjectsOfType<Collider>().Where(c => c.enabled && !Hidden(c.transform)).Select(c => c.gameObject)
				.OrderBy(g => g.name == name ? 0 : 1).FirstOrDefault(g => Named(g, name));
			if (target == null) { output.WriteLine("nothing named " + name + " to click"); return false; }
			// an object on the board's scene-UI layer (a lurk entry) is clicked through the game camera, as a tile is
			if (target.layer == 19 && CameraManager.Instance != null) return ClickBoardAt(target.transform.position);
		}
		// the button goes down on one frame and comes up on the next, where NGUI delivers the click
		Input.ClickMouse(0);
		EngineLoop.Run(1.5f * FrameTime, FrameTime);
		UICamera.Click(target);
		return true;
	}

	/// <summary>The object's name, or its parent's name and its own; a row of like-named copies (the controls' key rows) is also
	/// named by its first label, as show prints it: "Overwatch/PrimaryBind".</summary>
	static bool Named(GameObject g, string name)
	{
		if (string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase)) return true;
		int slash = name.LastIndexOf('/');
		Transform parent = g.transform.parent;
		if (slash < 0 || parent == null || !string.Equals(g.name, name.Substring(slash + 1), StringComparison.OrdinalIgnoreCase)) return false;
		string prefix = name.Substring(0, slash);
		return string.Equals(parent.name, prefix, StringComparison.OrdinalIgnoreCase) || string.Equals(prefix,
			parent.GetComponentsInChildren<UILabel>().Select(l => l.text).FirstOrDefault(t => !string.IsNullOrEmpty(t)), StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>As in NGUI: an object whose widget, or a widget or panel above it, is at alpha 0 is not drawn and takes no click.</summary>
	static bool Hidden(Transform t)
	{
		for (; t != null; t = t.parent) if (t.GetComponents<UIRect>().Any(r => r.alpha == 0f)) return true;
		return false;
	}

	/// <summary>A left click on a board tile: the mouse over the tile's centre as the game's active camera sees it, the button
	/// pressed; the game's input finds the tile through the camera and the colliders.</summary>
	static bool ClickTile(int id, TextWriter output)
	{
		GridTile tile = GameManager.Instance != null && SHModel.Instance != null && SHModel.Instance.GetTile(id) != null ? GameManager.Instance.Grid.GetTile(id) : null;
		if (tile == null) { output.WriteLine("no tile " + id + " on the board"); return false; }
		return ClickBoardAt(tile.GetWorldCenter());
	}

	/// <summary>The mouse over the world point as the game's active camera sees it, the button pressed.</summary>
	static bool ClickBoardAt(Vector3 point)
	{
		Input.SetMousePosition(CameraManager.Instance.GetActiveCamera().WorldToScreenPoint(point));
		// the pointer leaves the HUD for the board: the UI camera hovers nothing
		UICamera.Hover(null);
		Input.ClickMouse(0);
		return true;
	}

	static int shownURLs, shownOverlays;
	static string shownStats = "";

	/// <summary>The scene, then each screen that is in (or coming in) with its labels, buttons and sliders.</summary>
	static void Show(TextWriter output)
	{
		if (ViewportCollider.Instance != null) { EditorText.Show(output); return; }
		// the game scene comes in additively under the loading screen and is the one shown once Play removed it
		string scene = GameManager.Instance != null && !LevelLoadingController.IsShown() ? Scenes.Game
			: string.IsNullOrEmpty(Scenes.LoadedScene) ? Application.loadedLevelName : Scenes.LoadedScene;
		output.WriteLine("scene " + scene + ", " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
		// what was handed outside the game since the last show: pages for the browser, the store overlay's pages, the store's stored stats (achievement progress) when changed
		foreach (string url in Application.openedURLs.Skip(shownURLs)) output.WriteLine("opened in the browser: " + url);
		foreach (string page in ManagedSteam.Friends.OverlayRequests.Skip(shownOverlays)) output.WriteLine("store overlay: " + page);
		string stats = string.Join(", ", Steamworks.SteamInterface.Stats.StoredStats.OrderBy(s => s.Key).Select(s => s.Key + "=" + s.Value)); if (stats != shownStats) output.WriteLine("store stats: " + (shownStats = stats));
		shownURLs = Application.openedURLs.Count;
		shownOverlays = ManagedSteam.Friends.OverlayRequests.Count;
		// the banner models standing in the menu's 3D scene, outside the screens
		foreach (PersonalBannerConfigurator banner in UnityEngine.Object.FindObjectsOfType<PersonalBannerConfigurator>().Where(b => b.transform.parent == null))
			output.WriteLine("banner " + banner.name + ": " + string.Join(", ", banner.poles.Where(p => p.activeSelf).Select(p => p.name)));
		foreach (GUIScreen screen in UnityEngine.Object.FindObjectsOfType<GUIScreen>())
			if (screen.State == ScreenStates.In || screen.State == ScreenStates.TransitioningIn)
			{
				output.WriteLine(screen.name);
				ShowChildren(screen.transform, output);
			}
		if (scene == Scenes.Game && SHModel.Instance != null) BoardText.Show(output);
		// the panels that are not screens (the loading screen, the game's HUD), each from its outermost panel
		foreach (UIPanel panel in UnityEngine.Object.FindObjectsOfType<UIPanel>())
			if (panel.alpha > 0f && panel.GetComponentInParent<GUIScreen>() == null && (!LevelLoadingController.IsShown() || panel.GetComponent<LevelLoadingController>() != null) && (panel.transform.parent == null || panel.transform.parent.GetComponentInParent<UIPanel>() == null))
			{
				output.WriteLine(panel.name);
				ShowChildren(panel.transform, output);
			}
	}

	static void ShowChildren(Transform parent, TextWriter output)
	{
		foreach (Transform child in parent)
		{
			GameObject go = child.gameObject;
			// a screen shown on its own is listed on its own; one only switched on inside its parent (the librarium's manual) is part of it
			GUIScreen inner = go.GetComponent<GUIScreen>();
			if (!go.activeInHierarchy || inner != null && inner.State != ScreenStates.Out || go.GetComponents<UIRect>().Any(r => r.alpha == 0f)) continue;
			Collider collider = go.GetComponent<Collider>();
			UIProgressBar bar = go.GetComponent<UIProgressBar>();
			string text = go.GetComponentsInChildren<UILabel>().Select(l => l.text).FirstOrDefault(t => !string.IsNullOrEmpty(t)) ?? "";
			SwitchBar switchBar = go.GetComponent<SwitchBar>();
			if (bar != null)
				output.WriteLine("  slider " + go.name + ": " + text + " = " + bar.value.ToString("0.00", CultureInfo.InvariantCulture));
			else if (switchBar != null)
				output.WriteLine("  switch " + go.name + ": " + text + " = " + switchBar.GetText());
			else if (collider != null)
			{
				MenuButton menuButton = go.GetComponent<MenuButton>();
				// a mission on the campaign map: its icon's colour tells its state, the tooltip its name
				MissionModel mission = go.GetComponent<MissionMenuButton>()?.Model;
				if (mission != null) text = mission.Data.LocalizedName + (mission.Completed ? " (completed)" : mission.Unlocked ? " (available)" : " (locked)");
				string state = menuButton != null && menuButton.State != MenuButton.ButtonState.Active ? " [" + menuButton.State + "]" : collider.enabled ? "" : " [off]";
				// a HUD action button (icon art): its tooltip, and whether it is inactive or selected
				ActionButton action = go.GetComponent<ActionButton>();
				if (action != null) text = action.ToolTipText.Replace("\n", " / ").Trim() + (action.Inactive ? " [inactive]" : "") + (action.Selected ? " [selected]" : "");
				Checkbox checkbox = go.GetComponent<Checkbox>();
				if (checkbox != null) state += checkbox.Checked ? " [x]" : " [ ]";
				UIToggle toggle = go.GetComponent<UIToggle>();
				if (toggle != null) state += toggle.value ? " [x]" : " [ ]";
				output.WriteLine("  button " + (mission != null ? child.parent.name + "/" : "") + go.name + ": " + text + state);
			}
			else
			{
				UILabel label = go.GetComponent<UILabel>();
				if (label != null && !string.IsNullOrEmpty(label.text)) output.WriteLine("  label " + go.name + ": " + label.text.Replace("\n", " / "));
				// a banner model (3D art): the guidon it shows
				PersonalBannerConfigurator banner = go.GetComponent<PersonalBannerConfigurator>();
				if (banner != null) output.WriteLine("  banner " + go.name + ": " + string.Join(", ", banner.poles.Where(p => p.activeSelf).Select(p => p.name)));
				ShowChildren(child, output);
			}
		}
	}
}
