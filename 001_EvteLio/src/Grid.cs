using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Names of the highlight groups a tile can be in at the same time.
/// </summary>
public static class GridGroupID
{
	public const string selection = "selection";
	public const string selectionExtra = "selectionExtra";
	public const string confirmation = "confirmation";
}

/// <summary>
/// Names of the states a tile takes inside a highlight group.
/// </summary>
public static class GridStateID
{
	public const string selectedMove = "selectedMove";
	public const string selectedFire = "selectedFire";
	public const string selectedTeammate = "selectedTeammate";
	public const string selectedDeploy = "selectedDeploy";
	public const string selectedConfirm = "selectedConfirm";
}

/// <summary>
/// The view of the combat grid: one GridTile object per tile of the model. Tile (i, j) has its
/// centre at position + (j * scale, 0, -i * scale): rows run along -z, columns along +x, and
/// position is the centre of the first tile.
/// </summary>
public class Grid : MonoBehaviour, IGrid
{
	public float scale = 2.0f;
	public float angle = -90.0f;
	public Vector3 position = Vector3.zero;

	[SerializeField]
	private GameObject hexTilePrefab;
	[SerializeField]
	private GameObject squareTilePrefab;
	[SerializeField]
	private GameObject mainContainer;
	[SerializeField]
	private bool forceContainerUsage;

	private GridModel model;
	private GridTile[] tiles = new GridTile[0];

	// group -> tiles currently in a state of that group
	private Dictionary<string, List<GridTile>> groups = new Dictionary<string, List<GridTile>>();

	public GridModel Model
	{
		get { return model; }
	}

	public GridTileType TileType
	{
		get { return GridTileType.Square; }
	}

	public GameObject HexTilePrefab
	{
		get { return hexTilePrefab; }
	}

	public GameObject SquareTilePrefab
	{
		get { return squareTilePrefab; }
	}

	public GameObject MainContainer
	{
		get { return mainContainer; }
	}

	public bool ForceContainerUsage
	{
		get { return forceContainerUsage; }
	}

	/// <summary>
	/// Builds one tile object per model tile; an earlier grid is cleared first.
	/// </summary>
	public void Init(GridModel gridModel)
	{
		Clear();
		model = gridModel;
		if (model == null)
			return;
		tiles = new GridTile[model.Count];
		foreach (TileModel tileModel in model.Tiles)
		{
			GameObject go = new GameObject("tile_" + tileModel.IPos + "_" + tileModel.JPos);
			go.transform.parent = transform;
			GridTile tile = go.AddComponent<GridTile>();
			tile.Init(this, tileModel);
			go.transform.position = tile.GetWorldCenter();
			tiles[tileModel.Id] = tile;
		}
	}

	/// <summary>
	/// Removes every tile object and highlight.
	/// </summary>
	public void Clear()
	{
		foreach (GridTile tile in tiles)
		{
			if (tile != null)
				Destroy(tile.gameObject);
		}
		tiles = new GridTile[0];
		groups.Clear();
		model = null;
	}

	/// <summary>
	/// Null for an id outside the grid.
	/// </summary>
	public GridTile GetTile(int id)
	{
		if (id < 0 || id >= tiles.Length)
			return null;
		return tiles[id];
	}

	/// <summary>
	/// The tile whose square holds the world point; null outside the grid.
	/// </summary>
	public GridTile GetTile(Vector3 worldPos)
	{
		if (model == null)
			return null;
		int i, j;
		// The first tile's centre is half a tile in from the grid's corner.
		Vector3 corner = position + new Vector3(-scale * 0.5f, 0, scale * 0.5f);
		GetTilePosition(worldPos, corner, scale, out i, out j);
		if (i < 0 || j < 0 || i >= model.M || j >= model.N)
			return null;
		return GetTile(i * model.N + j);
	}

	/// <summary>
	/// World centre of tile (i, j) of this grid.
	/// </summary>
	public Vector3 GetTileCenter(int i, int j)
	{
		return GetTilePoint(position, scale, i, j);
	}

	/// <summary>
	/// Row and column of the square that holds worldPos, for a grid whose tile (0, 0) starts at
	/// gridOrigin (its minimum x and maximum z); rows run along -z, columns along +x.
	/// </summary>
	public static void GetTilePosition(Vector3 worldPos, Vector3 gridOrigin, float tileSize, out int i, out int j)
	{
		j = Mathf.FloorToInt((worldPos.x - gridOrigin.x) / tileSize);
		i = Mathf.FloorToInt((gridOrigin.z - worldPos.z) / tileSize);
	}

	/// <summary>
	/// The point of tile (i, j) that corresponds to gridOrigin for tile (0, 0).
	/// </summary>
	public static Vector3 GetTilePoint(Vector3 gridOrigin, float tileSize, int i, int j)
	{
		return new Vector3(gridOrigin.x + j * tileSize, gridOrigin.y, gridOrigin.z - i * tileSize);
	}

	/// <summary>
	/// Puts the tiles in the given state of the group. dirs, when given, holds one rotation
	/// (Euler angles) per tile for the state marker. With clear the group's earlier tiles leave it
	/// first; without, the tiles are added to it.
	/// </summary>
	public void SetGroupState(string group, string state, ArrayList tiles, ArrayList dirs = null, bool clear = true)
	{
		if (clear)
			ClearGroupState(group);

		List<GridTile> members;
		if (!groups.TryGetValue(group, out members))
		{
			members = new List<GridTile>();
			groups[group] = members;
		}
		for (int k = 0; k < tiles.Count; k++)
		{
			GridTile tile = tiles[k] as GridTile;
			if (tile == null)
				continue;
			Vector3 dir = (dirs != null && k < dirs.Count) ? (Vector3)dirs[k] : Vector3.zero;
			tile.SetState(group, state, dir);
			if (!members.Contains(tile))
				members.Add(tile);
		}
	}

	/// <summary>
	/// Takes every tile out of the group.
	/// </summary>
	public void ClearGroupState(string group)
	{
		List<GridTile> members;
		if (!groups.TryGetValue(group, out members))
			return;
		foreach (GridTile tile in members)
		{
			if (tile != null)
				tile.ClearState(group);
		}
		members.Clear();
	}

	public void ObjectPosedToTile(GridTile tile, GameObject obj)
	{
		if (ForceContainerUsage && mainContainer != null)
			obj.transform.parent = mainContainer.transform;
	}
}
