using System;
using System.Runtime.Serialization;
using System.Collections;

namespace GarroTix.NetworkedCombatSystem
{
	#region UnitItem

	[Serializable]
	public class UnitItem : ISerializable
	{
		#region Fields

		/// <summary>
		/// Уникальный идентификатор.
		/// </summary>
		protected string id;

		/// <summary>
		/// Имя.
		/// </summary>
		protected string name;

		/// <summary>
		/// Описание.
		/// </summary>
		protected string description;

		/// <summary>
		/// Контейнер, собственником которого является данный объект.
		/// </summary>
		protected ObjectContainer container;

		#endregion

		#region Constructors

		public UnitItem()
		{
		}
		
		protected UnitItem (SerializationInfo info, StreamingContext context)
		{
			SerializationHelper.Deserialize (this, info, context);
		}
		
		/// <summary>
		/// Virtual so subclasses can add fields of their own; the reflection pass already covers
		/// fields declared in subclasses.
		/// </summary>
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// default fields
			SerializationHelper.Serialize (this, info, context);
		}

		#endregion
		
		#region Accessors

		public string Id
		{
			get
			{
				return id;
			}
			set
			{
				this.id = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				this.name = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				this.description = value;
			}
		}

		public ObjectContainer Container
		{
			get
			{
				return container;
			}
		}

		#endregion

		#region Public

		/// <summary>
		/// Sets only the back-reference; adding to the container's lists is done by
		/// ObjectContainer.Add.
		/// </summary>
		public void AssignContainer(ObjectContainer cont)
		{
			this.container = cont;
		}

		public void RemoveContainer()
		{
			this.container = null;
		}

		/// <summary>
		/// Возвращает юнита, которые содержит мех или вещмешок с данным предметом.
		/// </summary>
		/// <returns></returns>
		public GameUnit GetUnit()
		{
			if (container == null)
			{
				return null;
			}
			return container.Holder as GameUnit;
		}

		/// <summary>
		/// Активирует предмет юнита.
		/// </summary>
		/// <param name="tile"> Плитка, по которой кликнул курсор.</param>
		/// <param name="result">Результат активирования.</param>
		/// <param name="specialArguments">Специальные аргументы для действия активированного предмета.</param>
		/// <returns></returns>
		public virtual bool Activate(TileModel tile, out object result, params object[] specialArguments)
		{
			result = null;
			return false;
		}
		
		/// <summary>
		/// Возвращает список плиток, на которые предмет может оказать действие.
		/// </summary>
		/// <returns></returns>
		public virtual ArrayList GetAvailableTiles()
		{
            return new ArrayList();
		}
		
		#endregion

		#region ICloneable Members

		/// <summary>
		/// Возвращает копию предмета.
		/// </summary>
		/// <returns></returns>
		public UnitItem Clone() {
			// A deep copy through binary serialization; the container field is copied too, so the
			// whole container graph is cloned along with the item.
			return ObjectCopier.Clone<UnitItem>(this);
		}
		
		#endregion
	}

	#endregion
	
}
