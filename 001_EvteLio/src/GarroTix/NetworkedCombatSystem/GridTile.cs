using UnityEngine;
 

namespace GarroTix.NetworkedCombatSystem
{
	public interface GridTileRenderer
	{
		/// <summary>
		/// angle and scale place the mesh. state supplies the mesh and the vertical offset.
		/// </summary>
		void DrawTile(Vector3 pos, float angle, float scale, GridTileDescriptor tileDescriptor, IGridTileState state);
		void ClearTile();
	}

	public enum GridTileType
	{
		Hex,
		Square
	}

	/// <summary>
	/// ForceContainerUsage requires objects placed on tiles to be parented under MainContainer.
	/// </summary>
	public interface IGrid
	{
		GridTileType TileType { get; }
		GameObject HexTilePrefab { get; }
		GameObject SquareTilePrefab { get; }

		/// <summary>
		/// Called after obj is placed on the tile.
		/// </summary>
		void ObjectPosedToTile(GridTile tile, GameObject obj);

		GameObject MainContainer { get; }
		bool ForceContainerUsage { get; }
	}

	public interface IGridTileState
	{
		bool DisabledState { get; }
		string Name { get; }
		string MeshStorageName { get; }
		GameObject StateMeshObject { get; }
		/// <summary>
		/// Added to the tile's height when the state mesh is drawn.
		/// </summary>
		float YOffset { get; }
	}
}
