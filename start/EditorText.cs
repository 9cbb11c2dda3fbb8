// What the level editor shows, as text: the file name, the tool and its hint, the undo stack, the assets panel, the
// placed assets (id, position, rotation, selection, their components' state and links), the inspector's editors and
// the open file browser windows with their items.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using EvteLio.TXEditor;
using UnityEngine;

/// <summary>
/// Writes the editor's state as text from the singletons the editor scene sets up (UIBackground,
/// MenuManager, EndlessModeEditor, CommandStack, ViewportToolManager, SelectionManager,
/// SceneManager), so Show needs that scene loaded, as none of them is checked for null.
/// </summary>
public static class EditorText
{
	/// <summary>
	/// Up to two decimals, trailing zeros dropped, with a dot in any culture: 2.5f gives "2.5", 3f
	/// gives "3", 1.456f gives "1.46".
	/// </summary>
	static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

	public static void Show(TextWriter output)
	{
		output.WriteLine("scene " + GameScenes.EditorScene + ", " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s");
		// The piece name is added only when it is not empty, and its type only when the piece
		// definition is set as well.
		output.WriteLine("file: " + UIBackground.Instance.FileInfoText.text + ", mode " + MenuManager.Instance.Mode
			+ (EndlessModeEditor.Instance.PieceName != "" ? ", piece " + EndlessModeEditor.Instance.PieceName : "")
			+ (EndlessModeEditor.Instance.PieceName != "" && EndlessModeEditor.Instance.PieceDef != null ? " (" + EndlessModeEditor.Instance.PieceDef.PieceType + ")" : ""));
		output.WriteLine("tool: " + ViewportToolManager.Instance.CurrentViewportTool + " (" + ToolsInfoText.Instance.GetComponent<UILabel>().text + ")");
		string stack = CommandStack.Instance.ToString();
		// Lines of the stack's text that have a value after ": " and don't start with "Can" are
		// entries, each cut after its first space ("0: PlaceAsset" gives "PlaceAsset"); the "Can"
		// lines follow the semicolon, and since Aggregate has no seed, at least one must be
		// present.
		output.WriteLine("undo: " + string.Join(", ", stack.Split('\n').Where(l => l.Contains(": ") && !l.EndsWith(": ") && !l.StartsWith("Can")).Select(l => l.Substring(l.IndexOf(' ') + 1)))
			+ "; " + stack.Split('\n').Where(l => l.StartsWith("Can")).Aggregate((a, b) => a + ", " + b));
		Transform panel = UIBackground.Instance.transform.Find("Normal UI/PanelsAnchor/Assets Panel");
		// The items are listed only while the panel is active in the hierarchy, each with the name
		// of the asset its id resolves to.
		if (panel.gameObject.activeInHierarchy)
			output.WriteLine("Assets Panel: " + string.Join(", ", panel.GetComponentsInChildren<EditorAssetItem>().Select(i => i.name + " (" + Asset.GetAssetFromId(new System.Guid(i.AssetId)).Name + ")")));
		output.WriteLine("Toolbar: " + string.Join(", ", UIBackground.Instance.transform.Find("Toolbar").Cast<Transform>().Select(t => t.name)));
		output.WriteLine("placed:");
		// Containers held in the selection container are listed after those placed in the scene
		// container.
		foreach (SceneAssetContainer c in SceneManager.Instance.SceneContainer.GetComponentsInChildren<SceneAssetContainer>()
			.Concat(SelectionManager.Instance.SelectionContainer.GetComponentsInChildren<SceneAssetContainer>()))
			ShowAsset(c, output);
		foreach (SceneAssetEditor head in Object.FindObjectsOfType<SceneAssetEditor>())
			output.WriteLine("Inspector: " + head.transform.Find("Content/Label").GetComponent<UILabel>().text);
		// FindObjectsOfType returns only active objects, so the inactive templates built with the
		// scene stay out of the list.
		foreach (ComponentEditorBase editor in Object.FindObjectsOfType<ComponentEditorBase>())
		{
			output.WriteLine("  " + editor.GetType().Name + " " + editor.Name);
			foreach (CheckboxButton box in editor.GetComponentsInChildren<CheckboxButton>())
				output.WriteLine("    checkbox " + box.name + (box.Checked ? " [x]" : " [ ]") + (box.IsEnabled ? "" : " [off]"));
		}
		foreach (FileBrowser browser in Object.FindObjectsOfType<FileBrowser>())
		{
			output.WriteLine("window " + browser.GetComponent<TXWindow>().Title);
			foreach (Transform item in browser.FileList.transform)
				output.WriteLine("  item " + item.name + ": " + item.GetComponentInChildren<UILabel>().text);
			// Only the save browser is built with a name input; load browsers have none and skip
			// this line.
			UIInput input = browser.GetComponentInChildren<UIInput>();
			if (input != null) output.WriteLine("  input " + input.name + ": " + input.value);
		}
	}

	static void ShowAsset(SceneAssetContainer c, TextWriter output)
	{
		SceneAsset a = c.SceneAsset;
		// A container without an asset writes nothing, not even its components.
		if (a == null) return;
		Vector3 p = c.transform.position, r = c.transform.eulerAngles;
		string group = a.Asset.SubAssets.Length > 0 ? " group of " + string.Join(", ", a.Asset.SubAssets.Select(s => s.Asset.Name + " at " + F(s.Offset.x) + "," + F(s.Offset.z))) : "";
		// Any container whose direct parent is not the scene container, a selected one or one
		// nested in a group, is marked carried.
		output.WriteLine("  " + a.UId + " " + (a.Asset.Name ?? "") + group + " at " + F(p.x) + "," + F(p.y) + "," + F(p.z) + " rot " + F(r.y)
			+ (SelectionManager.Instance.IsSelected(a) ? " [selected]" : "") + (c.transform.parent != SceneManager.Instance.SceneContainer ? " [carried]" : ""));
		foreach (SceneComponent sc in c.GetComponentsInChildren<SceneComponent>())
		{
			// Linked and TileOffsets are left out of the state; the links follow on their own,
			// only when more than one is listed.
			string state = sc is IEditableComponent e ? string.Join(" ", e.GetComponentState().Where(kv => kv.Key != "Linked" && kv.Key != "TileOffsets")
				.Select(kv => kv.Key + "=" + Value(kv.Value))) : sc is ConnectorMarker m ? "ConnectorType=" + m.ConnectorType : "";
			string links = sc.Linked != null && sc.Linked.Count > 1 ? " linked " + string.Join(",", sc.Linked.Select(l => l.ID)) : "";
			output.WriteLine("    " + sc.GetType().Name + " " + sc.ID + " " + state + links);
		}
	}

	static string Value(object v)
	{
		// A bool array prints one digit per entry: {true, false, true} gives "101"; null gives an
		// empty string.
		if (v is bool[] b) return string.Join("", b.Select(x => x ? "1" : "0"));
		return v?.ToString() ?? "";
	}
}
