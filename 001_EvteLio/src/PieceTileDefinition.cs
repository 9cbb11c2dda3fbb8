/*
 * Stores one tile of a piece as a read-only record. It holds the tile id, the tile's i/j position
 * inside the piece, and the connector type and direction taken from the tile's component data.
 * ToString lists all five values.
 */
using GarroTix.NetworkedCombatSystem;

/**
 * Defines piece tile - used to store individual tile data. Non modular.
 */
public class PieceTileDefinition
{
    private int id = 0;
    private int iPos = 0;
    private int jPos = 0;
    private ConnectorType connector = ConnectorType.None;
    private UnitDirections direction = UnitDirections.None;

    /// <summary>
    /// Values are stored exactly as passed in. Nothing checks that i and j fall inside the piece,
    /// or that the id matches the position.
    /// </summary>
    public PieceTileDefinition(int id, int i, int j, ConnectorType connector, UnitDirections direction)
    {
        this.id = id;
        this.iPos = i;
        this.jPos = j;
        this.connector = connector;
        this.direction = direction;
    }

    #region Properties
    public int Id { get { return id; } }
    public int IPos { get { return iPos; } }
    public int JPos { get { return jPos; } }
    public ConnectorType Connector { get { return connector; } }
    public UnitDirections Direction { get { return direction; } }
    #endregion


    public override string ToString()
    {
        return string.Format("[PieceTileDefinition: Id={0}, IPos={1}, JPos={2}, Connector={3}, Direction={4}]", Id, IPos, JPos, Connector, Direction);
    }
}
