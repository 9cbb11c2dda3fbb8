/*
 * Loads a single level piece prefab into the scene for editing and saves it back through the scene
 * manager. LoadPiece derives a resource name from a file name, instantiates the prefab at a fixed
 * point, checks its start and end markers and asks SceneManager to load the piece's data. It
 * leaves a non-empty name only on success, and SavePiece refuses to run without one. Before
 * saving, SavePiece registers the piece's VFX entities with MissionControlManager.
 */
using System;
using UnityEngine;
using EvteLio.MissionControlSystem;

public class EndlessModeEditor
{
    private static EndlessModeEditor instance;

    public static readonly string PiecePrefabsPath = "EndlessMode/PiecePrefabs";
    public static readonly string PieceDataPath = "EndlessMode/PieceData";
    public static readonly string ProfilesDataPath = "EndlessMode/Profiles";
    public static readonly string OtherPrefabsPath = "EndlessMode/Prefabs";

    /// <summary>
    /// The same offset that StartCornerPosition adds to the start pointer.
    /// </summary>
    private static readonly Vector3 piecePositionPoint = new Vector3(-1f, 0f, 1f);

    private Transform startPointer, endPointer;
    private GameObject piece;
    private PieceDefinition pieceDef;
    private string pieceName = string.Empty;

    private EndlessModeEditor() { }

    public static EndlessModeEditor Instance
    {
        get
        {
            if(instance == null)
            {
                instance = new EndlessModeEditor();
            }
            return instance;
        }
    }
    public PieceDefinition PieceDef { get { return pieceDef; } set { pieceDef = value; } }
    public string PieceName { get { return pieceName; } }

    public Transform StartPointer { get { return startPointer; } }
    public Transform EndPointer { get { return endPointer; } }
    public Vector3 StartCornerPosition { get { return StartPointer.position + new Vector3(-1, 0, 1) ; } }

    /// <summary>
    /// The name is the part of the file name before its first dot, minus its first character; for
    /// example, "xCorner.asset" becomes "Corner". On any failure the name is cleared, and any
    /// instantiated copy is destroyed.
    /// </summary>
    public void LoadPiece(string fileName)
    {
        Debug.LW("Instantiating the level piece " + fileName);
        Reset(true);
        string fullPath = PiecePrefabsPath;
        pieceName = fileName.Split('.')[0];
        pieceName = pieceName.Substring(1);
        string fullName = fullPath + "/" + pieceName;
        GameObject go = Resources.Load<GameObject>(fullName);
        if (go == null)
        {
            Debug.LogError ("Cannot load prefab for the level piece: " + fullName);
            pieceName = string.Empty;
            return;
        }
        piece = UnityEngine.Object.Instantiate(go) as GameObject;
        EndlessModeManager.Instance.RemoveSectionLights(piece);
        piece.transform.position = piecePositionPoint;
        piece.transform.rotation = Quaternion.identity;

        startPointer = piece.transform.FindChild("startPoint");
        endPointer = piece.transform.FindChild("endPoint");

        if (startPointer == null || endPointer == null)
        {
            Debug.LogError("Start or end pointer not found in the prefab " + go.name);
            Reset(true);
            return;
        }
        // The start marker must have an x no greater and a z no smaller than the end marker;
        // otherwise the piece is rejected.
        if(startPointer.position.x > endPointer.position.x || startPointer.position.z < endPointer.position.z )
        {
            Debug.LogError ("Start and end pointer positions are wrong. Check the alignement ! Prefab: " + go.name);
            Reset(true);
            return;
        }
        startPointer.localScale = endPointer.localScale = Vector3.one * 0.5f;
        SceneManager.Instance.LoadPiece(pieceName);
    }

    public void SavePiece()
    {
        if (String.IsNullOrEmpty(pieceName))
        {
            Debug.LogError("Called SavePiece while the piece name is not set");
            return;
        }
        PrepareSpecialEntities();
        SceneManager.Instance.SavePiece(pieceName);
    }

    /// <summary>
    /// Clears the name and destroys the instantiated piece. Resetting the scene is optional.
    /// </summary>
    public void Reset(bool callResetScene)
    {
        pieceName = string.Empty;
        if (callResetScene)
        {
            SceneManager.Instance.ResetScene(true);
        }
        if (piece != null)
        {
            UnityEngine.Object.Destroy(piece);
            piece = null;
        }
    }
    
    /// <summary>
    /// Without a VFX child, all special entities are cleared. Otherwise each entity component on
    /// the VFX object gets a value at "Level.&lt;EntityName&gt;.Enabled": for example,
    /// "Level.Fog.Enabled" finds or creates "Level.Fog" and adds a child "Enabled" set to 1. Paths
    /// already present are skipped, and existing entities are kept.
    /// </summary>
    private void PrepareSpecialEntities()
    {
        Transform vfxPointer = piece.transform.FindChild("VFX");
        if( vfxPointer == null )
        {
            MissionControlManager.Instance.ClearSpecialEntities();
            return;
        }
        GameObjectEntityComponent[] entities = vfxPointer.GetComponents<GameObjectEntityComponent>();
        foreach(GameObjectEntityComponent entity in entities)
        {
            string path = "Level." + entity.EntityName + ".Enabled";
            if( MissionControlManager.Instance.HasSpecialEntity(path) )
            {
                continue;
            }
            string[] split = path.Split('.');
            EntityValue eValue = new EntityValue(split[split.Length-1]);
            Entity parent = MissionControlManager.Instance.FindOrCreatePath(string.Join(
                ".", split,0, split.Length-1 ));
            parent.AddChild(eValue);
            eValue.Value = 1;
            MissionControlManager.Instance.SpecialEntityValues.Add(eValue);
        }
    }

}
