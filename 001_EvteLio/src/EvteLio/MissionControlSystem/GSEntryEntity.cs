/*
 * Models an entry point whose enabled flag and AI interest value are also exposed as child
 * entities named Enabled and AIInterestValue, bound to the same backing fields. FromXml and ToXml
 * persist its placement (tile, rotation, direction), lurk offset and those two values. Serialize
 * and Deserialize carry only the enabled flag and interest value as a positional list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

namespace EvteLio.MissionControlSystem
{
	[Serializable]
	public class GSEntryEntity : Entity
	{
		[SerializeField]
		private float aiInterestValue;
		[SerializeField]
		private bool _enabled = true;
		
		public GSEntryEntity (string id) :  base(id) 
		{
			this.IsSerializable = true;

			BoolEntity enabledEntity = new BoolEntity ("Enabled");
			enabledEntity.CustomValueGet = delegate(EntityValue sender) {
				return Enabled? 1 : 0;
			};
			enabledEntity.CustomValueSet = delegate(EntityValue instance, float value) {
				// Any value whose magnitude exceeds float.Epsilon enables the entry, so -1 enables
				// and 0 disables.
				if (Mathf.Abs (value) <= float.Epsilon)
					Enabled = false;
				else
					Enabled = true;
				return value;
			};

			this.AddChild (enabledEntity);
			EntityValue aiInterestEntity = new EntityValue ("AIInterestValue");
			this.AddChild (aiInterestEntity);
			
			aiInterestEntity.CustomValueGet = delegate(EntityValue sender) {
				return AIInterestValue;
			};
			aiInterestEntity.CustomValueSet = delegate (EntityValue instance, float value) {
				AIInterestValue = value;
				return value;
			};
			
			LurkOffset = Vector3.zero;
		}
		
		public virtual void FromXml(XmlNode node)
		{
			this.Enabled = XmlHelper.GetAttribute<bool>(node, "enabled", true);
			this.TileId = XmlHelper.GetAttribute<int>(node, "tileId", -1);
			this.Rotation = XmlHelper.GetAttribute<float>(node, "rotation", 0f);
			// A missing direction attribute and an explicit None are both replaced by a direction
			// derived from the rotation.
			if (XmlHelper.HasAttribute(node, "direction")) {
				this.Direction = XmlHelper.GetAttribute<UnitDirections>(node, "direction");
			} else {
				this.Direction = UnitDirections.None;
			}
			if (this.Direction == UnitDirections.None) {
				this.Direction = SceneComponent.RotationToDirection(this.Rotation);
			}
			this.AIInterestValue = XmlHelper.GetAttribute<float>(node, "aiInterestValue", 0f);
			// Without a LurkOffset element the offset is reset to zero rather than kept.
			XmlNode offsetNode = node.SelectSingleNode("LurkOffset");
			if (offsetNode != null) {
				this.LurkOffset = XmlHelper.XmlToVector3(offsetNode);
			} else {
				this.LurkOffset = Vector3.zero;
			}
		}
		
		public bool Enabled
		{
			get { return this._enabled; }
			set { this._enabled = value; }
		}
		
		public float AIInterestValue 
		{
			get { return this.aiInterestValue; }
			set { this.aiInterestValue = value; }
		}

		public Vector3 LurkOffset { get; set; }
		
		//MODEL
		public int TileId {get;set;}
		public float Rotation {get;set;}
		public string DisplayName {get;set;}
		public UnitDirections Direction {get;set;}
		/// <summary>
		/// Always writes the direction, so a direction derived from rotation on load is stored
		/// explicitly on the next save.
		/// </summary>
		public virtual XmlNode ToXml(XmlNode node)
		{
			XmlHelper.SetAttribute(node, "enabled", this.Enabled);
			XmlHelper.SetAttribute(node, "tileId", this.TileId);
			XmlHelper.SetAttribute(node, "rotation", this.Rotation);
			XmlHelper.SetAttribute(node, "direction", this.Direction);
			
			XmlHelper.Vector3ToXml (this.LurkOffset, "LurkOffset", node);

			XmlHelper.SetAttribute(node, "aiInterestValue", this.AIInterestValue);
			return node;
		}
		
		public override List<object> Serialize ()
		{
			// The order is fixed: index 0 is the enabled flag and index 1 the interest value, as
			// Deserialize expects.
			return new List<object>(){this._enabled, this.aiInterestValue};
		}
		
		public override void Deserialize (List<object> data)
		{
			this._enabled = (bool)data[0];
			// A one-element list is accepted and leaves the current interest value in place.
			if (data.Count > 1) {
				this.aiInterestValue = (float)data [1];
			}
		}
	}
}
