using System.IO;
using UnityEngine;
using EvteLio.TXEditor;

/// <summary>
/// File browser window
/// 
/// This is the window class to manage load and
/// save dialogs.
/// </summary>
public class FileBrowser : MonoBehaviour 
{
	/// <summary>
	/// Gets or sets the file extension with a dot preceding.
	/// </summary>
	/// <value>The file extension ie. ".txt"</value>
	public string FileExtension = ".xml";

	/// <summary>
	/// Whether this dialog is used for loading.
	/// Else it will be used for saving.
	/// </summary>
	public bool IsLoad = true;

	/// <summary>
	/// UITable containing list of directories and files.
	/// </summary>
	public UITable FileList;

	/// <summary>
	/// The found directory list item.
	/// </summary>
	public GameObject TextListItem;

	// The last selected file browser item
	private UIButton		selectedItem;
	// The file name
	private string 			currentFileName = string.Empty;
	// The path of the directory
	private string 			filePath = string.Empty;
	// The current mode
	private static EditorMode		mode;

	/// <summary>
	/// Init the TXWindow and the file list.
	/// </summary>
	/// <param name="openMode">Open mode (either level editor mode or endlessmode editor)</param>
	public void Init(EditorMode openMode)
	{
		mode = openMode;

		// Set window title
		TXWindow win = GetComponent<TXWindow>();
		if (mode == EditorMode.Normal)
		{
			if (IsLoad)	win.Title = "Load level";
			else win.Title = "Save level";
			
			filePath = SceneManager.Instance.SceneSavesPath;
			OpenDirectory(filePath);
		}
		else
		{
			if (IsLoad)	win.Title = "Load piece";
			else win.Title = "Save piece";
			
			OpenLevelPieces();
		}
	}
	
	/// <summary>
	/// Show a list of files and directories of the specified path
	/// </summary>
	/// <param name="path">Path.</param>
	/// <param name="extension">Extension.</param>
	/// <param name="showDirectories">If we want to show directories like file system browser.</param>
	private void ShowFileList(string path, string extension, bool showDirectories)
	{
		// destroy child objects already in the list
		int i = FileList.transform.childCount;
		// Children are destroyed immediately, from last to first, so that Reposition below sees
		// only the new items.
		while (i > 0)
		{
			i--;
			DestroyImmediate(FileList.transform.GetChild(i).gameObject);
		}

		// get length of dataPath
		int offset = (Application.dataPath + "/" + path).Length + 1;

		// create new gameobject
		GameObject item = null;

		// if we're browsing directories we need to get directories as well
		if (showDirectories)
		{
			// get all the directores from the folder
			string[] directories = Directory.GetDirectories(Application.dataPath + "/" + path);

			// create an extra folder for jumping up in the directory hierarchy
			item = NGUITools.AddChild(FileList.gameObject, TextListItem);
			// Item names carry the meaning. "/.." goes up a level, a leading "/" marks a
			// directory, and anything else is a file name with its extension.
			item.name = "/..";
			item.GetComponentInChildren<UILabel>().text = "/..";
			item.GetComponent<UIButtonMessage>().target = gameObject;

			// add all directories to the list
			foreach (string dir in directories)
			{
				item = NGUITools.AddChild(FileList.gameObject, TextListItem);
				// The offset strips "dataPath/path/", so dir holds only the entry name.
				string itemName = dir.Substring(offset);
				item.name = "/" + itemName;
				item.GetComponentInChildren<UILabel>().text = "/" + itemName;
				item.GetComponent<UIButtonMessage>().target = gameObject;
			}
		}

		// Add a list item for each file
		string[] fileList = Directory.GetFiles(Application.dataPath + "/" + path, "*" + extension);
		foreach (string file in fileList)
		{
			// for some reason Directory.GetFiles returns a orphaned, empty file which has name identical to extension
			// we don't need it in the list
			string fileName = file.Substring(offset);
			// An entry whose name equals the extension alone is skipped.
			if (fileName != extension)
			{
				// create a list item
				item = NGUITools.AddChild(FileList.gameObject, TextListItem);
				item.name = fileName;

				// remove extension
				fileName = fileName.Remove(fileName.LastIndexOf('.'));

				// update label in list item
				item.GetComponentInChildren<UILabel>().text = fileName;
				item.GetComponent<UIButtonMessage>().target = gameObject;
			}
		}

		// reposition list items
		FileList.Reposition();
	}
	
