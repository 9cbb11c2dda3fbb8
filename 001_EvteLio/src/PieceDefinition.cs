using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;

/**
 * Definition of a single piece. Contains level document and stores special
 * tiles data. 
 */
public class PieceDefinition
{
    private XmlDocument level = null;
    private string name = null;
    private PieceType pieceType = PieceType.Normal;
    private PieceDifficulty difficulty = PieceDifficulty.Normal;
    /// <summary>
    /// Piece size in tiles: m rows along i and n columns along j. Tile ids are numbered row by row
    /// as i * n + j, which PieceModel relies on when it maps ids back to coordinates.
    /// </summary>
    private int m = 0;
    private int n = 0;
    private Dictionary<int, PieceTileDefinition> tiles = null;
    private Dictionary<ConnectorType, List<PieceTileDefinition>> connectors = null;
    private List<PieceTileDefinition> allConnectors = null;
    private Vector3 startPosition = Vector3.zero;

    public XmlDocument Level { get{ return level; }}
    public string Name { get{ return name; }}
    public Dictionary<int, PieceTileDefinition> Tiles { get{ return tiles; }}
    public Dictionary<ConnectorType, List<PieceTileDefinition>> Connectors{ get{ return connectors; }}
    public List<PieceTileDefinition> AllConnectors { get{ return allConnectors; }}
    public PieceType PieceType { get{ return pieceType; } }
    public PieceDifficulty Difficulty { get{ return difficulty; } }
    public int M { get{ return m; }}
    public int N { get{ return n; }}
    public int Square { get { return m * n; } }
    public Vector3 StartPosition { get { return startPosition; } }

    /// <summary>
    /// Returns null for an id with no tile. Tiles is only filled when the editor document has a
    /// PieceData node.
    /// </summary>
    public PieceTileDefinition GetTile(int id)
    {
        PieceTileDefinition tile;
        if(!(Tiles.TryGetValue(id, out tile)))
        {
            return null;
        }
        return tile;
    }

