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

	/// <summary>
	/// The view of one grid tile: where objects stand on it and which highlight state it shows in
	/// each group (see Grid.SetGroupState).
	/// </summary>
	public class GridTile : MonoBehaviour
	{
		private Grid grid;
		private TileModel model;
		private System.Collections.Generic.Dictionary<string, string> states = new System.Collections.Generic.Dictionary<string, string>();
		private System.Collections.Generic.Dictionary<string, Vector3> stateDirs = new System.Collections.Generic.Dictionary<string, Vector3>();

		public void Init(Grid ownerGrid, TileModel tileModel)
		{
			grid = ownerGrid;
			model = tileModel;
		}

		public Grid Grid { get { return grid; } }

		public TileModel Model { get { return model; } }

		public int IPos { get { return model.IPos; } }

		public int JPos { get { return model.JPos; } }

		public int GetId()
		{
			return model.Id;
		}

		/// <summary>
		/// Centre of the tile on the floor.
		/// </summary>
		public Vector3 GetWorldCenter()
		{
			return grid.GetTileCenter(model.IPos, model.JPos);
		}

		/// <summary>
		/// Where an object standing on the tile is put: the floor centre.
		/// </summary>
		public Vector3 GetObjectPosition()
		{
			return GetWorldCenter();
		}

		/// <summary>
		/// Stands the object on the tile and tells the grid.
		/// </summary>
		public void PoseObject(GameObject obj)
		{
			obj.transform.position = GetObjectPosition();
			grid.ObjectPosedToTile(this, obj);
		}

		/// <summary>
		/// The state the tile shows in the group; null when it is not in the group.
		/// </summary>
		public string GetState(string group)
		{
			string state;
			return states.TryGetValue(group, out state) ? state : null;
		}

		public void SetState(string group, string state, Vector3 dir)
		{
			states[group] = state;
			stateDirs[group] = dir;
		}

		public void ClearState(string group)
		{
			states.Remove(group);
			stateDirs.Remove(group);
		}
	}
}
