/*
 * Builds, saves and loads level scenes for both the editor and the game, with one shared object
 * kept in Instance. Saving walks the components under SceneContainer and writes scene assets,
 * per-tile metadata, fixed level settings, mission data and model nodes into one XML document.
 * Loading clears the scene through ResetScene, rebuilds assets from that XML and then relinks
 * components by ID. Grid size and tile IDs come from bounds cached in _sceneBounds, which saves
 * and loads clear first so they reflect the current layout. IsInGame switches most methods between
 * the editor behaviour and a reduced in-game path.
 */
using System.Collections.Generic;
using System.Xml;
using EvteLio.MissionControlSystem;
using EvteLio.SpaceHulk.View;
using EvteLio.TXEditor;
using GarroTix;
using GarroTix.Core;
using UnityEngine;

/// <summary>
/// EDIT MODE - SCENE MANAGER
/// The class contains everything related to the creation of the scene (both in-game and within the editor),
/// from loading and saving levels to combat simulation. It pretty much makes every single scene in the engine.
/// So most of the functions here are used all across the engine making it one of the most important and lengthy scripts.
/// </summary>
public class SceneManager : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// LayerName for all temporary assets (ment to be removed after a new map has been loaded)
    /// </summary>
    public readonly string TempLayer = "EL-AL";

    #endregion Constants

    #region Variables

    /// <summary>
    /// Path to load not only *.XML files but also SceneAssets .. in-game OnLoadScene
    /// </summary>
    public string SceneSavesPath = "Resources/Data/LevelSaves";

    // To be used in-game OnLookingForSave, this variable contains folder to search for the savedGames
    public string GameSceneSavesPath = string.Empty;

    /// <summary>
    /// Name of container which will contain all scene's assets
    /// </summary>
    public Transform SceneContainer;

    /// <summary>
    /// Prefab with basic level lighting
    /// </summary>
    public GameObject BasicLightingPrefab;

    /// <summary>
    /// Name of the scene's prefab (ground, bridge and walls)
    /// </summary>
    public string ScenePrefab = string.Empty;

    /// <summary>
    /// Chooses the in-game path in Init, SetVisibilityByTag, InstantiateScene and ResetScene; in
    /// the game, scene assets are not instantiated from XML, and tagged editor parts are destroyed
    /// instead of hidden.
    /// </summary>
    public bool IsInGame = true;

    public IDManager IDManager; //container with all identified objects

    public TriggerBoxManager TriggerBoxManager;  // container of all trigger boxes

    /// <summary>
    /// The prefab of the map victory screen
    /// </summary>
    public string WinPrefab { get; set; }

    /// <summary>
    /// Grid bounds computed lazily by GetSceneBounds; null means not yet computed. SaveSceneAs,
    /// LoadPiece and ResetScene set it back to null so a changed layout is measured again.
    /// </summary>
    private System.Nullable<Rect> _sceneBounds;

    /// <summary>
    /// Visibility per editor tag, filled with three true entries by Init and updated by
    /// SetVisibilityByTag.
    /// </summary>
    public Dictionary<string, bool> TagFilter = new Dictionary<string, bool>();

    public SceneInfo Info { get; set; }

    private string _sceneName = string.Empty;
    /// <summary>
    /// Backs Modified; changing it re-runs the SceneName setter so the displayed name gains or
    /// loses its trailing asterisk.
    /// </summary>
    private bool _modified;

    #endregion Variables

    public static SceneManager Instance { get; private set; }

    private void Awake()
    {
        this.Init();
    }

    /// <summary>
    /// Makes this the shared Instance and gives it fresh ID and trigger box managers and an empty
    /// SceneInfo. Dictionary.Add throws on a key already present, so a second Init on the same
    /// object fails at the tag filter. The mission control system is initialised here only in the
    /// editor.
    /// </summary>
    public void Init()
    {
        Debug.LW("Called init on SceneManager");

        SceneManager.Instance = this;
        this.IDManager = new IDManager();
        this.TriggerBoxManager = new TriggerBoxManager();
        this.TagFilter.Add("Model", true);
        this.TagFilter.Add("Markup", true);
        this.TagFilter.Add("Obstruction", true);

        this.WinPrefab = string.Empty;
        this.Info = new SceneInfo();

        if (!this.IsInGame)
        {
            MissionControlManager.Initialize();
        }
    }

    private void Start()
    {
        // Re-assigning the current name runs the setter, which writes the display name into the
        // UI.
        SceneName = _sceneName; // to trigger the file info
    }

    /// <summary>
    /// Setting it stores the name and, when UIBackground exists, shows it without the part from the
    /// last dot on, plus an asterisk while Modified. Example: "level1.xml" while modified shows
    /// "level1*"; a blank or whitespace-only name shows "[unknown]".
    /// </summary>
    public string SceneName
    {
        get
        {
            return _sceneName;
        }

        set
        {
            _sceneName = value;

            string showName = _sceneName;
            if(_sceneName.Trim() == string.Empty)
            {
                showName = "[unknown]";
            }
            else
            {
                int extensionIndex = showName.LastIndexOf('.');
                if (extensionIndex >= 0)
                {
                    showName = showName.Remove(extensionIndex);
                }
            }

            if (Modified)
            {
                showName += "*";
            }

            if(UIBackground.Instance != null)
            {
                UIBackground.Instance.FileInfoText.text = showName;
            }
        }
    }

    public bool Modified
    {
        get
        {
            return _modified;
        }

        set
        {
            _modified = value;
            this.SceneName = _sceneName;
        }
    }

    /// <summary>
    /// Records the choice in TagFilter, then matches renderers and colliders under SceneContainer
    /// against the tag prefixed with "Editor", so "Markup" matches objects tagged "EditorMarkup".
    /// In the editor they are only enabled or disabled. In the game they are destroyed, along with
    /// each matching renderer's MeshFilter, so the visible argument has no effect there and the
    /// parts do not come back.
    /// </summary>
    public void SetVisibilityByTag(string tag, bool visible)
    {
        this.TagFilter[tag] = visible;
        tag = "Editor" + tag;

        Renderer[] mrs = SceneManager.Instance.SceneContainer.GetComponentsInChildren<Renderer>();
        foreach (Renderer mr in mrs)
        {
            if(mr.CompareTag(tag))
            {
                if(this.IsInGame)
                {
                    GameObject.Destroy(mr.GetComponent<MeshFilter>());
                    GameObject.Destroy(mr);
                }
                else
                {
                    mr.enabled = visible;
                }
            }
        }

        Collider[] colliders = SceneManager.Instance.SceneContainer.GetComponentsInChildren<Collider>();
        foreach (Collider col in colliders)
        {
            if(col.CompareTag(tag))
            {
                if(this.IsInGame)
                {
                    GameObject.Destroy(col);
                }
                else
                {
                    col.enabled = visible;
                }
            }
        }
    }

    #region Save

    /// <summary>
    /// Creates XML node: <Scene \"/> - calls the *ToXml of every scene asset
    /// </summary>
    public XmlNode SceneToXml(XmlDocument doc)
    {
        XmlNode sceneNode = doc.CreateNode(XmlNodeType.Element, "Scene", string.Empty);

        // Offsets and prefab are written only in Normal and Piece modes; in any other mode the
        // Scene node has neither. In Normal mode the bounds rectangle's y axis carries world z, so
        // yMin becomes offsetZ.
        if(MenuManager.Instance.Mode == EditorMode.Normal)
        {
            Rect sceneBounds = this.GetSceneBounds();            
            sceneNode.Attributes.Append(doc.CreateAttribute("offsetX")).Value = sceneBounds.xMin.ToString();
            sceneNode.Attributes.Append(doc.CreateAttribute("offsetZ")).Value = sceneBounds.yMin.ToString();
            XmlHelper.SetAttribute(sceneNode, "prefab", this.ScenePrefab);
        }
        else if (MenuManager.Instance.Mode == EditorMode.Piece)
        {
            Vector3 sceneOffset = EndlessModeEditor.Instance.StartPointer.localPosition;
            sceneNode.Attributes.Append(doc.CreateAttribute("offsetX")).Value = sceneOffset.x.ToString();
            sceneNode.Attributes.Append(doc.CreateAttribute("offsetZ")).Value = sceneOffset.z.ToString();
            XmlHelper.SetAttribute(sceneNode, "prefab", EndlessModeEditor.Instance.PieceName);
        }

        // One SceneAsset child per container, in hierarchy order, each serialised by the asset
        // itself.
        SceneAssetContainer[] containers = SceneContainer.GetComponentsInChildren<SceneAssetContainer>();
        foreach (SceneAssetContainer container in containers)
        {
            sceneNode.AppendChild(container.SceneAsset.ToXMLNode(doc));
        }

        XmlHelper.SetAttribute(sceneNode, "winPrefab", this.WinPrefab);

        SceneComponent[] scenComponents = SceneContainer.GetComponentsInChildren<SceneComponent>();
        // Components in one link group share the same list object. Contains on a list of lists
        // compares by reference, so each shared list is collected once, however many members it
        // has.
        List<List<IEditableComponent>> _linkedComponents = new List<List<IEditableComponent>>();
        foreach (SceneComponent sc in scenComponents)
        {
            if (sc is IEditableComponent && sc.Linked != null && !_linkedComponents.Contains(sc.Linked))
            {
                _linkedComponents.Add(sc.Linked);
            }
        }

        foreach (List<IEditableComponent> c in _linkedComponents)
        {
            XmlNode linkedComponents = doc.CreateElement("LinkedComponents");

            string linkOut = string.Empty;

            // A list with a single member links nothing and is left out. IDs are joined with
            // commas and the final comma is cut, so IDs A, B and C give "A,B,C".
            if (c.Count > 1)
            {
                foreach (IEditableComponent co in c)
                {
                    linkOut += co.ID + ",";
                }
                linkedComponents.InnerText = linkOut.Substring(0, linkOut.Length - 1);

                sceneNode.AppendChild(linkedComponents);
            }
        }

        return sceneNode;
    }

    /// <summary>
    /// Writes a tiles node sized by GetGridSize and one t element per tile that holds at least one
    /// scene component. Each element is marked blocked, has four empty wall entries, and gets any
    /// metadata its components return. Elements are created lazily in tileNodes, indexed by tile
    /// ID, so several components on one tile share one element. Components whose position maps
    /// outside the grid are logged and skipped.
    /// </summary>
    public XmlNode TilesMetaToXml(XmlDocument doc)
    {
        XmlNode tilesNode = doc.CreateNode(XmlNodeType.Element, "tiles", string.Empty);

        int m, n;
        SceneManager.GetGridSize(out m, out n);

        tilesNode.Attributes.Append(doc.CreateAttribute("m")).Value = m.ToString();
        tilesNode.Attributes.Append(doc.CreateAttribute("n")).Value = n.ToString();
        tilesNode.Attributes.Append(doc.CreateAttribute("blockedByDefault")).Value = bool.TrueString;

        Debug.LW("Grid size is " + m + ":" + n);

        XmlNode[] tileNodes = new XmlNode[m * n];

        SceneComponent[] scenComponents = SceneContainer.GetComponentsInChildren<SceneComponent>();
        foreach (SceneComponent sc in scenComponents)
        {
            int i, j;
            int tileІd = GetTileIdByRealWorldPosition(sc.GetWorldPosition(), out i, out j);
            if (tileІd < 0 || tileІd >= tileNodes.Length)
            {
                Debug.LW("Omitting the tile metadata for component " + sc + " as it goes beyond the grid. Coordinates: " + i + ":" + j);
                continue;
            }

            if (tileNodes[tileІd] == null)
            {
                XmlNode tileNode = tilesNode.AppendChild(doc.CreateElement("t"));
                tileNode.Attributes.Append(doc.CreateAttribute("id")).Value = tileІd.ToString();
                tileNode.Attributes.Append(doc.CreateAttribute("pos")).Value = i + ":" + j;
                tileNode.Attributes.Append(doc.CreateAttribute("b")).Value = bool.TrueString;
                tileNode.Attributes.Append(doc.CreateAttribute("w0")).Value = "None_North";
                tileNode.Attributes.Append(doc.CreateAttribute("w1")).Value = "None_East";
                tileNode.Attributes.Append(doc.CreateAttribute("w2")).Value = "None_South";
                tileNode.Attributes.Append(doc.CreateAttribute("w3")).Value = "None_West";

                tileNodes[tileІd] = tileNode;
            }

            // The component receives its tile element and may return null when it has nothing to
            // add; the MetaObjects child is created only for the first non-null result.
            XmlNode metaObject = sc.ToMetaXml(tileNodes[tileІd]);
            if (metaObject != null)
            {
                XmlNode metaObjects = tileNodes[tileІd].SelectSingleNode("MetaObjects");
                if (metaObjects == null)
                {
                    metaObjects = doc.CreateElement("MetaObjects");
                    tileNodes[tileІd].AppendChild(metaObjects);
                }

                metaObjects.AppendChild(metaObject);
            }
        }

        return tilesNode;
    }

    /// <summary>
    /// Collects each component's model XML in hierarchy order, skipping components that return
    /// null.
    /// </summary>
    public XmlNode ModelToXml(XmlDocument doc)
    {
        XmlNode modelNode = doc.CreateNode(XmlNodeType.Element, "Model", string.Empty);

        SceneComponent[] scenComponents = SceneContainer.GetComponentsInChildren<SceneComponent>();
        foreach (SceneComponent sc in scenComponents)
        {
            XmlNode modelObject = sc.ToModelXml(doc);
            if (modelObject != null)
            {
                modelNode.AppendChild(modelObject);
            }
        }

        return modelNode;
    }

    /// <summary>
    /// Tiles are 2 units square. In the game or in Normal editor mode, rows m come from the bounds
    /// height and columns n from the width, so 20 by 30 gives m 10 and n 15. Piece mode counts
    /// tiles between the start and end pointers inclusively, so a z distance of 8 gives m = 1 + 4 =
    /// 5.
    /// </summary>
    public static void GetGridSize(out int m, out int n)
    {
        float unit = 2f;

        if (Manager.SceneManager.IsInGame || MenuManager.Instance.Mode == EditorMode.Normal)
        {
            Rect bounds = Manager.SceneManager.GetSceneBounds();
            m = Mathf.RoundToInt(bounds.height / unit);
            n = Mathf.RoundToInt(bounds.width / unit);
        }
        else
        {
            m = 1 + Mathf.RoundToInt(Mathf.Abs(EndlessModeEditor.Instance.EndPointer.position.z - EndlessModeEditor.Instance.StartPointer.position.z) / unit);
            n = 1 + Mathf.RoundToInt(Mathf.Abs(EndlessModeEditor.Instance.EndPointer.position.x - EndlessModeEditor.Instance.StartPointer.position.x) / unit);
        }
    }

    /// <summary>
    /// Overload for callers that need only the ID and not the tile coordinates.
    /// </summary>
    public int GetTileIdByRealWorldPosition(Vector3 pos)
    {
        int i, j;
        return this.GetTileIdByRealWorldPosition(pos, out i, out j);
    }

    /// <summary>
    /// In the game the tile comes from GameManager's grid, and its own ID is returned without the
    /// range check below; when no tile is found it logs an error and returns -1. In the editor the
    /// grid origin is the bounds corner (xMin, 0, yMax) or the piece start corner, and IDs count
    /// row by row: with n 15, i 2 and j 3 the ID is 15 × 2 + 3 = 33. Coordinates outside the m by n
    /// grid give -1, while i and j keep their computed values.
    /// </summary>
    public int GetTileIdByRealWorldPosition(Vector3 pos, out int i, out int j)
    {
        i = j = -1;
        int m, n;
        SceneManager.GetGridSize(out m, out n);

        if (Manager.SceneManager.IsInGame)
        {
            GarroTix.NetworkedCombatSystem.GridTile tile = GameManager.Instance.Grid.GetTile(pos);
            if(tile != null)
            {
                i = tile.IPos;
                j = tile.JPos;
                return tile.GetId();
            }
            else
            {
                Debug.LogError("Cannot find tile by position: " + pos);
                return -1;
            }
        }
        else
        {
            if (MenuManager.Instance.Mode == EditorMode.Normal)
            {
                Rect bounds = this.GetSceneBounds();
                Grid.GetTilePosition(pos, new Vector3(bounds.xMin, 0, bounds.yMax), 2f, out i, out j);
            }
            else
            {
                Grid.GetTilePosition(pos, EndlessModeEditor.Instance.StartCornerPosition, 2f, out i, out j);
            }
        }

        int id = n * i + j;
        if (i < 0 || j < 0 || i >= m || j >= n)
        {
            return -1;
        }
        else
        {
            return id;
        }
    }

    /// <summary>
    /// Writes fixed LevelMetadata and MissionMetadata entries. No value comes from the current
    /// scene except TempLayer, which serves as both the mission entry's layer and its mission ID.
    /// </summary>
    public XmlNode SceneSettingsToXml(XmlDocument doc)
    {
        XmlNode objNode = doc.CreateElement("objects");

        XmlNode metaObjectsNode = objNode.AppendChild(doc.CreateElement("MetaObjects"));
        XmlNode settingsNode = metaObjectsNode.AppendChild(doc.CreateElement("Meta"));
        settingsNode.Attributes.Append(doc.CreateAttribute("Type")).Value = "LevelMetadata";
        settingsNode.Attributes.Append(doc.CreateAttribute("Layer")).Value = "Default";
        settingsNode.Attributes.Append(doc.CreateAttribute("levelName")).Value = "LVL_4_NAME";
        settingsNode.Attributes.Append(doc.CreateAttribute("em_EL-AL")).Value = bool.TrueString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_SU-AL")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_SU-ON")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_AM-DE")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_AM-CA")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_AM-CO")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_AM-ES")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_LO-OB")).Value = bool.FalseString;
        settingsNode.Attributes.Append(doc.CreateAttribute("em_MP-DM")).Value = bool.FalseString;        

        settingsNode = metaObjectsNode.AppendChild(doc.CreateElement("Meta"));
        settingsNode.Attributes.Append(doc.CreateAttribute("Type")).Value = "MissionMetadata";
        settingsNode.Attributes.Append(doc.CreateAttribute("Layer")).Value = this.TempLayer;
        settingsNode.Attributes.Append(doc.CreateAttribute("missionId")).Value = this.TempLayer;
        settingsNode.Attributes.Append(doc.CreateAttribute("missionTeaser")).Value = string.Empty;
        settingsNode.Attributes.Append(doc.CreateAttribute("missionBrief")).Value = string.Empty;
        settingsNode.Attributes.Append(doc.CreateAttribute("minUnits")).Value = string.Empty;
        settingsNode.Attributes.Append(doc.CreateAttribute("maxUnits")).Value = string.Empty;

        return objNode;
    }

    /// <summary>
    /// The bounds start as a zero-size box at the origin, so the origin is always inside them, and
    /// then grow to enclose every component's position. Corner and size pass through MatrixPosition
    /// and are scaled by 2, and width and height each gain 2 more. The result is cached until
    /// _sceneBounds is cleared.
    /// </summary>
    public Rect GetSceneBounds()
    {
        if (!_sceneBounds.HasValue)
        {
            Bounds full = new Bounds(Vector3.zero, Vector3.zero);

            SceneComponent[] scs = SceneContainer.GetComponentsInChildren<SceneComponent>();
            foreach (SceneComponent sc in scs)
            {
                full.Encapsulate(sc.transform.position);
            }

            MatrixPosition offset = new MatrixPosition(new Vector3(full.min.x, 0, full.min.z));
            MatrixPosition size = new MatrixPosition(new Vector3(full.size.x, 0, full.size.z));

            _sceneBounds = new Rect(offset.n * 2, offset.m * 2, size.n * 2 + 2, size.m * 2 + 2);
        }
        return _sceneBounds.Value;
    }

    /// <summary>
    /// On save button pressed \ F5
    /// </summary>
    public void SaveScene()
    {
        // A scene that was never named opens the Save As browser; otherwise the file is
        // overwritten under its current name.
        if (this.SceneName == string.Empty)
        {
            this.OpenSaveSceneAsDialog();
        }
        else
        {
            this.SaveSceneAs(this.SceneName);
        }
    }

    /// <summary>
    /// FileBrowser.OnSaveSceneClose is passed as the close callback and receives the chosen file.
    /// </summary>
    public void OpenSaveSceneAsDialog()
    {        
        TXWindow fileBrowser = TXPanel.OpenPanel(MenuManager.Instance.FileBrowserSavePrefab, FileBrowser.OnSaveSceneClose, true) as TXWindow;
        fileBrowser.CenterOnScreen();
        FileBrowser comp = fileBrowser.GetComponent<FileBrowser>();
        comp.Init(EditorMode.Normal);
    }

    public void OpenLoadSceneDialog(EditorMode mode)
    {
        TXWindow fileBrowser = TXPanel.OpenPanel(MenuManager.Instance.FileBrowserLoadPrefab, FileBrowser.OnLoadSceneClose, true) as TXWindow;
        fileBrowser.CenterOnScreen();
        FileBrowser comp = fileBrowser.GetComponent<FileBrowser>();
        comp.Init(mode);
    }

    /// <summary>
    /// Called by file browser after opening the file
    /// </summary>
    /// <param name="filename"></param>
    public void SaveSceneAs(string filename)
    {
        // Cleared so the bounds, and with them the offsets, grid size and tile IDs written below,
        // reflect the current layout.
        this._sceneBounds = null;

        XmlDocument doc = new XmlDocument();
        XmlNode levelNode = doc.CreateNode(XmlNodeType.Element, "level", string.Empty);
        levelNode.Attributes.Append(doc.CreateAttribute("version")).Value = "2.5";
        doc.AppendChild(levelNode);

        // The level's children are appended in a fixed order: scene, tiles, settings, mission
        // settings, model, info and special entity values.
        XmlNode sceneNode = this.SceneToXml(doc);
        levelNode.AppendChild(sceneNode);

        XmlNode tilesNode = this.TilesMetaToXml(doc);
        levelNode.AppendChild(tilesNode);

        XmlNode settingsNode = this.SceneSettingsToXml(doc);
        levelNode.AppendChild(settingsNode);

        XmlNode missionSettings = MissionSettings.Instance.ToXml(doc);
        levelNode.AppendChild(missionSettings);

        XmlNode modelNode = this.ModelToXml(doc);
        levelNode.AppendChild(modelNode);

        XmlNode levelInfoNode = this.Info.ToXml(doc);
        levelNode.AppendChild(levelInfoNode);

        XmlNode specialEntityNode = MissionControlManager.Instance.SpecialEntityValuesToXml(doc);
        levelNode.AppendChild(specialEntityNode);

        // The file name is relative to Application.dataPath. The scene takes the new name only
        // after doc.Save returns, so a failed save leaves the old name in place.
        string path = Application.dataPath + "/" + filename;
        doc.Save(path);
        this.SceneName = filename;

        // Bake AI path
        string TAG = "Resources/Data/Levels/";
        // Only files under Resources/Data/Levels get baked path data. The mission key is the rest
        // of the path without ".xml", so ".../Resources/Data/Levels/Campaign/m1.xml" gives
        // "Campaign/m1".
        int level_id = filename.LastIndexOf(TAG);
        if (level_id >= 0)
        {
            Debug.LW("Baking AI Path...");

            string missionKey = filename.Substring(level_id + TAG.Length).Replace(".xml", string.Empty);

            GameController.InitGlobal();

            // The combat model is built for this mission key as a normal P2P game so that its grid
            // exists; the baked data is saved under the same key, and Remove is then called.
            GarroTix.NetworkedCombatSystem.Model.WorldModel.Instance.GenerateUnits();
            GarroTix.NetworkedCombatSystem.Combat.Model = new GarroTix.NetworkedCombatSystem.Model.SHModel();
            GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.Init(missionKey, GameType.P2P, GameMode.Normal, GameDifficulty.Normal, 0, true, null);

            if (GarroTix.NetworkedCombatSystem.Model.SHModel.Instance.Grid != null)
            {
                GarroTix.NetworkedCombatSystem.GameActions.BakedTilesData.Instance.Bake();
                GarroTix.NetworkedCombatSystem.GameActions.BakedTilesData.Instance.Save(missionKey);
                GarroTix.NetworkedCombatSystem.GameActions.BakedTilesData.Instance.Remove();
            }
            else
            {
                Debug.LW("Grid data is not baked because the grid is not initialized. Check you use the file name that matches the existing scene: " + filename);
            }
        }

        Debug.LW("Saved: " + path);
    }

    #endregion

    /// <summary>
    /// Example: piece "corner" maps to dataPath/Resources/, then PieceDataPath, then "/corner.xml".
    /// </summary>
    public string GetPieceXmlPath(string pieceName)
    {
        return Application.dataPath + "/Resources/" + EndlessModeEditor.PieceDataPath + "/" + pieceName + ".xml";
    }

    /// <summary>
    /// A scene with no components is refused, and any existing file is left as it is. Unlike
    /// SaveSceneAs, this writes only the scene, tiles and special entity nodes, sets no version,
    /// and does not clear the cached bounds first.
    /// </summary>
    public void SavePiece(string pieceName)
    {
        if(this.SceneContainer.GetComponentsInChildren<SceneComponent>().Length == 0)
        {
            Debug.LogError("No scene components found. Will not save.");
            return;
        }

        XmlDocument doc = new XmlDocument();
        XmlNode levelNode = doc.CreateNode(XmlNodeType.Element, "level", string.Empty);
        doc.AppendChild(levelNode);

        XmlNode sceneNode = this.SceneToXml(doc);
        levelNode.AppendChild(sceneNode);

        XmlNode tilesNode = this.TilesMetaToXml(doc);
        levelNode.AppendChild(tilesNode);

        XmlNode specialEntityNode = MissionControlManager.Instance.SpecialEntityValuesToXml(doc);
        levelNode.AppendChild(specialEntityNode);

        // A piece without a definition gets a new default one so that ToEditorXml can run.
        if(EndlessModeEditor.Instance.PieceDef == null)
        {
            EndlessModeEditor.Instance.PieceDef = new PieceDefinition();
        }
        EndlessModeEditor.Instance.PieceDef.ToEditorXml(doc);

        string path = GetPieceXmlPath(pieceName);
        doc.Save(path);

        Debug.LW("Saved piece: " + path);
    }

    /// <summary>
    /// Calls no ResetScene, so nothing already under SceneContainer is removed before the piece's
    /// assets are placed.
    /// </summary>
    public void LoadPiece(string pieceName)
    {
        Debug.LW("Loading metadata for the piece " + pieceName);

        this._sceneBounds = null;

        // Check if the file exists
        string path = GetPieceXmlPath(pieceName);
        // A missing file is not an error; the piece is new and the scene stays as it is.
        if (!System.IO.File.Exists(path))
        {
            // File doesn't exist yet so no scene data is to be loaded
            Debug.LW("File doesn't exist yet");
            return;
        }

        XmlDocument doc = new XmlDocument();
        doc.Load(path);

        XmlNode sceneNode = doc.SelectSingleNode("level/Scene");

        this.ScenePrefab = XmlHelper.GetAttribute<string>(sceneNode, "prefab", string.Empty);
        this.WinPrefab = string.Empty;

        MissionControlManager.Instance.SpecialEntityValuesFromXml(sceneNode.ParentNode.SelectSingleNode("SpecialEntityValues"));

        // Instantiate the scene assets
        XmlNodeList sceneAssetNodes = sceneNode.SelectNodes("SceneAsset");

        foreach (XmlNode saNode in sceneAssetNodes)
        {
            // Create SceneAsset from xml
            SceneAsset sa = SceneAsset.FromXML(saNode);
            sa.PutToScene();

            XmlNodeList scNodes = saNode.SelectSingleNode("ComponentData").ChildNodes;
            foreach (XmlNode scNode in scNodes)
            {
                // Each ComponentData child names its component by a transformPath that is looked
                // up under the asset's container.
                SceneComponent comp = sa.GetContainer().GetChildComponent(scNode.Attributes["transformPath"].Value);
                comp.FromXml(scNode);
            }
        }
        this.LinkComponentsFromXml(sceneNode);

        EndlessModeEditor.Instance.PieceDef = PieceDefinition.FromEditorXml(doc);

        // Door and bridge states are applied one frame later by LoadPieceObjects.
        StartCoroutine(LoadPieceObjects(doc));
    }
    
    /// <summary>
    /// Any non-null yield value resumes the coroutine on the next frame, so the assets placed by
    /// LoadPiece have a frame to initialise. Doors are matched by ID among Meta entries of type
    /// LODoorMetadata, and bridges among object entries of type Bridge. IDs without a registered
    /// object of the expected type are skipped.
    /// </summary>
    System.Collections.IEnumerator LoadPieceObjects(XmlDocument doc)
    {
        // Let's wait for the scene's assets to get initialised
        yield return 1;

        // Instantiate meta Objects - doors - opened or closed
        XmlNodeList doorsMeta = doc.SelectNodes(".//Meta[@Type='LODoorMetadata']");
        foreach (XmlNode doorMeta in doorsMeta)
        {
            // FIRST: Initialise DoorComp
            // note: doors are created from mission control system and they need to be identified first
            string id = XmlHelper.GetAttribute<string>(doorMeta, "ID");
            DoorComp door = Manager.IDManager.GetObject(id) as DoorComp;
            if (door == null)
            {
                continue;
            }                

            door.FromXml(doorMeta);
        }

        // Instantiate meta Objects - bridges - lowered
        XmlNodeList bridgesMeta = doc.SelectNodes(".//object[@type='Bridge']");
        foreach (XmlNode bridgeMeta in bridgesMeta)
        {
            string id = XmlHelper.GetAttribute<string>(bridgeMeta, "ID");
            StateObjectComp bridge = Manager.IDManager.GetObject(id) as StateObjectComp;
            if (bridge == null)
            {
                continue;
            }

            bridge.FromXml(bridgeMeta);
        }
    }

    // Called by file browser after open file
    public void LoadSceneAs(string filename)
    {        
        Debug.Log(3, "Load scene: " + filename);

        // Reads from a path relative to Application.dataPath, rebuilds the scene with a mission
        // control reset, then applies mission settings and takes on the file name.
        XmlDocument doc = new XmlDocument();
        doc.Load(Application.dataPath + "/" + filename);

        this.InstantiateScene(doc.SelectSingleNode("level/Scene"), true);
        MissionSettings.Instance.FromXml(doc.SelectSingleNode("level/Settings"));
        this.SceneName = filename;
    }

    public void LoadSceneAsync(string missionKey, System.Action<LevelSetupData> onLoadedCallback)
    {
        // The callback runs only when the Unity scene has loaded and contains a LevelSetupData.
        StartCoroutine(LoadSceneAsyncInternal(missionKey, onLoadedCallback));
    }

    System.Collections.IEnumerator LoadSceneAsyncInternal(string missionKey, System.Action<LevelSetupData> onLoadedCallback)
    {
        float started = Time.realtimeSinceStartup;

        // Load unity scene
        string sceneName = missionKey.Replace('/', '_');
        Debug.LogInfo(6, "Loading scene :" + sceneName);

        // Slashes in the mission key become underscores for the scene name, so "Campaign/m1" loads
        // "Campaign_m1". Scenes whose name starts with "tutorial", in any letter case, load by
        // name. Others load from asset bundles when those are enabled, and the bundle loader
        // receives the original key.
        if (SceneAssetBundleManagerStandalone.UseSceneAssetBundles && !sceneName.StartsWith("tutorial", System.StringComparison.OrdinalIgnoreCase))
        {
            yield return StartCoroutine(SceneAssetBundleManagerStandalone.LoadSceneAddiative(missionKey));
        }
        else
        {
            sceneName = sceneName.Replace('/', '_');
            AsyncOperation async = Application.LoadLevelAdditiveAsync(sceneName);
            yield return async;
        }

        Debug.LogInfo(6, "Scene has finished loading!\n  - Loading took "
            + (Time.realtimeSinceStartup - started) + " seconds.");

        // Yield till it has finished loading
        // FIXED: note that we can only access this once it has finished loading (cannot access prior)
        LevelSetupData setupData = FindObjectOfType(typeof(LevelSetupData)) as LevelSetupData;
        // Without a LevelSetupData the coroutine ends after logging, and onLoadedCallback is not
        // called.
        if (setupData == null)
        {
            Debug.LogError("Could not find LevelSetupData!");
            yield break;
        }

        // Invoke callback
        onLoadedCallback(setupData);
    }

    /// <summary>
    /// Delete current scene and instantiates a new one given data within XmlNode file
    /// </summary>
    public void InstantiateScene(XmlNode sceneAssetNode, bool resetMissionControlManager)
    {
        // ResetScene runs first, so the prefab keeps its cleared value when the node has no prefab
        // attribute. Info and SpecialEntityValues are read from siblings of the Scene node under
        // level.
        this.ResetScene(resetMissionControlManager);
        this.Info.FromXml(sceneAssetNode.ParentNode.SelectSingleNode("Info"));

        if(sceneAssetNode.Attributes["prefab"] != null)
        {
            this.ScenePrefab = sceneAssetNode.Attributes["prefab"].Value;
        }
        this.WinPrefab = XmlHelper.GetAttribute<string>(sceneAssetNode, "winPrefab", string.Empty);

        // In the game only the header data above is applied; assets and links are not built from
        // XML.
        if(this.IsInGame)
        {
            return;
        }
        
        MissionControlManager.Instance.SpecialEntityValuesFromXml(sceneAssetNode.ParentNode.SelectSingleNode("SpecialEntityValues"));

        // Instantiate the scene assets
        XmlNodeList sceneAssetNodes = sceneAssetNode.SelectNodes("SceneAsset");

        foreach (XmlNode saNode in sceneAssetNodes)
        {
            // Create SceneAsset from xml
            SceneAsset sa = SceneAsset.FromXML(saNode);
            sa.PutToScene();

            XmlNodeList scNodes = saNode.SelectSingleNode("ComponentData").ChildNodes;
            foreach (XmlNode scNode in scNodes)
            {
                SceneComponent comp = sa.GetContainer().GetChildComponent(scNode.Attributes["transformPath"].Value);
                comp.FromXml(scNode);
            }
        }

        this.LinkComponentsFromXml(sceneAssetNode);
    }

    /// <summary>
    /// Each list of linked component IDs, as SceneToXml writes it, links the others to the first.
    /// </summary>
    private void LinkComponentsFromXml(XmlNode sceneNode)
    {
        // IDs are looked up among every component under SceneContainer, so this must run after all
        // assets in the node have been placed and their components have read their data.
        SceneComponent[] components = SceneContainer.GetComponentsInChildren<SceneComponent>();
        foreach (XmlNode linkedNode in sceneNode.SelectNodes("LinkedComponents"))
        {
            string[] ids = linkedNode.InnerText.Split(',');
            IEditableComponent source = System.Array.Find(components, c => c.ID == ids[0]) as IEditableComponent;
            for (int i = 1; i < ids.Length; i++)
            {
                System.Array.Find(components, c => c.ID == ids[i]).LinkTo(source);
            }
        }
    }

    /// <summary>
    /// Clears the cached bounds, prefab names and info and replaces the ID and trigger box managers
    /// in both modes. Only the editor also destroys scene objects, clears the selection and command
    /// stack, resets mission settings and clears the file name.
    /// </summary>
    public void ResetScene(bool resetMissionControl)
    {
        Debug.LW("ResetScene(bool resetMissionControl) : " + resetMissionControl);

        this._sceneBounds = null;

        if(resetMissionControl)
        {
            MissionControlManager.Initialize();
        }

        EndlessModeEditor.Instance.Reset(false);

        this.ScenePrefab = string.Empty;
        this.WinPrefab = string.Empty;
        this.Info = new SceneInfo();

        if(!this.IsInGame)
        {
            // Children are destroyed from the last index down with DestroyImmediate, so each is
            // gone at once and the remaining indices stay valid.
            for (int i = SceneContainer.childCount - 1; i >= 0; i--)
            {
                GameObject.DestroyImmediate(SceneContainer.GetChild(i).gameObject);
            }

            this.SceneName = string.Empty;

            if(SelectionManager.Instance != null)
            {
                SelectionManager.Instance.RemoveAllSceneAssetsFromSelection();
                CommandStack.Instance.ClearStack();
            }

            MissionSettings.Instance.Reset();

            // Setting Modified re-runs the SceneName setter, so the cleared name is shown without
            // an asterisk.
            this.Modified = false;
        }

        this.IDManager = new IDManager();
        this.TriggerBoxManager = new TriggerBoxManager();        
    }

    protected void OnDestroy()
    {
        // Clears the shared reference so that Instance is null once this object is destroyed.
        SceneManager.Instance = null;
    }
}
