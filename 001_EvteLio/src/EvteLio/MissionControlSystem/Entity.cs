/*
 * Named node of the mission control tree. Each node keeps a child dictionary keyed by name.
 * Setting Parent is what puts a node into its parent's dictionary, and the Name setter re-keys it
 * there. Dotted paths such as "A.B.C" are resolved one segment at a time by GetChild and built on
 * demand by FindOrCreatePath. Two delegates can replace the child lookup and the child listing.
 */
namespace EvteLio.MissionControlSystem
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public class Entity : IEntity
	{

		public delegate IEntity CustomGetChildDelegate(string path);
		public delegate Dictionary<string, IEntity> CustomGetChildrenDelegate();
		
		private IEntity _parent;
		/// <summary>
		/// When set, GetChild(path, ...) returns this delegate's result for the whole path,
		/// skipping the dictionary and the not-found log.
		/// </summary>
		public CustomGetChildDelegate CustomGetChildMethod;
		public CustomGetChildrenDelegate CustomGetChildrenMethod;
		
		private bool _isSerializable;
		
		
		protected string _name = string.Empty;
		protected Dictionary<string, IEntity> children = new Dictionary<string, IEntity>();
		private string _description = string.Empty;
		
		public Entity(string name) {
			_name = name;
			Visible = true;
			IsSerializable = false;
		}
		
		public virtual string Name
		{
			get {
				return _name;
			}
			set
			{
				// Name belirleme esnasinda ebeveyni varsa name etiketini tekrar ayarlayayim.

				if (Parent != null) {
					// The old key is removed before the new one is added, so a name already used
					// by a sibling makes Add throw and leaves this node out of the dictionary.
					Parent.GetChildren().Remove(_name);
					Parent.GetChildren().Add(value, this);
				}
				_name = value;
			}
		}
		
		public virtual string Path
		{
			get
			{
				if (Parent == null) return Name;
				return Parent.Path + "." + Name;
			}
		}
		
		public IEntity Parent
		{
			get {
				return _parent;
			}
			set
			{
				// Only the new parent's dictionary is touched; a duplicate name is logged first,
				// and then Dictionary.Add throws.
				_parent = value;
				if (_parent != null)
				{
					if (_parent.GetChildren().ContainsKey(Name)) {
						global::Debug.LW(_parent.GetChildren() + " has already parent! Look in the trigger: " + Name);
					}	
					_parent.GetChildren().Add(Name, this);
				}
			}
		}
		
		public IEntity Root
		{
			get {
				if (Parent != null)
					return Parent.Root;
				return this;
			}
		}
		
		public IEntity AddChild(IEntity entity)
		{
			// An unparented entity is adopted through the Parent setter. One that already has a
			// parent is only listed here, so its Parent and Path stay with the first parent.
			if (entity.Parent == null) {
				entity.Parent = this;
			} else {
				children.Add(entity.Name, entity);
			}
			return entity;
		}

		public IEntity RemoveChild(IEntity entity)
		{
			children.Remove(entity.Name);
			if (entity.Parent == this) {
				entity.Parent = null;
			}
			return entity;
		}

		public virtual IEntity GetChild(string path)
		{
			return GetChild(path, true);
		}
		
		public virtual IEntity GetChild(string path, bool errorOnNonExisting)
		{
			if (CustomGetChildMethod != null) return CustomGetChildMethod(path);
			
			char[] splitter = {'.'};
			// Splits at the first dot: for "A.B.C" the key is "A" and "B.C" goes to child A. A
			// path that starts with a dot is looked up whole.
			int i = path.IndexOfAny(splitter);
			string key = path;
			if (i > 0) key = path.Substring(0, i).Trim();
			
			if (children.ContainsKey(key))
			{
				IEntity child = children[key];
				// Only Entity children are returned or searched further. A failed nested lookup
				// always logs, whatever errorOnNonExisting says.
				if (child is Entity)
				{
					if (i > 0)
					{
						IEntity subChild = children[key].GetChild(path.Substring(i + 1));
						return subChild;
					}
					return children[key];
				}
			}
			
			if (errorOnNonExisting) global::Debug.LogError(1, "Entity '" + key + "' does not exists at path: " + path);
			return null;
		}

		public virtual Dictionary<string, IEntity> GetChildren()
		{
			if (CustomGetChildrenMethod != null) return CustomGetChildrenMethod();
			return children;
		}

		public Entity FindOrCreatePath(string path)
		{
			int dot = path.IndexOf('.');
			string nodeName;
			string subPath = string.Empty;
			
			if (dot < 0) nodeName = path;
			else
			{
				nodeName = path.Substring(0, dot);
				subPath = path.Substring(dot + 1);
			}
			
			// Checks quietly first, then creates missing segments as plain Entity nodes. On an
			// empty node, "A.B" creates A, then B under A, and returns B.
			if (GetChild(nodeName, false) != null)
			{
				if (subPath == string.Empty) return GetChild(nodeName) as Entity;
				else return (GetChild(nodeName) as Entity).FindOrCreatePath(subPath);
			}
			else
			{
				Entity node = new Entity(nodeName);
				AddChild(node);
				if (subPath == string.Empty) return node;
				else return node.FindOrCreatePath(subPath);
			}
		}
		
		public virtual List<object> Serialize()
		{
			return null;
		}
		
		public virtual void Deserialize(List<object> data)
		{
			Debug.LogError("Error on deserializing entity. Entity has no desrialization implementation!");
		}

		#region IEntity members
		
		public bool IsSerializable
		{
			get {
				return _isSerializable;
			}
			set {
				_isSerializable = value;
			}
		}

		/// <summary>
		/// Example: with "Item" and "Item_1" taken, returns "Item_2". Only this node's own
		/// dictionary is checked.
		/// </summary>
		public string CreateUniqueName(string name)
		{
			if (children.ContainsKey(name) == false)
				return name;
			
			int index = 1;
			while (children.ContainsKey(name + "_" + index)) ++index;
			return name + "_" + index;
		}

		public virtual string Description
		{
			get {
				return _description;
			}
			set {
				_description = value;
			}
		}

		public bool Visible { get; set; }

		#endregion


	}
}
