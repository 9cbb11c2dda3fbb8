/*
 * Records a unit being placed on a tile, or the same event without a tile, as a result event. It
 * keeps only ids, which Unit and Tile resolve through Combat.Model when read.
 */
using System;
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	[Serializable()]
	public class PoseUnitEvent : BaseEvent, IResultEvent
	{

		#region Fields

		protected bool posed;

		protected int unitId = -1;

		protected int tileId = -1;

		#endregion


		#region Constructors

		protected PoseUnitEvent (SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}
		
		/// <summary>
		/// With no tile given, posed is false and tileId stays -1.
		/// </summary>
		public PoseUnitEvent (GameUnit unit)
		{
			this.unitId = unit.Id;
			this.tileId = -1;
			this.posed = false;
		}

		/// <summary>
		/// This is the only constructor that sets posed to true.
		/// </summary>
		public PoseUnitEvent (GameUnit unit, TileModel tile)
		{
			this.unitId = unit.Id;
			this.tileId = tile.Id;
			this.posed = true;
		}

		#endregion

		#region Public

		public int UnitId {
			get {
				return unitId;
			}
		}

		public GameUnit Unit {
			get {
				return Combat.Model.GetUnit (unitId);
			}
		}

		public TileModel Tile
		{
			get
			{
				return Combat.Model.GetTile(tileId);
			}
		}

		public bool Posed
		{
			get
			{
				return posed;
			}
		}

		#endregion
	}
}
