using UnityEngine;

/// <summary>
/// The level editor's main menu: which kind of file is edited (a whole level or an endless mode
/// piece) and the file browser prefabs for saving and loading.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public GameObject FileBrowserSavePrefab;
    public GameObject FileBrowserLoadPrefab;

    [SerializeField]
    private EditorMode mode = EditorMode.Normal;

    public static MenuManager Instance { get; private set; }

    public EditorMode Mode
    {
        get { return mode; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetEditorMode(EditorMode editorMode)
    {
        mode = editorMode;
    }
}
