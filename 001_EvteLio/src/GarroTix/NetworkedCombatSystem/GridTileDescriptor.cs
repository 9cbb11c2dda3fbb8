namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// What a GridTileRenderer is told about the tile it draws, beside the tile state. The renderers
	/// read nothing from it yet.
	/// </summary>
	public class GridTileDescriptor
	{
	}
}
