// The level editor's scene ("editor"), built as its scene file would hold it: the editor's managers (scene, assets,
// selection, command stack, viewport and its tools, menu), the viewport camera under its container, the asset prefabs
// the asset definitions name, and the NGUI background with its frame, toolbar, assets and inspector panels, the
// viewport collider and the file browser and component editor templates. Pointer commands for the viewport:
//   click viewport <x> <z>                     a click at the world point (x, z) of the ground
//   click drag <from> to <x> <z> [shift] [ctrl] press on an object (an assets panel item) or at "x z", drag, release
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using EvteLio.TXEditor;
using EvteLio.TXEditor.Commands;
using UnityEngine;

public static partial class GameScenes
{
	public const string EditorScene = "editor";

	static void RegisterEditor()
	{
		SceneRegistry.Register(EditorScene, Editor);
	}

	static void Editor()
	{
		// the tool hint label wakes first, as it lies first in the scene
		GameObject toolsInfo = new GameObject("ToolsInfoText", typeof(UILabel), typeof(ToolsInfoText));
		// the asset prefabs the definitions in Data/Assets name (blank art: a unit mesh to pick them by)
		GameObject prefabs = new GameObject("AssetPrefabs");
		prefabs.SetActive(false);
		GameObject floor = Model(Child(prefabs, "Floor", typeof(TileComp)));
		GameObject door = Child(prefabs, "Door", typeof(DoorComp), typeof(Animation));
		Model(Child(door, "Door_01"));
		Set(door.GetComponent<DoorComp>(), "doorAnimation", door.GetComponent<Animation>());
		GameObject deploy = Child(prefabs, "DeployZone", typeof(DeployZoneMarker));
		Model(Child(Child(deploy, "tform"), "Marker"));
		GameObject trigger = Child(prefabs, "Trigger", typeof(TriggerMarker));
		Model(Child(Child(trigger, "tform"), "Marker"));
		GameObject connector = Child(prefabs, "Connector", typeof(ConnectorMarker));
		Model(Child(connector, "Marker"));
		// the genestealers' entry: its marker and the place its blips lurk, a tile outside the entry's
		GameObject entry = Child(prefabs, "GSEntry", typeof(GSSpawnpoint));
		Model(Child(Child(entry, "tform"), "Marker"));
		Child(entry, "lurkPosition", typeof(MeshRenderer)).transform.localPosition = new Vector3(0, 0, 2);
		// the endless mode's piece prefab the piece browser lists (Resources/EndlessMode/PiecePrefabs): its art and the
		// start and end pointers on its corner tiles, which span 4 x 3 tiles from the corner (0, 0, 6)
		GameObject room = Model(Child(prefabs, "Room"));
		Child(room, "startPoint").transform.localPosition = new Vector3(2, 0, 4);
		Child(room, "endPoint").transform.localPosition = new Vector3(8, 0, 0);
		Resources.Register(EndlessModeEditor.PiecePrefabsPath + "/" + room.name, room);

		GameObject editor = new GameObject("Editor");
		editor.SetActive(false);
		SceneManager scene = editor.AddComponent<SceneManager>();
		scene.IsInGame = false;
		scene.SceneContainer = new GameObject("Scene").transform;
		AssetsManager assets = editor.AddComponent<AssetsManager>();
		assets.NormalAssetsPrefabs = new[] { floor, door, deploy, trigger, connector, entry };
		assets.SpecialAssetsPrefabs = new GameObject[0];
		foreach (Type t in new[] { typeof(SelectionManager), typeof(CommandStack), typeof(ViewportToolManager), typeof(ViewportManager), typeof(MenuManager),
			typeof(GUIPrefabs), typeof(DrawLinkedComponents), typeof(EditorMenu) })
			editor.AddComponent(t);
		SelectionManager selection = editor.GetComponent<SelectionManager>();
		selection.SelectionContainer = new GameObject("SelectionContainer");
		selection.TileMarker = new GameObject("TileMarker");
		selection.TileMarker.SetActive(false);

		// the viewport: the container turns and pans, the camera looks down from the zoom height
		ViewportManager viewport = editor.GetComponent<ViewportManager>();
		viewport.Container = new GameObject("ViewportContainer").transform;
		viewport.GridLines = new GameObject("GridLines").transform;
		GameObject camera = Child(viewport.Container, "ViewportCamera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.localPosition = new Vector3(0, 40, 0);
		camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
		viewport.ViewportCamera = camera.GetComponent<Camera>();
		viewport.SelectionCamera = Child(camera, "SelectionCam", typeof(Camera)).GetComponent<Camera>();

		// the UI, away from the ground the viewport camera sees
		GameObject ui = new GameObject("UI Root", typeof(UIRoot));
		ui.transform.position = new Vector3(100000, 0, 0);
		Child(ui, "Camera", typeof(Camera), typeof(UICamera));
		UIFrameworkManager framework = ui.AddComponent<UIFrameworkManager>();
		framework.AnchorC = Child(ui, "AnchorC", typeof(UIAnchor)).GetComponent<UIAnchor>();
		framework.ModalPreventer = Child(ui, "ModalPreventer", typeof(BoxCollider)).GetComponent<BoxCollider>();

		UIBackground background = Child(ui, "Background", typeof(UIBackground)).GetComponent<UIBackground>();
		background.ShowInspectorPanel = true;
		GameObject frame = Child(Child(background, "TopLeft"), "BackgroundFrame");
		foreach (string n in new[] { "TopPane", "BottomPane", "PanelBack" }) Child(frame, n, typeof(UITiledSprite));
		foreach (string n in new[] { "TL", "TR", "BL", "BR", "Infobar", "FileInfo" }) Child(frame, n, typeof(UISlicedSprite));
		Child(frame, "Logo");
		Child(frame, "ViewportCollider", typeof(BoxCollider), typeof(ViewportCollider));
		background.FileInfoText = Label(background, "FileInfoText", null);
		toolsInfo.transform.SetParent(background.transform, false);

		GameObject normal = Child(background, "Normal UI");
		Child(normal, "BottomAnchor", typeof(UITransform));
		GameObject anchor = Child(normal, "PanelsAnchor");
		GameObject assetsPanel = Child(anchor, "Assets Panel");
		Child(assetsPanel, "frame", typeof(UISlicedSprite));
		GameObject list = Child(assetsPanel, "AssetList");
		foreach (string[] a in new[] { new[] { "Floor", "6f3a1c52-0b7e-4d8e-9a41-5d2c7e8b9f01" }, new[] { "Door", "2b8e4f17-6c3d-4a5b-8e9f-0a1b2c3d4e5f" },
			new[] { "DeployZone", "9c1d2e3f-4a5b-4c6d-8e7f-1a2b3c4d5e6f" }, new[] { "Trigger", "0f8fad5b-d9cb-469f-a165-70867728950e" },
			new[] { "Connector", "a0ff9b94-d3a7-11e4-b9d6-1681e6b88ec1" }, new[] { "GSEntry", "5f0fb503-a2ec-4b35-9fa8-ec57530151bf" } })
			Child(list, a[0], typeof(BoxCollider), typeof(EditorAssetItem)).GetComponent<EditorAssetItem>().AssetId = a[1];
		GameObject inspector = Child(anchor, "Inspector Panel", typeof(InspectorManager));
		Child(inspector, "frame", typeof(UISlicedSprite));
		Child(inspector, "Content", typeof(UITransform), typeof(UITransformLink));
		inspector.GetComponent<InspectorManager>().SceneAssetInfoEditorPrefab = AssetInfoEditor();

		// the toolbar: its buttons send their message to the manager that does the work
		ToolGUIHandler tools = Child(background, "Toolbar", typeof(ToolGUIHandler)).GetComponent<ToolGUIHandler>();
		foreach (string[] b in new[] { new[] { "SelectorToolButton", "" }, new[] { "ShowInspectorButton", "OnShowInspectorClick" },
			new[] { "ShowAssetsButton", "OnShowAssetsClick" }, new[] { "PerspectiveViewButton", "OnPerspectiveClick" } })
		{
			ToggleButton toggle = Child(tools, b[0], typeof(BoxCollider), typeof(ToggleButton)).GetComponent<ToggleButton>();
			Set(toggle, "onClick", new ForwardEvent { Target = tools.gameObject, FunctionName = b[1] });
			Set(tools, b[0], toggle);
		}
		ToolbarButton(tools, "DeleteButton", tools, "OnDeleteClick");
		ToolbarButton(tools, "UndoButton", editor.GetComponent<CommandStack>(), "Undo");
		ToolbarButton(tools, "RedoButton", editor.GetComponent<CommandStack>(), "Redo");
		ToolbarButton(tools, "SaveAsButton", scene, "OpenSaveSceneAsDialog");
		foreach (string m in new[] { "New", "Load", "Group", "Ungroup", "LoadPiece", "SavePiece" })
			ToolbarButton(tools, m + "Button", editor.GetComponent<EditorMenu>(), "On" + m);

		MenuManager menu = editor.GetComponent<MenuManager>();
		menu.FileBrowserSavePrefab = FileBrowserTemplate("FileBrowserSave", false);
		menu.FileBrowserLoadPrefab = FileBrowserTemplate("FileBrowserLoad", true);
		deploy.GetComponent<DeployZoneMarker>().EditorPrefab = DeployZoneEditorTemplate();
		// no trigger editor class is in the code: the trigger's inspector holds the editor without fields (its name, links)
		trigger.GetComponent<TriggerMarker>().EditorPrefab = ComponentEditorTemplate("TriggerEditor", typeof(EmptyCompEditor));
		editor.SetActive(true);
	}

	/// <summary>A blank mesh a unit wide on the object, as the model art would give it (the editor adds its collider).</summary>
	static GameObject Model(GameObject go)
	{
		Mesh mesh = new Mesh { name = go.name };
		mesh.vertices = new[] { new Vector3(-1, 0, -1), new Vector3(1, 0.5f, 1) };
		go.AddComponent<MeshFilter>().sharedMesh = mesh;
		go.AddComponent<MeshRenderer>();
		return go;
	}

	static void ToolbarButton(Component parent, string name, Component target, string function)
	{
		UIButtonMessage message = Child(parent, name, typeof(BoxCollider), typeof(UIButtonMessage)).GetComponent<UIButtonMessage>();
		message.target = target.gameObject;
		message.functionName = function;
	}

	static GameObject Template(string name)
	{
		GameObject holder = new GameObject(name + "Template");
		holder.SetActive(false);
		return Child(holder, name);
	}

	/// <summary>The file browser window: title, file list of text items, name input (save), OK and Cancel.</summary>
	static GameObject FileBrowserTemplate(string name, bool load)
	{
		GameObject window = Template(name);
		window.AddComponent<TXWindow>();
		FileBrowser browser = window.AddComponent<FileBrowser>();
		browser.IsLoad = load;
		Set(window.GetComponent<TXWindow>(), "titleLabel", Label(window, "Title", null));
		browser.FileList = Child(window, "FileList", typeof(UITable)).GetComponent<UITable>();
		GameObject item = Template("TextListItem");
		item.AddComponent<BoxCollider>();
		item.AddComponent<UIButton>();
		item.AddComponent<UIButtonMessage>().functionName = "OnItemSelected";
		Child(item, "Background", typeof(UISlicedSprite));
		Label(item, "Label", null);
		browser.TextListItem = item;
		if (!load) Child(window, "FileName", typeof(BoxCollider), typeof(UIInput));
		ToolbarButton(window.transform, "OKButton", browser, "OnOKClick");
		ToolbarButton(window.transform, "CancelButton", browser, "OnCancelClick");
		return window;
	}

	/// <summary>The inspector's head: the selected asset's thumb and name.</summary>
	static GameObject AssetInfoEditor()
	{
		GameObject editor = Template("SceneAssetInfoEditor");
		editor.AddComponent<SceneAssetEditor>();
		editor.AddComponent<UITransform>();
		GameObject content = Child(editor, "Content");
		Child(content, "Thumb", typeof(UISprite));
		Label(content, "Label", null);
		return editor;
	}

	/// <summary>The parts every component editor has: title row with its name and open/close arrow, content, bottom line.</summary>
	static GameObject ComponentEditorTemplate(string name, Type editorType)
	{
		GameObject editor = Template(name);
		editor.AddComponent(editorType);
		editor.AddComponent<UITransform>();
		editor.AddComponent<UITransformLink>();
		GameObject head = Child(editor, "Comp assets");
		Child(Child(head, "OpenCloseBtn", typeof(BoxCollider)), "Background", typeof(UISprite));
		Label(head, "ComponentName", null);
		Child(editor, "Content");
		Child(editor, "HorizontalLine").transform.localPosition = new Vector3(285, -120, 0);
		return editor;
	}

	static CheckboxButton Checkbox(GameObject parent, string name, Component target, string function)
	{
		CheckboxButton box = Child(parent, name, typeof(BoxCollider), typeof(CheckboxButton)).GetComponent<CheckboxButton>();
		Set(box, "checkmark", Child(box, "Checkmark", typeof(UISprite)).GetComponent<UISprite>());
		Set(box, "label", Label(box, "Label", null));
		box.GetComponent<CheckboxButton>().transform.Find("Label").GetComponent<UILabel>().text = name;
		// the editor's handlers take the box's object, as a button message sends it
		box.gameObject.AddComponent<UIButtonMessage>().target = target.gameObject;
		box.GetComponent<UIButtonMessage>().functionName = function;
		return box;
	}

	static GameObject DeployZoneEditorTemplate()
	{
		GameObject editor = ComponentEditorTemplate("DeployZoneCompEditor", typeof(DeployZoneCompEditor));
		DeployZoneCompEditor comp = editor.GetComponent<DeployZoneCompEditor>();
		GameObject content = editor.transform.Find("Content").gameObject;
		comp.squadToggles = Enumerable.Range(1, 4).Select(i => Checkbox(content, "Squad " + i, comp, "OnToggleSquad")).ToArray();
		comp.oneUnitOnlyBtn = Checkbox(content, "OneUnitOnly", comp, "OnToggleBoolBtn");
		comp.oneSquadOnlyBtn = Checkbox(content, "OneSquadOnly", comp, "OnToggleBoolBtn");
		return editor;
	}

	/// <summary>Editor pointer commands (see the top of this file); false when the command is not one of them.</summary>
	public static bool EditorClick(string arg, TextWriter output, out bool done)
	{
		done = false;
		if (ViewportCollider.Instance == null) return false;
		string[] w = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length >= 3 && w[0] == "viewport")
		{
			Held(w.Skip(3), true);
			ViewportPointer(Point(w[1], w[2]));
			UICamera.Click(ViewportCollider.Instance.gameObject);
			Held(w.Skip(3), false);
			return done = true;
		}
		if (w.Length < 5 || w[0] != "drag") return false;
		int to = Array.IndexOf(w, "to");
		if (to < 2 || w.Length < to + 3) { output.WriteLine("click drag <name | x z> to <x> <z> [shift] [ctrl]"); return true; }
		Held(w.Skip(to + 3), true);
		GameObject pressed = ViewportCollider.Instance.gameObject;
		if (to == 3) ViewportPointer(Point(w[1], w[2]));
		else pressed = UnityEngine.Object.FindObjectsOfType<Collider>().Select(c => c.gameObject).FirstOrDefault(g => g.name == w[1]);
		if (pressed == null) { output.WriteLine("nothing named " + w[1] + " to drag"); return true; }
		UICamera.currentTouchID = -1;
		UICamera.currentTouch.pressed = pressed;
		UICamera.Notify(pressed, "OnPress", true);
		Vector3 start = Input.mousePosition;
		UICamera.Notify(pressed, "OnDrag", Vector2.one);
		ViewportPointer(Point(w[to + 1], w[to + 2]));
		UICamera.Notify(pressed, "OnDrag", (Vector2)(Input.mousePosition - start));
		EngineLoop.Run(0.5f, 1f / 30f);
		UICamera.Notify(pressed, "OnPress", false);
		UICamera.currentTouch.pressed = null;
		Held(w.Skip(to + 3), false);
		return done = true;
	}

