/*
 * Defines a zone of tiles where squads deploy their units, holding per-squad permission flags,
 * one-unit and one-squad limits, and a list of units to deploy automatically. IsOccupied scans
 * every unit in the SHModel singleton, while the squad checks scan only this zone's tiles, and
 * both count units already placed as well as units waiting to deploy. FromXml and ToXml map the
 * four squad flags to the attributes squad1 to squad4 and the auto-deploy list to one
 * comma-separated attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;

namespace EvteLio.MissionControlSystem
{
	[Serializable]
	public class DeployZoneEntity : ZoneEntity
	{
		public DeployZoneEntity(string id)
			: base(id)
		{
			// Four slots, one per squad id 0 to 3, all allowed by default.
			this.ForSquad = new bool[4];
			for (int i = 0; i < this.ForSquad.Length; i++)
				this.ForSquad[i] = true;
			this.AutoDeployUnitIDs = new List<string>();
		}

		public bool[] ForSquad { get; set; }

		/// <summary>
		/// Only one unit can be deployed in this zone?
		/// </summary>
		public bool OneUnitOnly { get; set; }

		/// <summary>
		/// Only one squad can be deployed in this zone?
		/// </summary>
		public bool OneSquadOnly { get; set; }

		public List<string> AutoDeployUnitIDs { get; set; }
		
		/// <summary>
		/// Turns a zero-based id into the one-based attribute name, for example 0 gives "squad1".
		/// </summary>
		private static string GetSquadName(int squadId)
		{
			return "squad" + (squadId + 1).ToString();
		}
		
		public override string Description
		{
			get { return "DeployZones are a collection of tiles that denotes deploy zones for Space Marines."; }
		}

		public bool IsOneUnitOnlyOccupied()
		{
			return OneUnitOnly && IsOccupied();
		}
		
		/// <summary>
		/// True when any unit that is not free stands on a zone tile, or any unit is set to deploy
		/// onto one.
		/// </summary>
		public bool IsOccupied()
		{
			foreach (SHUnit unit in SHModel.Instance.Units)
			{
				if (!unit.IsFree() && Tiles.Contains(unit.SafeTile))
					return true;
				if (unit.TileToDeploy != null && Tiles.Contains(unit.TileToDeploy))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// A placed unit with no squad is ignored, but a pending UnitToDeploy counts whenever its
		/// Squad differs from the argument, null included.
		/// </summary>
		public bool HasOtherSquad(Squad squad)
		{
			foreach (SHTileModel tile in Tiles)
			{
				if (tile.UnitToDeploy != null && tile.UnitToDeploy.Squad != squad)
					return true;				
				if (!tile.IsEmpty() && tile.Unit.Squad != null && tile.Unit.Squad != squad)
					return true;				
			}
			return false;
		}
		
		public bool HasThisSquad(Squad squad)
		{
			foreach (SHTileModel tile in Tiles)
			{
				if (tile.UnitToDeploy != null && tile.UnitToDeploy.Squad == squad)
					return true;				
				if (!tile.IsEmpty() && tile.Unit.Squad != null && tile.Unit.Squad == squad)
					return true;				
			}
			return false;
		}
		
		/// <summary>
		/// Prefers the first tile that is empty and has no pending deployment; when all are taken
		/// it still returns the first tile, and an empty zone makes that index access fail.
		/// </summary>
		public SHTileModel GetZoneTile()
		{
			foreach (SHTileModel tile in Tiles)
				if (tile.IsEmpty() && tile.UnitToDeploy == null)
					return tile;
			return Tiles[0];
		}
		
		/// <summary>
		/// squad.Id indexes ForSquad directly, so it must lie in 0 to 3.
		/// </summary>
		public bool HasSquad(Squad squad)
		{
			return ForSquad[squad.Id];
		}
		
		public override void FromXml(XmlNode node)
		{
			base.FromXml(node);
			
			// The squad flags are read with no default value, unlike the two limits below.
			this.ForSquad = new bool[4];
			this.ForSquad[0] = XmlHelper.GetAttribute<bool>(node, GetSquadName(0));
			this.ForSquad[1] = XmlHelper.GetAttribute<bool>(node, GetSquadName(1));
			this.ForSquad[2] = XmlHelper.GetAttribute<bool>(node, GetSquadName(2));
			this.ForSquad[3] = XmlHelper.GetAttribute<bool>(node, GetSquadName(3));
			this.OneUnitOnly = XmlHelper.GetAttribute<bool>(node, "oneUnitOnly", false);
			this.OneSquadOnly = XmlHelper.GetAttribute<bool>(node, "oneSquadOnly", false);

			this.AutoDeployUnitIDs = new List<string>();
			// Empty entries and the "None" placeholder are dropped, for example "u1,None,u2,"
			// gives [u1, u2].
			string unitIds = XmlHelper.GetAttribute<string>(node, "autoDeployUnitID", string.Empty);
			if (unitIds != string.Empty) {
				string[] ids = unitIds.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				foreach (string id in ids){
					if (id == "None") {
						continue;
					}
					this.AutoDeployUnitIDs.Add(id);
				}
			}
		}
		
		public override XmlNode ToXml(XmlNode node, Vector3 position)
		{
			base.ToXml(node, position);
			
			XmlHelper.SetAttribute(node, "type", "DeployZone");
			XmlHelper.SetAttribute(node, "squad1", this.ForSquad[0]);
			XmlHelper.SetAttribute(node, "squad2", this.ForSquad[1]);
			XmlHelper.SetAttribute(node, "squad3", this.ForSquad[2]);
			XmlHelper.SetAttribute(node, "squad4", this.ForSquad[3]);
			XmlHelper.SetAttribute(node, "oneUnitOnly", this.OneUnitOnly);
			XmlHelper.SetAttribute(node, "oneSquadOnly", this.OneSquadOnly);
			// Leaves a trailing comma, for example [a, b] gives "a,b,", which FromXml removes as
			// an empty entry.
			string unitIds = string.Empty;
			foreach (string id in this.AutoDeployUnitIDs){
				unitIds += id + ",";
			}
			XmlHelper.SetAttribute(node, "autoDeployUnitID", unitIds);
			
			return node;
		}
	}
}
