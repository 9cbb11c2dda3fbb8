using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace GarroTix.NetworkedCombatSystem
{
	/// <summary>
	/// Класс, который хранит множество предметов юнита или агрегатов предметов.
	/// </summary>
	[Serializable()]
	public class ObjectContainer : ISerializable
	{
		
		#region Fields
		
		/// <summary>
		/// Класс, владеющий контейнером.
		/// </summary>
		private IContainerHolder holder;

		/// <summary>
		/// Список предметов, содержащихся в контейнере.
		/// </summary>
		[CustomSerialized]
		private List<UnitItem> objects = new List<UnitItem> ();

		/// <summary>
		/// Хеш из списков объектов.
		/// </summary>
		[CustomSerialized]
		private Dictionary<string, List<UnitItem>> groupedObjects = new Dictionary<string, List<UnitItem>> ();

		/// <summary>
		/// Имя контейнера.
		/// </summary>
		private string name = "";

		/// <summary>
		/// Признак возможности получения предметов из любого контейнера. Например, не нужно обыскивать юнита, чтобы
		/// получить патроны в подстволку. Патроны можно получить из любого вещмешка.
		/// </summary>
		[NonSerialized]
		private bool allowGlobal = false;
		
		#endregion

		#region Constructors
		
		protected ObjectContainer (SerializationInfo info, StreamingContext context)
		{
			// Reflection restores plain fields first; the two CustomSerialized collections are
			// skipped there and rebuilt below.
			SerializationHelper.Deserialize (this, info, context);
			objects = SerializationHelper.DeserializeList<UnitItem> (info, "objects");
			// Items in the grouped lists and in objects come from the same stream, so they stay
			// shared references after deserialization.
			groupedObjects = SerializationHelper.DeserializeDictionaryList<string, UnitItem> (info, "groupedObjects");
		}

		public ObjectContainer()
		{

		}

		public ObjectContainer(string name)
		{
            SetName(name);
		}

		#endregion
		
		#region ISerializable
		
		public void GetObjectData (SerializationInfo info, StreamingContext context)
		{
			// default fields
			SerializationHelper.Serialize (this, info, context);
			// lists and dictionaries
			SerializationHelper.SerializeList<UnitItem> (info, "objects", objects);
			// The dictionary is written as parallel key and list arrays, under the names
			// "groupedObjects:keys" and "groupedObjects:vals".
			SerializationHelper.SerializeDictionaryList<string, UnitItem> (info, "groupedObjects", groupedObjects);
		}

		public void SetName(string name)
		{
			this.name = name;
		}
		
		#endregion
		
		#region Accessors
		
		public bool AllowGlobal {
			get {
				return allowGlobal;
			}
			set {
				allowGlobal = value;
			}
		}

		public List<UnitItem> Objects {
			get {
				return objects;
			}
		}
		
		public Dictionary<string, List<UnitItem>> GroupedObjects {
			get {
				return groupedObjects;
			}
		}

		public IContainerHolder Holder {
			get {
				return holder;
			}
		}
		
		public string Name {
			get {
				// Name falls back to the container's own name only when no holder is assigned.
				if (Holder == null) {
					return this.name;
				} else {
					return Holder.Name;
				}
			}
		}

		public string OwnName
		{
			get
			{
				return name;
			}
		}
		
		#endregion
		
		#region Public
		
		/// <summary>
		/// Добавляет предмет в контейнер.
		/// </summary>
		/// <param name="obj">Добавляемый предмет.</param>
		public void Add(UnitItem obj) {
			// A duplicate add is ignored, which keeps objects and groupedObjects in step.
			if (!objects.Contains(obj)) {
				objects.Add(obj);
				AddGroupedLink(obj);
				// The item's back-reference is set here, but Remove(UnitItem) does not clear it.
				obj.AssignContainer(this);
			}
		}

		/// <summary>
		/// Удаление из контейнера.
		/// </summary>
		/// <param name="obj">Удаляемый объект.</param>
		public void Remove(UnitItem obj) {
			objects.Remove(obj);
			// An emptied group list is kept as a key with zero items; GetObject and
			// GetGroupedObjectsCount both allow for that.
			RemoveGroupedLink(obj);
		}

		/// <summary>
		/// Удаление из контейнера.
		/// </summary>
		/// <param name="id">Идентификатор удаляемого объекта.</param>
		public void Remove(string id) {
			UnitItem p = GetObject(id);
			if (p != null) {
				Remove(p);
				// Only removal by id clears the item's container reference.
				p.RemoveContainer();
			}
		}
		
		/// <summary>
		/// Назначает владельца контейнера.
		/// </summary>
		/// <param name="holder">Назначаемый владелец контейнера.</param>
		public void Assign(IContainerHolder holder) {
			this.holder = holder;
		}
		
		/// <summary>
		/// Удаляет владельца контейнера, превращая его в контейнер с имененем.
		/// </summary>
		public void Unasign() {
			this.holder = null;
		}

		/// <summary>
		/// Rebuilds the index from objects, for example after the items have been cloned.
		/// </summary>
		private void RecreateGroupedObjects()
		{
			groupedObjects.Clear();
			foreach(UnitItem p in objects)
			{
				AddGroupedLink(p);
			}
		}

		private void AddGroupedLink(UnitItem obj)
		{
			List<UnitItem> list = null;
			// Items are grouped by item Id, so several copies with the same Id, for example
			// "ammo", share one list.
			if (!groupedObjects.ContainsKey(obj.Id))
			{
				list = new List<UnitItem>();
				groupedObjects[obj.Id] = list; 
			}
			else
			{
				list = groupedObjects[obj.Id];
			}
			list.Add(obj);
		}

		private void RemoveGroupedLink(UnitItem obj)
		{
			if(groupedObjects.ContainsKey(obj.Id)) {
				List<UnitItem> list = groupedObjects[obj.Id];
				list.Remove(obj);
			}
		}

		/// <summary>
		/// Возвращает копию контейнера.
		/// </summary>
		/// <returns></returns>
		public ObjectContainer Clone()
		{
			ObjectContainer cont = new ObjectContainer();
			foreach(UnitItem p in objects) {
				cont.Add(p.Clone());
			}
			// Add already filled the grouping, so this rebuild gives the same result.
			cont.RecreateGroupedObjects();
			// The clone shares the holder, but its name is left empty.
			cont.Assign(Holder);
			return cont;
		}

		/// <summary>
		/// Получает объект с заданным идентификатором.
		/// </summary>
		/// <param name="id"> Идентификатор объекта.</param>
		/// <returns>Объект с заданным идентификатором.</returns>
		public UnitItem GetObject(string id)
		{
			if (!groupedObjects.ContainsKey(id))
			{
				return null;
			}
			if (groupedObjects[id].Count == 0)
			{
				return null;
			}
			// When several items share an id, the first one added is returned.
			return groupedObjects[id][0];
		}
		/// <summary>
		/// Возвращает юнита-владельца контейнера.
		/// </summary>
		/// <returns></returns>
		public GameUnit GetUnit()
		{
			return Holder as GameUnit;
		}

		/// <summary>
		/// Возвращает признак пустого контейнера.
		/// </summary>
		/// <returns></returns>
		public bool IsEmpty()
		{
			return objects.Count == 0;
		}

		/// <summary>
		/// Возвращает количество сгруппированных объектов.
		/// </summary>
		/// <returns></returns>
		public int GetGroupedObjectsCount()
		{
			int count = 0;
			Dictionary<string, List<UnitItem>>.KeyCollection keys = this.groupedObjects.Keys;
			foreach(string key in keys)
			{
				// Empty lists left behind by Remove are not counted as groups.
				if (this.groupedObjects[key].Count == 0)
				{
				}
				else
				{
					count++;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Перемещает объект в другой контейнер.
		/// </summary>
		/// <param name="anotherContainer">Контейнер, в который перемещается объект.</param>
		/// <param name="id">Идентификатор перемещаемого объкта.</param>
		public void MoveTo(ObjectContainer anotherContainer, string id) {
			UnitItem obj = GetObject(id);
			if (obj == null) {
				return;
			}
			MoveTo(anotherContainer, obj);
		}
		
		/// <summary>
		/// Перемещает объект в другой контейнер.
		/// </summary>
		/// <param name="anotherContainer">Контейнер, в который перемещется объект.</param>
		/// <param name="obj">Перемещаемый объект.</param>
		public void MoveTo(ObjectContainer anotherContainer, UnitItem obj) {
			// Remove does not throw when obj is absent, so moving an item from another container
			// still adds it to the target.
			Remove(obj);
			anotherContainer.Add(obj);
		}

		/// <summary>
		/// Добавляет в самого себя объекты другового контейнера.
		/// </summary>
		/// <param name="anotherContainer"></param>
		public void JoinFrom(ObjectContainer anotherContainer)
		{
			// Items are added but not removed from the source; both containers then list them, and
			// their container reference points here.
			foreach(UnitItem obj in anotherContainer.objects)
			{
				Add(obj);
			}
		}

		public static ObjectContainer operator- (ObjectContainer cont1, ObjectContainer cont2)
		{
			// Works on a clone, so cont1 is left unchanged; one item is removed per item of cont2,
			// so 3 ammo minus 1 ammo leaves 2.
			ObjectContainer newCont = cont1.Clone();
			foreach(UnitItem obj in cont2.objects)
			{
				newCont.Remove(obj.Id);
			}
			return newCont;
		}
		#endregion
	}
}
