using UnityEngine;

namespace EvteLio.TXEditor
{
	/// <summary>
	/// The grid cell of a position on the ground: m counts rows along z and n columns along x, in
	/// tiles of 2 units. A position inside a tile gives that tile, e.g. x = 3 gives n = 1.
	/// </summary>
	public struct MatrixPosition
	{
		private const float TileSize = 2f;

		public int m;
		public int n;

		public MatrixPosition(Vector3 position)
		{
			m = Mathf.FloorToInt(position.z / TileSize);
			n = Mathf.FloorToInt(position.x / TileSize);
		}
	}
}