	/// <summary>
	/// Open level pieces for browsing.
	/// </summary>
	private void OpenLevelPieces()
	{
		ShowFileList("Resources/" + EndlessModeEditor.PiecePrefabsPath, ".prefab", false);
	}

	/// <summary>
	/// Switch to the directory in path browser
	/// </summary>
	/// <param name="path">Path.</param>
	private void OpenDirectory(string path)
	{
		ShowFileList(path, FileExtension, true);
	}

	/// <summary>
	/// Called when a file or directory is selected on the list.
	/// </summary>
	/// <param name="sender">Sender.</param>
	public void OnItemSelected(GameObject sender)
	{
		// mode is static so the static close callbacks can tell which editor the dialog was opened
		// for.
		currentFileName = sender.name;
		
		if (currentFileName == "/..")
		{
			// one directory up
			int slash = filePath.LastIndexOf('/');
			if (slash >= 0) filePath = filePath.Substring(0, slash);
			OpenDirectory(filePath);
			return;
		}
		
		if (currentFileName[0] == '/')
		{
			// browse directory
			filePath += currentFileName;
			OpenDirectory(filePath);
			return;
		}
		
		if (IsLoad)
		{
			// Only one item stays highlighted. The previous one is re-enabled before the new one
			// is disabled.
			if (selectedItem != null) selectedItem.enabled = true;
			
			selectedItem = sender.GetComponent<UIButton>();
			selectedItem.enabled = false; // hilite item

			// switch item to hilite sprite
			selectedItem.GetComponentInChildren<UISlicedSprite>().spriteName = "HiliteBackDown";
		}
		else
		{
			// insert filename in text field
			GetComponentInChildren<UIInput>().value = currentFileName.Remove(currentFileName.LastIndexOf('.'));
		}
	}
	
	/// <summary>
	/// OnOKClick handler. Closes the dialog and returns the selected path
	/// </summary>
	public void OnOKClick()
	{
		if (!IsLoad)
			currentFileName = GetComponentInChildren<UIInput>().value + FileExtension;

		// In load mode, pressing OK with no selection returns the directory followed by a trailing
		// "/".
		GetComponent<TXWindow>().Close(filePath + "/" + currentFileName);
	}

	/// <summary>
	///  OnCancelClick handler. Closes the dialog without returning a path.
	/// </summary>
	public void OnCancelClick()
	{
		GetComponent<TXWindow>().Close(string.Empty);
	}

	/// <summary>
	/// Callback function when save scene menu closes, with associated filename.
	/// </summary>
	/// <param name="filename">Filename.</param>
	public static void OnSaveSceneClose(object filename)
	{
		// Cancel passes an empty string, and this check turns it into a no-op.
		string filePath = filename.ToString();
		if (!string.IsNullOrEmpty(filePath))
		{
			SceneManager.Instance.SaveSceneAs(filePath);
		}
	}
	
	/// <summary>
	/// Callback function when load scene menu closes, with associated filename.
	/// </summary>
	/// <param name="filename">Filename.</param>
	public static void OnLoadSceneClose(object filename)
	{
		string filePath = filename.ToString();
		if (!string.IsNullOrEmpty(filePath))
		{
			// The editor mode is switched before loading, so the file goes to the matching editor.
			MenuManager.Instance.SetEditorMode(mode);

			if (mode == EditorMode.Normal)
			{
				SceneManager.Instance.LoadSceneAs(filePath);
			}
			else
			{
				EndlessModeEditor.Instance.LoadPiece(filePath);
			}
		}
	}

}
