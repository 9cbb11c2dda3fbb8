using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using EvteLio.MissionControlSystem;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using UnityEngine;

/**
 * Model type that combines the databse definition of the piece, with unit-defined
 * properties. Basically a level editor piece.
 */
[Serializable]
public class PieceModel : ISerializable
{
    #region Fields

    /// <summary>
    /// Trigger box ids are spread into separate blocks per piece index. For example Index 3 and
    /// local id 5 give 3 * 16384 + 5 = 49157. Ids stay distinct across pieces only while local ids
    /// are below 16384.
    /// </summary>
    private const int HighIdMultiplier = 16384;
    
    private static readonly float scale = 2.0f;
    /// <summary>
    /// Group 2 is the id that gets replaced. Groups 1 and 3 are written back unchanged around it.
    /// </summary>
    private static readonly string oldExpressionMatch = "(.*?Level\\.)([A-Za-z0-9\\-_]+)(\\.)";
    private static readonly string newExpressionMatch = "(.+?[\"']\\s*)([A-Za-z0-9\\-_]+)(\\s*[\"'])";
    private string id;
    private int index;
    private UnitDirections direction = UnitDirections.North;
    private int iPos;
    private int jPos;
    private string definitionId;
    [NonSerialized] private int distanceToClosestModule = 0;
    [NonSerialized] private int numberOfModulesBack = 0;
    [NonSerialized] private Dictionary<int, ConnectorType> overridenConnectors = new Dictionary<int, ConnectorType>();
    [NonSerialized] private Dictionary<int, PieceModel> connections = new Dictionary<int, PieceModel>();
    /// <summary>
    /// Filled by RecalculateIds, which maps each original ID to its piece-local ID.
    /// </summary>
    [NonSerialized] private Dictionary<string, string> idDictionary = new Dictionary<string, string>();

    [NonSerialized] private PieceDefinition _definition = null;
    [NonSerialized] private GridPoint _position = null;

    #endregion


    #region Properties

    /// <summary>
    /// After deserialization only definitionId survives, so the definition is reloaded on first
    /// access.
    /// </summary>
    public PieceDefinition Definition
    {
        get
        {
            if(_definition == null)
            {
                _definition = EndlessModeManager.Instance.LoadPieceDefinition(definitionId);
            }
            return _definition;
        }
    }

    public int IPos { get { return iPos; } }
    public int JPos { get { return jPos; } }
    public int Index { get { return index; } set{ index = value; } }

    /// <summary>
    /// The same cached instance is returned and refreshed on each call, so a caller holding it sees
    /// later moves.
    /// </summary>
    public GridPoint Position
    {
        get
        {
            if(_position == null)
            {
                _position = new GridPoint(iPos, jPos);
            }
            else
            {
                _position.i = iPos;
                _position.j = jPos;
            }
            return _position;
        }
    }

    public int WorldM
    {
        get
        {
            // East and West turn the piece a quarter turn, so the world extent swaps M and N.
            if(direction == UnitDirections.North || direction == UnitDirections.South)
            {
                return Definition.M;
            }
            else
            {
                return Definition.N;
            }
        }
    }

    public int WorldN
    {
        get
        {
            if(direction == UnitDirections.North || direction == UnitDirections.South)
            {
                return Definition.N;
            }
            else
            {
                return Definition.M;
            }
        }
    }

    public UnitDirections Direction { get { return direction; } }
    public string Id { get { return id; } }
    public int DistanceToClosestModule { get { return distanceToClosestModule; } }
    public int NumberOfModulesBack { get { return numberOfModulesBack; } }

    #endregion


    #region Constructors

    protected PieceModel(SerializationInfo info, StreamingContext context)
    {
        SerializationHelper.Deserialize(this, info, context);
    }

    public PieceModel(PieceDefinition def, string id)
    {
        this.id = id;
        this._definition = def;
        this.definitionId = def.Name;
    }

    #endregion