	/// <summary>Holds (or releases) the named modifier keys, shift and ctrl, for the frames of a pointer command.</summary>
	static void Held(System.Collections.Generic.IEnumerable<string> keys, bool down)
	{
		foreach (string k in keys) Input.SetKey(k == "shift" ? KeyCode.LeftShift : KeyCode.LeftControl, down);
		EngineLoop.Run(0.1f, 1f / 30f);
	}

	static Vector3 Point(string x, string z)
	{
		return new Vector3(float.Parse(x, CultureInfo.InvariantCulture), 0, float.Parse(z, CultureInfo.InvariantCulture));
	}

	/// <summary>The mouse over the ground point as the viewport camera sees it (NGUI's last touch too).</summary>
	static void ViewportPointer(Vector3 world)
	{
		Input.SetMousePosition(Camera.main.WorldToScreenPoint(world));
		UICamera.lastTouchPosition = Input.mousePosition;
	}
}

/// <summary>An item of the editor's assets panel: a press picks its asset up for the placing tool, the release over the
/// viewport drops it there.</summary>
public class EditorAssetItem : MonoBehaviour
{
	public string AssetId;

	void OnPress(bool isDown)
	{
		if (isDown) EvteLio.TXEditor.Viewport.PlaceSceneAssetTool.Instance.SetCurrentAsset(new SceneAsset(Asset.GetAssetFromId(new Guid(AssetId))));
		else ViewportCollider.Instance.OnDragEnd();
	}
}

/// <summary>The editor's menu entries that take more than a message to one manager.</summary>
public class EditorMenu : MonoBehaviour
{
	void OnNew() { SceneManager.Instance.ResetScene(true); }
	void OnLoad() { SceneManager.Instance.OpenLoadSceneDialog(EditorMode.Normal); }
	void OnGroup() { CommandStack.Instance.AddCommand(new GroupSelection(false)); }
	void OnUngroup() { CommandStack.Instance.AddCommand(new GroupSelection(true)); }
	void OnLoadPiece() { SceneManager.Instance.OpenLoadSceneDialog(EditorMode.Piece); }
	void OnSavePiece() { EndlessModeEditor.Instance.SavePiece(); }
}
