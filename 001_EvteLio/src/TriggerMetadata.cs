using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Tile metadata of a trigger: the tile whose state the trigger's Tile entity reports.
/// </summary>
public class TriggerMetadata : BaseTileMetadata
{
	/// <summary>
	/// The tile the metadata was added to.
	/// </summary>
	public new SHTileModel Tile
	{
		get { return tile as SHTileModel; }
	}
}