    #region Public methods

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        SerializationHelper.Serialize(this, info, context);
    }

    public void Place(GridPoint point)
    {
        Place(point.i, point.j);
    }

    public void Place(int i, int j)
    {
        this.iPos = i;
        this.jPos = j;
    }

    public void Rotate(UnitDirections dir)
    {
        if(dir == UnitDirections.None)
        {
            return;
        }
        this.direction = dir;
    }

    // Based on piece position and direction gets Unity3D transform and applies corrected
    // position / rotation
    public void SetObjectTransform(Transform transform, bool customOffset = false, Vector3 offset = default(Vector3))
    {
        // The tile offset is taken either from the manager's grid origin or from the given origin,
        // at 2 world units per tile.
        if (!customOffset)
        {
            offset = Grid.GetTilePoint(EndlessModeManager.Instance.GridPos, scale, IPos, JPos);
        }
        else
        {
            offset = Grid.GetTilePoint(offset, scale, IPos, JPos);
        }

        Vector3 startPosition = Definition.StartPosition;
        if(Direction == UnitDirections.North)
        { 
            transform.position = -startPosition;
            transform.rotation = Quaternion.identity;
        }
        else if(Direction == UnitDirections.East)
        {
            // Each rotation shifts the start position by the piece extent so the rotated piece
            // still begins at its grid tile. For example M = 3 shifts z by 2 * 2 = 4 before the
            // quarter turn.
            startPosition -= new Vector3(0.0f, 0.0f, scale * (Definition.M - 1));
            transform.position = new Vector3(-startPosition.z, 0.0f, startPosition.x);
            transform.eulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        }
        else if(Direction == UnitDirections.West)
        {
            startPosition += new Vector3(scale * (Definition.N - 1), 0.0f, 0.0f);
            transform.position = new Vector3(startPosition.z, 0.0f, -startPosition.x);
            transform.eulerAngles = new Vector3(0.0f, 270.0f, 0.0f);
        }
        else if(Direction == UnitDirections.South)
        {
            startPosition += new Vector3(scale * (Definition.N - 1), 0.0f, -scale * (Definition.M - 1));
            transform.position = startPosition;
            transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        }
        
        transform.position += offset;
    }

    public XmlDocument GetLevelDocument()
    {
        // Clone the xml
        XmlDocument document = new XmlDocument();
        // Works on a copy so the shared definition document is never rewritten. Each placement
        // gets its own ids.
        document.LoadXml(Definition.Level.OuterXml);

        // Modify tiles and ids using rotation and placement information
        EndlessModeModel globalModel = SHModel.Instance.EndlessModel;
        XmlNode tiles = document.SelectSingleNode("/level/tiles");
        // Sizes are set to the global grid because every tile id below is converted to a global
        // id.
        tiles.SetAttribute("m", globalModel.M);
        tiles.SetAttribute("n", globalModel.N);

        // Every tileId attribute anywhere in the document is mapped to global space. Negative
        // values are left as they are.
        XmlNodeList tileIdNodes = document.SelectNodes("//*[@tileId]");
        foreach(XmlNode node in tileIdNodes)
        {
            int tileId = node.GetAttribute<int>("tileId");
            if(tileId < 0)
            {
                continue;
            }
            int ntileId = OffsetTileId(tileId, globalModel);
            node.SetAttribute("tileId", ntileId);
        }

        // This will be used to adjust directions and overrides when piece gets rotated.
        // Note that the setup below is making strict assumptions about wall representations
        // in unity physics colliders. If this is wrong, the code below will have to be
        // modified.

        tileIdNodes = tiles.SelectNodes("./t");
        foreach(XmlNode node in tileIdNodes)
        {
            int tileId = node.GetAttribute<int>("id");
            if(tileId < 0)
            {
                continue;
            }
            int ntileId = OffsetTileId(tileId, globalModel);
            node.SetAttribute("id", ntileId);

            // With North nothing is rotated, so the wall attributes stay as they are.
            if(this.direction == UnitDirections.North)
            { 
                continue;
            }

            // First get directions from previous placement.
            Dictionary<string, string> oldVals = new Dictionary<string, string>();
            // Each wall value has the form "x_Direction_...". The direction part is rotated and
            // the value moves to the wall slot of the new direction. All four are collected before
            // writing so no value is overwritten before it is read.
            for(int i = 0; i < 4; ++i)
            {
                string key = "w" + i; 
                string value = node.GetAttribute<string>(key);
                string[] splitValue = value.Split('_');
                UnitDirections oldDirection = (UnitDirections) Enum.Parse(typeof(UnitDirections), splitValue[1]);
                oldDirection = RotateDirection(oldDirection);
                splitValue[1] = oldDirection.ToString();
                value = string.Join("_", splitValue);
                key = "w" + SHTileModel.GetWallNumber(oldDirection);
                oldVals[key] = value;
            }
            foreach(var pair in oldVals)
            {
                node.SetAttribute(pair.Key, pair.Value);
            }
        }

        // Every direction attribute in the document is turned by the piece rotation.
        XmlNodeList transformationNodes = document.SelectNodes("//*[@direction]");
        foreach(XmlNode node in transformationNodes)
        {
            UnitDirections dir = node.GetAttribute<UnitDirections>("direction");
            dir = RotateDirection(dir);
            node.SetAttribute("direction", dir);
        }

        // Check for id clashes. Id clashes can happen in these cases:
        // 1) Simulation / dynamic spawners are scparse in level design tools, so piece prefab can have
        //    same ids as another piece prefab. This will cause ids to clash.
        // 2) If same piece is placed two times, second piece will have same prefab ids as the first piece
        //    which will subsequently cause id clashes.
        // So, this step will go through all the ids in the piece xml and try to make them local id space
        // of the given piece. Then the id components (set to use local ids) will be processed via
        // RecalculatePrefabIds.
        RecalculateIds(document);
        
        return document;
    }

    public void RecalculatePrefabIds(GameObject prefab)
    {
        // An empty dictionary means GetLevelDocument has not run for this model.
        if(this.idDictionary.Count == 0)
        {
            Debug.LogError("Called recalculate prefab ids for the piece " + Definition.Name + " but the idDictionary is empty !");
            return;
        }

        DoorComp[] compDoor = prefab.GetComponentsInChildren<DoorComp>();
        foreach(DoorComp door in compDoor)
        {
            door.ID = ChangeID(door.ID);
        }

        StateObjectComp[] compStateObjComp = prefab.GetComponentsInChildren<StateObjectComp>();
        foreach(StateObjectComp comp in compStateObjComp)
        {
            comp.ID = ChangeID(comp.ID);
        }

        GameObjectEntityComponent[] compGameObjEntityComp = prefab.GetComponentsInChildren<GameObjectEntityComponent>();
        foreach(GameObjectEntityComponent comp in compGameObjEntityComp)
        {
            comp.EntityName = ChangeID(comp.EntityName);
        }

        TriggerBox[] compTriggerBox = prefab.GetComponentsInChildren<TriggerBox>();
        foreach(TriggerBox box in compTriggerBox)
        {
            int id = box.ID;
            // Boxes with id 0 are left unchanged.
            if(id == 0)
            {
                Debug.LogError("Trigger box for the piece " + Definition.Name + " contains ID that is 0. Run FixTriggerBoxIDs script on the piece prefab !");
                continue;
            }

            // Special ID calculation for trigger boxes - these ids must be unique
            id = (HighIdMultiplier * Index) + id;
            box.ID = id;
        }
    }

    public int OffsetTileId(int tileId, EndlessModeModel globalModel)
    { 
        // Local id to coordinates uses the unrotated width. For example N = 4 and id 6 give (1,
        // 2). Facing East with M = 3 that becomes (2, 1) plus the placement, and the global id is
        // i * globalN + j.
        int tileI = tileId / Definition.N;
        int tileJ = tileId % Definition.N;

        GridPoint tileOffset = OffsetTileCoordinates(tileI, tileJ);
        return tileOffset.i * globalModel.N + tileOffset.j;
    }

    // This method will transform the piece local tile location to the global space, using
    // the piece rotation and placement.
    public GridPoint OffsetTileCoordinates(int i, int j)
    {
        int tileI = i;
        int tileJ = j;

        // East maps (i, j) to (j, M - 1 - i), West to (N - 1 - j, i), and South to (M - 1 - i, N -
        // 1 - j).
        if(direction == UnitDirections.East)
        {
            tileI = j;
            tileJ = (Definition.M - i - 1);
        }
        else if(direction == UnitDirections.West)
        {
            tileI = (Definition.N - j - 1);
            tileJ = i;
        }
        else if(direction == UnitDirections.South)
        {
            tileI = (Definition.M - i - 1);
            tileJ = (Definition.N - j - 1);
        }

        tileI = tileI + iPos;
        tileJ = tileJ + jPos;

        return new GridPoint(tileI, tileJ);
    }

    // This method reverses the result of OffsetTileCoordinates and returns original piece tile coordinates.
    public GridPoint ReverseOffsetTileCoordinates(int i, int j)
    {
        int tileI = i - iPos;
        int tileJ = j - jPos;

        GridPoint result = new GridPoint(tileI, tileJ);
        if(direction == UnitDirections.East)
        {
            // Inverse of OffsetTileCoordinates using the world extents, after the placement offset
            // is removed.
            result.i = WorldN - tileJ - 1;
            result.j = tileI;
        }
        else if(direction == UnitDirections.West)
        {
            result.i = tileJ;
            result.j = WorldM - tileI - 1;
        }
        else if(direction == UnitDirections.South)
        {
            result.i = WorldM - tileI - 1;
            result.j = WorldN - tileJ - 1;
        }

        // An out-of-range result is logged but still returned, so callers must not assume a valid
        // tile.
        if(result.i < 0 || result.j < 0 || result.i >= Definition.M || result.j >= Definition.N)
        {
            Debug.LogError("Reverse offset tile coordinates returned wrong result for piece " + this.Id + ". The tile might be not in the piece. The world tile: " + i + ":" + j + "; The local result: " + result);
        }

        return result;
    }
 
    public UnitDirections RotateDirection(UnitDirections dir)
    {
        if(dir == UnitDirections.None)
        {
            return dir;
        }

        // The input direction is turned by the difference between this piece's direction and
        // North. Negative results are wrapped by adding 4.
        int dirInt = (int) UnitDirections.North - (int) this.direction;
        int outDir = (int) dir - dirInt;
        if(outDir < 0)
        {
            outDir += 4;
        }

        return (UnitDirections) outDir;
    }

    // Checks if the piece intersects the specified piece, based on their grid location
    public bool Intersects(PieceModel otherPiece)
    {
        // Note that this is not absolutely precise because pieces might intersect with only corners ?
        // but this version is ok for the purpose of the game, since it disqualifies scenarios of
        // pieces intersecting along multiple rows and columns. For this reason, this method provides
        // two behaviors:
        // 1) Simply if piece locations are not intersected, it quickly exits
        // 2) Otherwise, it tries to find at least one tile that this location occupies
        if(otherPiece == this)
        {
            // A piece never intersects itself.
            return false;
        }

        int thisMinI = this.iPos;
        int thisMinJ = this.jPos;
        int thisMaxI = this.iPos + this.WorldM - 1;
        int thisMaxJ = this.jPos + this.WorldN - 1;

        int otherMinI = otherPiece.iPos;
        int otherMinJ = otherPiece.jPos;
        int otherMaxI = otherPiece.iPos + otherPiece.WorldM - 1;
        int otherMaxJ = otherPiece.jPos + otherPiece.WorldN - 1;

        // A quick bounding-rectangle test runs first, because the tile-by-tile check below costs
        // tiles × tiles comparisons.
        if(thisMinI > otherMaxI || thisMaxI < otherMinI || thisMinJ > otherMaxJ || thisMaxJ < otherMinJ)
        {
            return false;
        }
        
        foreach(var kvPair in Definition.Tiles)
        {
            
            GridPoint thisTile = OffsetTileCoordinates(kvPair.Value.IPos, kvPair.Value.JPos);
            foreach(var otherPair in otherPiece.Definition.Tiles)
            {
                GridPoint otherTile = otherPiece.OffsetTileCoordinates(otherPair.Value.IPos, otherPair.Value.JPos);
                if(thisTile.i == otherTile.i && thisTile.j == otherTile.j)
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Checks if the piece intersects a specific for this piece, based on world/global coordinates
    public bool Intersects(GridPoint tile)
    {
        // Tests only the rotated bounding rectangle, not the actual tiles of the piece.
        return tile.i >= iPos && tile.i < this.WorldM + iPos && tile.j >= jPos && tile.j < this.WorldN + jPos;
    }

    public PieceTileDefinition GetTileDefinitionByWorldTile(GridPoint tile)
    {
        GridPoint pieceTile = ReverseOffsetTileCoordinates(tile.i, tile.j);
        // The local id is rebuilt with the unrotated width N, matching how definition ids are
        // numbered.
        int pieceTileId = pieceTile.i * Definition.N + pieceTile.j;
        return Definition.GetTile(pieceTileId);
    }

    public void SetConnection(PieceModel otherModel, PieceTileDefinition thisConnector, PieceTileDefinition otherConnector)
    {
        // The link is recorded on both pieces, keyed by each side's own connector id.
        this.connections[thisConnector.Id] = otherModel;
        otherModel.connections[otherConnector.Id] = this;
    }

    public void DetachAllConnections()
    {
        // Keys are snapshotted before iterating. The other side then removes its reference back to
        // this piece.
        List<int> connectorIds = new List<int>(this.connections.Keys);
        foreach(int connectorId in connectorIds)
        {
            PieceModel otherModel = this.connections[connectorId];
            otherModel.DetachConnection(this);
        }
        this.connections.Clear();
        this.overridenConnectors.Clear();
    }

    public PieceModel GetConnectedModel(PieceTileDefinition connector)
    {
        PieceModel result;
        if(connections.TryGetValue(connector.Id, out result))
        {
            return result;
        }
        return null;
    }
    
    /// <summary>
    /// Returns the first connector in definition order that has no connection, or null when every
    /// connector is used.
    /// </summary>
    public PieceTileDefinition GetOpenConnector()
    {
        foreach(PieceTileDefinition connector in Definition.AllConnectors)
        { 
            if(GetConnectedModel(connector) == null)
            {
                return connector;
            }
        }
        return null;
    }

    /**
     * This method updates the distance data between the model that is being placed
     * now and the previouly placed model. previousModel - last placed model, this
     * method should be called on a new model.
     */
    public void UpdateDistances(PieceModel previousModel)
    {
        // Update the distance to closest module
        if (this.Definition.PieceType == PieceType.Normal)
        {
            // Entrance and Room pieces keep their current distance unchanged.
            distanceToClosestModule = 0;
        }
        else if(this.Definition.PieceType == PieceType.Corridor)
        {
            distanceToClosestModule = previousModel.distanceToClosestModule + 1;
        }

        // Update the number of pieces back
        if(previousModel.Definition.PieceType == PieceType.Entrance || previousModel.Definition.PieceType == PieceType.Normal)
        {
            numberOfModulesBack = previousModel.numberOfModulesBack + 1;
        }
        else
        {
            numberOfModulesBack = previousModel.numberOfModulesBack;
        }
    }

    public void UpdateOverridenConnectors(PieceModel fromModel, PieceTileDefinition fromConnector, PieceTileDefinition toConnector)
    {
        /*
         * Exit connectors only match exit or a none conneciton.
         * None-tiles can match with anything.
         * Enter tiles cannot be linked using this method. Only through some kind of editor tool.
         * They get assigned when exit is matched with something.
         */

        ConnectorType fromConnectorType = fromModel.GetConnectorType(fromConnector);
        // Only an Exit on the source side changes overrides.
        if(fromConnectorType == ConnectorType.None || fromConnectorType == ConnectorType.Entrance)
        {
            return;
        }

        if(fromConnectorType == ConnectorType.Exit)
        {
            if(toConnector.Connector == ConnectorType.None)
            {
                this.OverrideConnectorType(toConnector, ConnectorType.Entrance);
            }
            foreach(PieceTileDefinition connector in this.Definition.AllConnectors)
            {
                if(connector == toConnector || connector.Connector != ConnectorType.None)
                {
                    continue;
                }
                this.OverrideConnectorType(connector, ConnectorType.Exit);
            }
        }
    }

    /**
     * Gets a connector type for a tile. Checks if there are any overriden connectors
     * before.
     */
    public ConnectorType GetConnectorType(PieceTileDefinition connector)
    {
        ConnectorType connectorType;
        if(overridenConnectors.TryGetValue(connector.Id, out connectorType))
        {
            return connectorType;
        }
        return connector.Connector;
    }

    /**
     * Gets list of connectors of a certain type. Overriden connector types are
     * taken into account.
     */
    public List<PieceTileDefinition> GetConnectors(ConnectorType connectorType)
    { 
        List<PieceTileDefinition> result = new List<PieceTileDefinition>();

        foreach(PieceTileDefinition tile in Definition.AllConnectors)
        {
            if(GetConnectorType(tile) == connectorType)
            {
                result.Add(tile);
            }
        }

        return result;
    }
    #endregion


    #region Private methods

    /**
     * Overrides the a specific connector type. Only connectors of none type
     * are overriden.
     */
    private void OverrideConnectorType(PieceTileDefinition connector, ConnectorType connectorType)
    {
        if(connector.Connector != ConnectorType.None)
        {
            return;
        }

        this.overridenConnectors[connector.Id] = connectorType;
    }

    private void DetachConnection(PieceModel model)
    {
        // -1 marks "not found". Only the first connector linking to the model is removed.
        int killKey = -1;
        foreach(int key in connections.Keys)
        {
            PieceModel otherModel = connections[key];
            if(otherModel == model)
            {
                killKey = key;
                break;
            }
        }
        if(killKey != -1)
        { 
            connections.Remove(killKey);
        }
    }

    private void RecalculateIds(XmlDocument document)
    {
        // Ids can appear in two possible nodes in the editul file - with "ID" attribute, and
        // in variables, if the variables happen to use id expressions. 
        idDictionary.Clear();

        // Matches only elements whose ID attribute is present and not empty.
        XmlNodeList idNodes = document.SelectNodes("//*[@ID!='']");
        XmlNodeList oldConditionNodes = document.SelectNodes("//condition | //conditionExpression");
        XmlNodeList oldEffectNodes = document.SelectNodes("//effect | //executeExpression");
        XmlNodeList newConditionNodes = document.SelectNodes("//luaCondition | //luaConditionExpression");
        XmlNodeList newEffectNodes = document.SelectNodes("//luaEffect | //luaExecuteExpression");

        // This is not perfect but it covers enough cases
        XmlNodeList specialEntityValues = document.SelectNodes("/level/SpecialEntityValues/entity");

        foreach(XmlNode idNode in idNodes)
        {
            // Store ids in local space
            string id = idNode.GetAttribute<string>("ID");
            // Prefixing with the piece id keeps ids unique per placement. For example piece "p2"
            // and ID "door1" give "p2_door1".
            string nid = this.id + "_" + id;
            idDictionary[id] = nid;
            idNode.SetAttribute("ID", nid);
        }

        // Old expressions reference ids as Level.<id>. and new expressions reference ids
        // inside quotes, so each kind uses its own regex.
        foreach (XmlNode oldNode in oldConditionNodes)
        {
            string olds = ReplaceIdForExpression(oldExpressionMatch, oldNode.InnerText);
            WriteCDATA(oldNode, olds);
        }

        foreach (XmlNode oldNode in oldEffectNodes)
        {
            string olds = ReplaceIdForExpression(oldExpressionMatch, oldNode.InnerText);
            WriteCDATA(oldNode, olds);
        }

        foreach(XmlNode newNode in newConditionNodes)
        {
            string news = ReplaceIdForExpression(newExpressionMatch, newNode.InnerText);
            WriteCDATA(newNode, news);
        }

        foreach(XmlNode newNode in newEffectNodes)
        {
            string news = ReplaceIdForExpression(newExpressionMatch, newNode.InnerText);
            WriteCDATA(newNode, news);
        }

        foreach(XmlNode specialEntityNode in specialEntityValues)
        {
            string path = specialEntityNode.GetAttribute<string>("path", string.Empty);
            string newPath = ReplaceIdForExpression(oldExpressionMatch, path);
            specialEntityNode.SetAttribute("path", newPath);
        }
    }

    private void WriteCDATA(XmlNode node, string expression)
    {
        // RemoveAll also drops the node's attributes before the expression is written back as
        // CDATA.
        node.RemoveAll();
        node.AppendChild(node.OwnerDocument.CreateCDataSection(expression));
    }
    
    private string ReplaceIdForExpression(string regex, string expression)
    {
        Regex exp = new Regex(regex);
        string news = exp.Replace(expression, match =>
        {
            string name = match.Groups[2].Value;
            string nname = ChangeID(name);
            return match.Groups[1].Value + nname + match.Groups[3].Value;
        });
        return news;
    }

    private string ChangeID(string val)
    {
        string nval;
        if(!idDictionary.TryGetValue(val, out nval))
        {
            // Ids not found in the dictionary, such as ids from outside this piece, are kept
            // unchanged.
            nval = val;
        }
        return nval;
    }
    #endregion
}
