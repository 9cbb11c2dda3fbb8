namespace GarroTix.NetworkedCombatSystem{
  /// <summary>
  /// Defines model-size for a Grid.
  /// </summary>
  public interface IGridModel{
    /// <summary>
    /// M and N are the model dimensions, and Count is the number of tiles.
    /// </summary>
    int M { get; set; }
    int N { get; set; }
    int Count { get; }
    // Get tile by Model coordinates.
    ITile GetITile(int i,int j);
    ITile GetITile(int id);
    ITile[] GetAllITiles();
    }

}
