/*
 * Builds an endless-mode level from XML resources and places it in the scene. A profile document
 * lists the pieces, squads, mission and info; the piece list itself comes from SHModel's
 * EndlessModel. LoadLevel loads the profile if needed, merges every piece's level document into
 * one, builds the tile grid and the mission-control zones and triggers from it, then loads doors
 * and bakes the tile data. LoadInitialData then loads units and bridge objects, using the profile
 * and that merged document. InstantiateLevel sets up the grid transform, the clickable grid plane,
 * the piece prefabs and the camera bounds, relying on the grid that LoadLevel built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using EvteLio.MissionControlSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.GameActions;

public class EndlessModeManager
{
    private static EndlessModeManager instance = null;
    public static EndlessModeManager Instance
    {
        get 
        { 
            if (instance == null)
            {
                instance = new EndlessModeManager();
            }

            return instance;
        }
    }

    /// <summary>
    /// Set by LoadProfile even when the load fails, so it can name a profile that did not load.
    /// </summary>
    private string profileName = string.Empty;
    public string ProfileName
    {
        get { return profileName; }
    }

    private XmlDocument profile;
    public XmlDocument Profile
    {
        get { return profile; }
    }

    private MissionData missionData;
    public MissionData MissionData
    {
        get { return missionData; }
    }

    /// <summary>
    /// Set to the origin by InstantiateLevel and read afterwards by CreateCameraBoundsForLevel.
    /// </summary>
    private Vector3 gridPos;
    public Vector3 GridPos
    {
        get { return gridPos; }
    }

    /// <summary>
    /// Distinct piece names from the last profile that loaded, in first-seen order. A failed
    /// LoadProfile leaves the previous list in place.
    /// </summary>
    private List<string> pieceNames;
    public List<string> PieceNames
    {
        get { return pieceNames; }
    }

    // The sequence document which defines the order of the profiles, loaded from ProfilesSequence.xml
    private XmlDocument profileSequence;

    /// <summary>
    /// The merged level document built by LoadLevel. LoadBridgesData reads it, so LoadInitialData
    /// needs LoadLevel to have run first.
    /// </summary>
    private XmlDocument levelDocument;

    private static Dictionary<string, int> sv;

    private EndlessModeManager()
    {
    }

    /// <summary>
    /// Returns a new hard-coded list on each call, so callers may modify it freely.
    /// </summary>
    public List<string> GetProfiles()
    {
        return new List<string> {"TestProfile", "RandomGeneratorProfile", "Profile_1", "Profile_2", "Profile_3", "Profile_4", "Profile_5"};
    }

    public void LoadProfile(string profileName)
    {
        this.profileName = profileName;
        profile = LoadProfileXml(this.profileName);

        if (profile == null)
        {
            Debug.LogError("Cannot load profile " + profileName);
            return;
        }

        pieceNames = new List<string>();
        // The double slash matches Piece elements at any depth under Pieces. The Contains check
        // then drops repeats, so a piece used twice is listed once.
        XmlNodeList list = profile.SelectNodes("/Profile/Pieces//Piece");
        foreach (XmlNode node in list)
        {
            if (!pieceNames.Contains(node.InnerText))
            {
                pieceNames.Add(node.InnerText);
            }
        }
    }

    /// <summary>
    /// Returns the profile after lastProfile in the sequence document, or the first profile when
    /// lastProfile is empty. For a sequence A, B, C: "A" gives "B" with isLast false, "B" gives "C"
    /// with isLast true, and "C" gives an empty string. isLast is true only when the returned
    /// profile has no following sibling.
    /// </summary>
    public string GetNextProfile(string lastProfile, out bool isLast)
    {
        isLast = false;
        if (profileSequence == null)
        {
            profileSequence = new XmlDocument();
            try
            {
                profileSequence.LoadXml(Resources.Load<TextAsset>(EndlessModeEditor.ProfilesDataPath + "/ProfilesSequence").text);
            }
            catch
            {
                // Reset to null so that a later call tries the load again instead of using a
                // half-built document.
                profileSequence = null;
                Debug.LogError("Error loading profile sequence !");
                return string.Empty;
            }
        }

        if (string.IsNullOrEmpty(lastProfile))
        {
            // We need to return the first profile, the one which is in the profiley sequence doc
            return profileSequence.SelectSingleNode("/ProfilesSequence").FirstChild.GetAttribute<string>("id");
        }

        XmlNode lastProfileNode = profileSequence.SelectSingleNode("/ProfilesSequence/Profile[@id='" + lastProfile + "']");
        XmlNode nextProfileNode = lastProfileNode.NextSibling;

        if (nextProfileNode == null)
        {
            return string.Empty;
        }

        isLast = nextProfileNode.NextSibling == null;
        return nextProfileNode.GetAttribute<string>("id");
    }    

    /// <summary>
    /// Returns null when the piece XML is missing or cannot be parsed; LoadPieceXml has already
    /// logged the reason.
    /// </summary>
    public PieceDefinition LoadPieceDefinition(string pieceName)
    {
        XmlDocument document = LoadPieceXml(pieceName);
        if (document == null)
        {
            return null;
        }

        PieceDefinition definition = PieceDefinition.FromEditorXml(document);
        return definition;
    }

    /// <summary>
    /// Static, so piece metadata can be read without the singleton. A missing resource or a parse
    /// exception is logged and returns null rather than throwing.
    /// </summary>
    public static XmlDocument LoadPieceXml(string pieceName)
    {
        XmlDocument document = new XmlDocument();

        TextAsset asset = Resources.Load<TextAsset>(EndlessModeEditor.PieceDataPath + "/" + pieceName);

        if (asset == null)
        {
            Debug.LogError("Cannot find a piece metadata for the piece " + pieceName);
            return null;
        }

        try
        {
            document.LoadXml(asset.text);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error parsing piece metadata for the piece " + pieceName + " ==> " + e.Message + " " + e.StackTrace);
            return null;
        }

        return document;
    }

    public void LoadLevel()
    {
        Debug.LW("Called LoadLevel on EndlessModeManager. Model: " + SHModel.Instance + "");

        // The profile is loaded lazily from the model's profile name. If that fails, the method
        // stops before any level state is built.
        if (profile == null)
        {
            LoadProfile(SHModel.Instance.EndlessModel.ProfileName);
            if (profile == null)
            {
                Debug.LogError("Error loading profile " + SHModel.Instance.EndlessModel.ProfileName);
                return;
            }
        }

        LoadMissionData();
        Debug.LW("STEP 0. Profile document loaded successfully !");

        // Must come before LoadGrid and LoadSceneData, which both read the merged document.
        levelDocument = GetAssembledDocument();
        Debug.LW("STEP 1. Level assembled successfully !");

        // Level document loaded and started assembling
        MissionControlManager.Initialize();
        // The first tiles node is the one from the first piece, so its m and n attributes size the
        // grid.
        XmlNode tilesNode = levelDocument.SelectSingleNode("//tiles");
        LoadGrid(tilesNode);
        LoadSceneData(levelDocument);
        Debug.LW("STEP 2. Scene data loaded successfully !");

        SHModel.Instance.LoadDoorEntities();
        Debug.LW("STEP 3. Door entities loaded !");

        // Baking runs last, after the grid, the scene data and the doors are all in place.
        BakedTilesData.Instance.Bake();
        Debug.LW("STEP 4. Tiles data baked !");
    }

    public void LoadInitialData()
    {   
        SHModel.Instance.InitTimer();
        SHModel.Instance.LoadTeams();
        Player mainPlayer = null;
        foreach (Player player in Combat.PlayerManager.Players)
        {
            if (player.Faction == UnitFaction.Faction1)
            {
                // Every Faction1 player receives the profile's squads. The first such player
                // becomes mainPlayer and owns the object units; if there is none, null is passed
                // on.
                SHModel.Instance.LoadSMUnits(player, profile.SelectNodes("//Profile/Squads/Squad"));
                if (mainPlayer == null)
                {
                    mainPlayer = player;
                }
            }            
        }
        SHModel.Instance.LoadObjectUnits(mainPlayer);
        SHModel.Instance.LoadTileSpecificLevelObjects();
        // Reads levelDocument, so LoadLevel must have run earlier.
        LoadBridgesData();
    }

    public void InstantiateLevel()
    {
        // A LightCurveManager is created only if none exists. A missing prefab aborts the method
        // before the grid is set up.
        if (Object.FindObjectOfType<LightCurveManager>() == null)
        {
            string lightCurveManagerPath = EndlessModeEditor.OtherPrefabsPath + "/LightCurveManager";
            GameObject prefab = Resources.Load<GameObject>(lightCurveManagerPath);
            if (prefab == null)
            {
                Debug.LogError("Cannot find a light curve manager prefab by the path: " + lightCurveManagerPath);
                return;
            }
            GameObject lightCurveManager = (GameObject.Instantiate(prefab) as GameObject);
            lightCurveManager.name = "_LightCurveManager";
        }


        // The plane gets +90° about Y while the grid stores -90°, and the 2-unit scale here is
        // repeated in CreateCameraBoundsForLevel.
        float angle = 90;
        float scale = 2;

        int m = SHModel.Instance.Grid.M;
        int n = SHModel.Instance.Grid.N;
        GameManager.Instance.Grid.scale = scale;
        GameManager.Instance.Grid.angle = -angle;
        gridPos = new Vector3(0, 0, 0);
        GameManager.Instance.Grid.position = gridPos;

        GameObject level = new GameObject("level");
        level.transform.position = Vector3.zero;
        level.transform.rotation = Quaternion.identity;

        GameObject gridPlane = new GameObject("gridPlane");
        gridPlane.layer = (int)GameLayers.GridLayer;
        gridPlane.transform.parent = level.transform;
        gridPlane.transform.localEulerAngles = new Vector3(270, angle, 0);

        BoxCollider col = gridPlane.AddComponent<BoxCollider>();
        // With m = 10 and n = 20, the collider is 20 × 40 × 0.1.
        col.size = new Vector3(m * scale, n * scale, 0.1f);
        col.center = Vector3.zero;

        // With m = 10 and n = 20 and gridPos at the origin, the plane sits at local (20, 0, -10).
        gridPlane.transform.localPosition = new Vector3(gridPos.x + n, 0, gridPos.z - m);

        XmlNode infoSequence = profile.SelectSingleNode("//Profile/Info");
        Debug.LW("Loading level info " + infoSequence);
        SceneManager.Instance.Info.FromXml(infoSequence);

        // Instantiate level objects and put them inside the hierarchy
        InstantiateLevelObjects();

        // Create camera bounds for the instantiated level
        CreateCameraBoundsForLevel();

        // The root is looked up by the name "level" rather than through the local variable.
        SceneManager.Instance.SceneContainer = GameObject.Find("level").transform;
    }

    /// <summary>
    /// Loads the prefab named after the piece definition and names the copy
    /// "&lt;Name&gt;_&lt;Id&gt;". Returns null if the prefab is missing.
    /// </summary>
    public GameObject InstantiatePiece(PieceModel piece)
    {
        string path = EndlessModeEditor.PiecePrefabsPath + "/" + piece.Definition.Name;
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("Cannot load prefab for the level piece: " + path);
            return null;
        }

        GameObject obj = (GameObject.Instantiate(prefab) as GameObject);
        obj.name = piece.Definition.Name + "_" + piece.Id;        
        return obj;
    }

    public void RemoveMarkers(GameObject pieceObj)
    {
        // Transform.Find with a plain name only searches direct children. Destroy takes effect at
        // the end of the frame.
        Transform start = pieceObj.transform.Find("startPoint");
        Transform end = pieceObj.transform.Find("endPoint");

        if (start != null)
        {
            Object.Destroy(start.gameObject);
        }
        if (end != null)
        {
            Object.Destroy(end.gameObject);
        }
    }

    /// <summary>
    /// Destroys the trigger-box, section-light, light-shaft and Light components under the piece.
    /// The GameObjects that carried them remain.
    /// </summary>
    public void RemoveSectionLights(GameObject pieceObj)
    {
        TriggerBox[] triggerBoxes = pieceObj.GetComponentsInChildren<TriggerBox>();
        for (int i = 0; i < triggerBoxes.Length; i++)
        {
            GameObject.Destroy(triggerBoxes[i]);
        }

        SectionLight[] sectionLights = pieceObj.GetComponentsInChildren<SectionLight>();
        for (int i = 0; i < sectionLights.Length; i++)
        {
            GameObject.Destroy(sectionLights[i]);
        }

        LightShafts[] lightShafts = pieceObj.GetComponentsInChildren<LightShafts>();
        for (int i = 0; i < lightShafts.Length; i++)
        {
            GameObject.Destroy(lightShafts[i]);
        }

        Light[] lights = pieceObj.GetComponentsInChildren<Light>();
        for (int i = 0; i < lights.Length; i++)
        {
            GameObject.Destroy(lights[i]);
        }
    }

    private XmlDocument GetAssembledDocument()
    {
        EndlessModeModel levelModel = SHModel.Instance.EndlessModel;

        // The first piece's document is the base that later pieces are appended to, so the model
        // needs at least one piece. Only scene assets, tiles and special entity values are taken
        // from the other pieces.
        XmlDocument document = levelModel.Pieces[0].GetLevelDocument();

        for (int i = 1; i < levelModel.Pieces.Count; i++)
        {
            MergePieceDocuments(document, levelModel.Pieces[i].GetLevelDocument());
        }

        return document;
    }

    private void MergePieceDocuments(XmlDocument document, XmlDocument fromDocument)
    {
        MergeNodes(document, fromDocument, "/level/Scene", "SceneAsset");
        MergeNodes(document, fromDocument, "/level/tiles", "t");
        MergeNodes(document, fromDocument, "/level/SpecialEntityValues", "entity");
    }

    private void MergeNodes(XmlDocument document, XmlDocument fromDocument, string parentPath, string nodeName)
    {
        XmlNode parentNode = document.SelectSingleNode(parentPath);
        XmlNodeList nodes = fromDocument.SelectNodes(parentPath + "/" + nodeName);

        foreach (XmlNode rawNode in nodes)
        {
            // ImportNode makes a deep copy owned by the target document; a node from another
            // document cannot be appended directly. AppendChild puts it after the existing
            // children, so the merged order follows the piece order.
            XmlNode node = document.ImportNode(rawNode, true);
            parentNode.AppendChild(node);
        }
    }

    private void InstantiateLevelObjects()
    {
        EndlessModeModel levelModel = SHModel.Instance.EndlessModel;

        foreach (PieceModel piece in levelModel.Pieces)
        {
            GameObject pieceObj = InstantiatePiece(piece);

            // The prefab ids are recalculated and the transform applied before the start and end
            // markers are removed.
            piece.RecalculatePrefabIds(pieceObj);
            piece.SetObjectTransform(pieceObj.transform);

            RemoveMarkers(pieceObj);
        }
    }

    private void CreateCameraBoundsForLevel()
    {
        int m = SHModel.Instance.Grid.M;
        int n = SHModel.Instance.Grid.N;
        float scale = 2;

        Rect bounds = new Rect(0, 0, 0, 0);

        float additionalBounds = 20;

        // With gridPos at the origin, m = 10, n = 20, scale 2 and 20 units of padding, the bounds
        // run from x -20 to 60 and from y -40 to 20.
        bounds.xMin = gridPos.x - additionalBounds;
        bounds.yMin = -m * scale - additionalBounds;
        bounds.xMax = n * scale + additionalBounds;
        bounds.yMax = gridPos.z + additionalBounds;

        CameraManager.Instance.CameraBounds = bounds;
    }

    /// <summary>
    /// Same loading and error handling as LoadPieceXml, but reads from the profiles folder.
    /// </summary>
    private XmlDocument LoadProfileXml(string profileName)
    {
        XmlDocument document = new XmlDocument();

        TextAsset asset = Resources.Load<TextAsset>(EndlessModeEditor.ProfilesDataPath + "/" + profileName);

        if (asset == null)
        {
            Debug.LogError("Cannot find a piece metadata for the profile " + profileName);
            return null;
        }

        try
        {
            document.LoadXml(asset.text);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error parsing piece metadata for the profile " + profileName + " ==> " + e.Message + " " + e.StackTrace);
            return null;
        }

        return document;
    }

    private void LoadGrid(XmlNode tilesNode)
    {
        SHModel model = SHModel.Instance;

        int m = DataHelper.ParseInt(tilesNode.Attributes["m"].Value);
        int n = DataHelper.ParseInt(tilesNode.Attributes["n"].Value);
        model.Grid = new GridModel();
        // Grid tiles are created as SHTileModel, so GetTile can return them typed.
        model.Grid.Init(m, n, typeof(SHTileModel));

        foreach (XmlNode tileNode in tilesNode.ChildNodes)
        {
            int tileId = DataHelper.ParseInt(tileNode.Attributes["id"].Value);
            SHTileModel tile = model.GetTile(tileId);
            if (tile == null)
            {
                // Tile ids that GetTile does not resolve are skipped silently.
                continue;
            }
            // Convert.ToBoolean accepts only "True" or "False" (in any case), so b must be written
            // that way. The tile is a game tile when b is false.
            tile.IsGame = !System.Convert.ToBoolean(tileNode.Attributes["b"].Value);
            tile.IsAirDuct = tileNode.GetAttribute("airDuct", false);
            tile.Floor = tileNode.GetAttribute("floorIndex", 0);
            for (int i = 0; i < 4; i++)
            {
                string wallAttributeName = "w" + i.ToString();
                // Walls w0 to w3 are all required; a missing attribute throws.
                tile.Walls[i].FromSerializedString(tileNode.Attributes[wallAttributeName].Value);
            }



            // An empty MetaObjects container is skipped; only one with Meta children is passed to
            // the tile.
            XmlNode metaObjects = tileNode[MetaObjectsContainer.MetaObjectsNodeName];
            if (metaObjects != null)
            {
                if (metaObjects.SelectNodes("./Meta").Count == 0)
                {
                    continue;
                }
                //А, ну если меташки есть - то сообщи об этом и тайлу.
                tile.Meta.MetaObjectsFromXml(tileNode[MetaObjectsContainer.MetaObjectsNodeName]);
            }
        }
    }

    private void LoadSceneData(XmlDocument doc)
    {
        // Each data node with a type attribute is sent to the matching constructor. Nodes without
        // a type are skipped, and unknown types are logged.
        XmlNodeList modelDataList = doc.SelectNodes(".//level/Scene/SceneAsset/ComponentData/data");
        foreach (XmlNode objData in modelDataList)
        {
            if (!objData.HasAttribute("type"))
            {
                continue;
            }

            string type = objData.GetAttribute<string>("type");
            switch (type)
            {
                case "Zone":
                    CreateZone(objData);
                    break;
                case "ActionZone":
                    CreateActionZone(objData);
                    break;
                case "DeployZone":
                    CreateDeployZone(objData);
                    break;
                case "ExitZone":
                    CreateExitZone(objData);
                    break;
                case "Trigger":
                    CreateTrigger(objData);
                    break;
                default:
                    Debug.LogError("There is no constructor code for SceneModelData of type " + type);
                    break;
            }
        }
        // The relative path resolves from the document node to the root level element.
        MissionControlManager.Instance.SpecialEntityValuesFromXml(doc.SelectSingleNode("level/SpecialEntityValues"));
    }

    private void CreateZone(XmlNode objData)
    {
        SHModel model = SHModel.Instance;
        // The entity is attached to the mission-control level before FromXml runs, and is then
        // added to the model's zone list.
        ZoneEntity zone = new ZoneEntity(objData.Attributes["ID"].Value);
        Manager.MissionControlManager.Level.AddChild(zone);
        zone.FromXml(objData);
        model.Zones.Add(zone);
    }

    private void CreateActionZone(XmlNode objData)
    {
        SHModel model = SHModel.Instance;
        ActionZoneEntity actionZone = new ActionZoneEntity(objData.Attributes["ID"].Value);
        Manager.MissionControlManager.Level.AddChild(actionZone);
        actionZone.FromXml(objData);
        model.Zones.Add(actionZone);
    }

    private void CreateDeployZone(XmlNode objData)
    {
        SHModel model = SHModel.Instance;
        DeployZoneEntity deployZone = new DeployZoneEntity(objData.Attributes["ID"].Value);
        Manager.MissionControlManager.Level.AddChild(deployZone);
        deployZone.FromXml(objData);
        // Deploy zones go into both lists, so code that walks Zones sees them as well.
        model.DeployZones.Add(deployZone);
        model.Zones.Add(deployZone);
    }

    private void CreateExitZone(XmlNode objData)
    {
        SHModel model = SHModel.Instance;
        ZoneEntity zone = new ZoneEntity(objData.Attributes["ID"].Value);
        Manager.MissionControlManager.Level.AddChild(zone);
        EntityValue enabled = zone.GetChild("Enabled") as EntityValue;
        // Any nonzero value enables the zone, so 0.5 counts as enabled. Each change is copied to
        // the IsExitZone flag of every tile in the zone.
        enabled.CustomValueSet = delegate (EntityValue sender, float value)
        {
            if (value == 0f)
            {
                zone.Enabled = false;
            }
            else
            {
                zone.Enabled = true;
            }

            foreach (SHTileModel tile in zone.Tiles)
            {
                tile.IsExitZone = zone.Enabled;
            }

            return value;
        };
        zone.FromXml(objData);
        // Assigning the value after FromXml runs the hook once, so the tiles read by FromXml get
        // their initial IsExitZone flag.
        enabled.Value = zone.Enabled ? 1 : 0;
        model.Zones.Add(zone);
    }

    private Trigger CreateTrigger(XmlNode objData)
    {
        string id = objData.Attributes["ID"].Value;
        // A plain entity with the trigger's id holds an "Enabled" value that reads and writes
        // trigger.Enabled. Reads return 1 or 0, and any nonzero write enables the trigger.
        Entity entity = new Entity(id);
        Manager.MissionControlManager.Level.AddChild(entity);
        Trigger trigger = new Trigger(id);
        // The enabled attribute is read before FromXml.
        trigger.Enabled = objData.GetAttribute<bool>("enabled");
        trigger.FromXml(objData);
        Manager.MissionControlManager.AddTrigger(trigger);
        BoolEntity enabled = new BoolEntity("Enabled");
        enabled.CustomValueGet = delegate (EntityValue sender)
        {
            if (trigger.Enabled)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        };
        enabled.CustomValueSet = delegate (EntityValue sender, float value)
        {
            if (value == 0f)
            {
                trigger.Enabled = false;
            }
            else
            {
                trigger.Enabled = true;
            }

            return value;
        };

        entity.AddChild(enabled);
        enabled.IsSerializable = true;

        return trigger;
    }

    private void LoadMissionData()
    {
        // Needs the profile, since the data comes from its Mission node.
        missionData = global::MissionData.CreateFromXml(0, 0, profile.SelectSingleNode("//Profile/Mission"), 50);   
    }

    private void LoadBridgesData()
    {
        // Only Bridge objects inside tile meta-object containers of the merged document are turned
        // into state objects.
        XmlNodeList modelDataList = levelDocument.SelectNodes("//level/tiles/t/MetaObjects/object[@type='Bridge']");
        Debug.LW("Bridges count: " + modelDataList.Count);

        foreach (XmlNode objData in modelDataList)
        {
            CreateStateObject(objData);
        }
    }

    private void CreateStateObject(XmlNode node)
    {
        SHModel model = SHModel.Instance;
        StateObjectModel stateObject = new StateObjectModel(node);
        // The object is registered with the model and HasStateObjects is set before the tile
        // check, so an object without a tileId stays in the model but is not attached to any tile.
        model.AddLevelObject(stateObject);
        model.HasStateObjects = true;

        int tileId = node.GetAttribute<int>("tileId", -1);
        if (tileId == -1)
        {
            Debug.LogError("Tile id is not found for the object " + stateObject.ClientID + ". Resave the mission XML !");
            return;
        }

        SHTileModel tile = SHModel.Instance.GetTile(tileId);
        tile.AddLevelObject(stateObject);
        stateObject.SwitchObstructedTiles();
    }
}
