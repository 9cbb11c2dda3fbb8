using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	[Serializable]
	public class LevelObject : ISerializable
	{
		#region Fields

		protected int id = -1;
		
		protected int tileId = -1;
		
		protected bool active = true;
		
		protected UnitDirections direction = UnitDirections.None;
		
		protected string name = "";
		
		protected bool blockMovement = false;
		
		protected bool blockLOS = false;

		protected int priority = 0;

		protected string clientID = "";

		[NonSerialized]
		protected ObjectContainer container = null;

		#endregion

		#region Constructors

		protected LevelObject (SerializationInfo info, StreamingContext context)
		{
			// Field values come back by reflection, so renaming a field breaks reading data
			// written before the rename.
			SerializationHelper.Deserialize (this, info, context);
		}

		public LevelObject ()
		{
			// A fresh id is drawn from the game model on every construction; deserialization does
			// not draw one.
			id = Model.GameModel.Instance.GenerateLevelObjectId ();
		}

		#endregion
		
		#region ISerializable
		
		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// default fields
			SerializationHelper.Serialize (this, info, context);
		}
		
		#endregion

		#region Accessors

		/// <summary>
		/// Уникальный идентификатор игрового объекта.
		/// </summary>
		public int Id
		{
			get
			{
				return id;
			}
		}

		public string ClientID
		{
			get
			{
				return clientID;
			}
			set
			{
				clientID = value;
			}
		}

		/// <summary>
		/// Признак заколоченности объкта, т.е. невозможности прохода через этот объект.
		/// </summary>
		public bool BlockMovement
		{
			get
			{
				return blockMovement;
			}
			set
			{
				blockMovement = value;
			}
		}

		/// <summary>
		/// Признак непрозрачности объекта.
		/// </summary>
		public bool BlockLOS
		{
			get
			{
				return blockLOS;
			}
			set
			{
				blockLOS = value;
			}
		}

		/// <summary>
		/// Признак двери.
		/// </summary>
		public virtual bool IsDoor
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Приоритет рисования.
		/// </summary>
		public int Priority
		{
			get
			{
				return priority;
			}
			set
			{
				priority = value;
			}
		}

		/// <summary>
		/// Признак того, что объект активен, т.е. не был использован.
		/// </summary>
		public bool Active
		{
			get
			{
				return active;
			}
			set
			{
				active = value;
			}
		}

		/// <summary>
		/// Плитка, на которой объект выставлен.
		/// </summary>
		public TileModel Tile
		{
			get
			{
				Model.GameModel model = Combat.Model;
				return model.GetTile(tileId);
			}
		}
		public int TileId
		{
			get
			{
				return tileId;
			}
			set
			{
				tileId = value;
			}
		}
		
		/// <summary>
		/// Направление объекта.
		/// </summary>
		public UnitDirections Direction
		{
			get
			{
				return direction;
			}
			set
			{
				direction = value;
			}
		}

		#endregion

		#region Public

		/// <summary>
		/// Попробовать использовать объект.
		/// </summary>
		public virtual bool Use (GameUnit unit)
		{
			return false;
		}

		/// <summary>
		/// Выставить объект.
		/// </summary>
		public void Pose(TileModel tile) {
			tile.AddLevelObject(this);
		}

		/// <summary>
		/// Убрать объект.
		/// </summary>
		public void Remove (TileModel tile)
		{
			tile.RemoveLevelObject(this);
		}

		/// <summary>
		/// Признак того, может ли юнит, стоящий в данный момент на плитке с объектом, использовать его
		/// в направлении dir.
		/// </summary>
		public virtual bool CanBeUsed (GameUnit unit, UnitDirections dir)
		{
			// Checks run from cheapest to most specific: the object is used up, it is not placed,
			// then the unit is not able to act.
			if (!active) {
				return false;
			}
			if (IsFree ()) {
				return false;
			}
			if (unit.IsDead() || unit.IsFree()) {
				return false;
			}
			// A unit on the object's own tile can use it only if the object does not block
			// movement.
			if (unit.SafeTileId == tileId) {
				return !BlockMovement;
			}
			// Otherwise the unit must be on a tile from which the object's tile is accessible; dir
			// is not checked here.
			if (unit.SafeTile.IsAccessible(Tile, 0)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Признак того, может ли юнит, стоящий в данный момент на плитке с объектом, использовать его.
		/// </summary>
		public bool CanBeUsed (GameUnit unit)
		{
			return CanBeUsed(unit, unit.Direction);
		}

		/// <summary>
		/// Возвращает признак свободности объекта, т.е. признак того, что нигде не установлен.
		/// </summary>
		public bool IsFree ()
		{
			// -1 is the "not placed" mark; the same value is used as the default for tileId.
			return tileId == -1;
		}
		
		#endregion

		#region Comparater interface

		public class PriorityComparer : IComparer
		{
			public PriorityComparer() { }
			#region IComparer Members
			
			public int Compare(object x, object y)
			{
				LevelObject obj1 = x as LevelObject;
				LevelObject obj2 = y as LevelObject;


				// Subtraction ordering: lower Priority sorts first, and a non-LevelObject argument
				// throws a NullReferenceException.
				return (obj1.Priority - obj2.Priority);
			}
			
			#endregion
		}
		#endregion
	}
}