    /**
     * This method takes an xml document and builds a piece definition
     * based on the contents of xml document. This must not be a random
     * level xml document, but the fragment that is used by the level
     * design tools.
     */
    public static PieceDefinition FromEditorXml(XmlDocument pieceDoc)
    {
        PieceDefinition definition = new PieceDefinition();
        definition.level = pieceDoc;

        XmlNode pieceDataNode = pieceDoc.SelectSingleNode("/level/PieceData");
        // Without a PieceData node only the document is kept. Name stays null, Tiles and the
        // connector collections stay null, and M and N stay zero.
        if(pieceDataNode == null)
        {
            return definition;
        }

        // Parse start postion and piece name
        XmlNode sceneNode = pieceDoc.SelectSingleNode("/level/Scene");
        // The prefab name doubles as the definition id that PieceModel stores and later reloads
        // the definition by.
        definition.name = sceneNode.GetAttribute<string>("prefab");
        definition.startPosition = new Vector3(
            sceneNode.GetAttribute<float>("offsetX"),
            0.0f,
            sceneNode.GetAttribute<float>("offsetZ")
        );

        // Parse additional piece attributes. If they are missing, default values are used.
        definition.pieceType = pieceDataNode.GetAttribute("type", PieceType.Normal);
        definition.difficulty = pieceDataNode.GetAttribute("difficulty", PieceDifficulty.Normal);

        // Parse size
        XmlNode tilesNode = pieceDoc.SelectSingleNode("/level/tiles");
        definition.m = tilesNode.GetAttribute<int>("m");
        definition.n = tilesNode.GetAttribute<int>("n");

        // To determine if tile is considered a special tile (meaning connectors, tiles that have direction etc)
        // first we need to find Tiling component with certain id. All the specital tiles are the components with
        // this id, the rest are just normal tiles. We try to find the component for each tile, and based on this
        // determine what type of special tile(if any) we are talking about
        const string componentSceneAssetId = "a0ff9b94-d3a7-11e4-b9d6-1681e6b88ec1";
        // Only scene assets with this asset id mark special tiles. Every other tile is a plain
        // tile.
        XmlNodeList componentNodes = pieceDoc.SelectNodes("/level/Scene/SceneAsset[@assetId='" + componentSceneAssetId + "']");
        Dictionary<int, XmlNode> componentNodesByTileId = new Dictionary<int, XmlNode>();
        foreach(XmlNode componentNode in componentNodes)
        {
            // Components with a missing or negative tileId are ignored. If two components share a
            // tileId, the later one wins.
            int tileId = componentNode.GetAttribute("tileId", -1);
            if(tileId < 0)
            {
                continue;
            }
            componentNodesByTileId[tileId] = componentNode;
        }

        definition.tiles = new Dictionary<int, PieceTileDefinition>();
        definition.connectors = new Dictionary<ConnectorType, List<PieceTileDefinition>>();
        definition.allConnectors = new List<PieceTileDefinition>();

        // Tiles are read in document order.
        foreach(XmlNode tileNode in tilesNode)
        {
            // If node is other than 't', it is not a tile
            if(tileNode.Name != "t")
            {
                continue;
            }

            int id = tileNode.GetAttribute<int>("id");

            // Tile cordinates
            string[] tilePos = tileNode.GetAttribute<string>("pos").Split(new char[]{':'});
            int i = int.Parse(tilePos[0]);
            int j = int.Parse(tilePos[1]);

            // If this tile is special, it will have data node storing the direction and connector type
            // for the tile. Otherwise direction and connector type stay None.
            ConnectorType connectorType = ConnectorType.None;
            UnitDirections direction = UnitDirections.None;
            XmlNode tileComponentNode;
            // Tiles without a matching component keep connector type None and direction None.
            if(componentNodesByTileId.TryGetValue(id, out tileComponentNode))
            {
                XmlNode dataNode = tileComponentNode.SelectSingleNode("ComponentData/data");
                connectorType = dataNode.GetAttribute<ConnectorType>("connectorType");
                direction = dataNode.GetAttribute<UnitDirections>("direction");
            }

            PieceTileDefinition tile = new PieceTileDefinition(id, i, j, connectorType, direction);
            // A repeated tile id replaces the earlier tile in Tiles. The earlier tile stays in the
            // connector lists if it was a connector.
            definition.tiles[tile.Id] = tile;

            // If tile has connector type, store it in list of all connectors first
            // and then store it in connector type lists. This will be used later
            // in pathfinding and simulation
            if (connectorType != ConnectorType.None)
            {
                definition.allConnectors.Add(tile);
               
                List<PieceTileDefinition> connectorList;
                // Lists are created on demand, so Connectors only has keys for connector types
                // that actually occur.
                if(!(definition.connectors.TryGetValue(connectorType, out connectorList)))
                {
                    connectorList = new List<PieceTileDefinition>();
                }
                connectorList.Add(tile);
                definition.connectors[connectorType] = connectorList;
            }
        }

        return definition;
    }

    /**
     * This method makes this piece definition editable and serializable again. Extending the
     * method is possible. Xml doc passed as argumetn must be the same xml doc that was
     * passed to the FromEditorXml function.
     */
    public void ToEditorXml(XmlDocument pieceDoc)
    {
        // "//level" matches a level element at any depth. PieceData is created when absent, so
        // reading the document again picks up type and difficulty instead of falling back to the
        // early return.
        XmlNode dataNode = pieceDoc.SelectSingleNode("//level/PieceData");
        if(dataNode == null)
        {
            dataNode = pieceDoc.CreateElement("PieceData");
            pieceDoc.SelectSingleNode("//level").AppendChild(dataNode);
        }
        dataNode.SetAttribute("type", pieceType.ToString());
        dataNode.SetAttribute("difficulty", difficulty.ToString());
    }

    /**
     * Gets list of connectors based on its connector type.
     */
    public List<PieceTileDefinition> GetConnectors(ConnectorType connectorType)
    {
        List<PieceTileDefinition> connectorList;
        if(connectors.TryGetValue(connectorType, out connectorList))
        {
            return connectorList;
        }
        // A new empty list is returned for an absent type, so adding to it does not change the
        // definition.
        return new List<PieceTileDefinition>();
    }
}
