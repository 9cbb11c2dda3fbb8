/*
 * Zone metadata read from XML. FromXml collects tile ids from Offsets/tile nodes. It then adds an
 * Entity named by the node's ID attribute under the manager's Level. That entity gets an Enabled
 * flag set true and an IsAtLeastOneBurning value computed from the zone's tiles on each read.
 */
using System.Xml;
using GarroTix.NetworkedCombatSystem;
using UnityEngine;
using EvteLio.MissionControlSystem;

public class ZoneMetadata : BaseTileMetadata
{
	public Entity MissionControlEntity;

	private SHTileModel[] __tiles;

	public int[] TileIds { get; set; }
	
	public SHTileModel[] Tiles
	{
		get
		{
			// Resolved once on first read, so FromXml must have filled TileIds before this runs.
			if (__tiles == null)
			{
				__tiles = new SHTileModel[TileIds.Length];
				for (int i = 0; i< TileIds.Length; i++)
					__tiles[i] = Manager.SHModel.GetTile(TileIds[i]);
			}
			return __tiles;
		}
	}
	
	public override void FromXml(XmlNode node)
	{
		base.FromXml(node);
		
		XmlNodeList offsets = node.SelectNodes("Offsets/tile");
		TileIds = new int[offsets.Count];
		for (int i = 0; i < TileIds.Length; i++)
			TileIds[i] = GarroTix.Core.DataHelper.ParseInt(offsets.Item(i).Attributes["tileId"].Value);

		if (node.Attributes["ZoneType"] != null)
		{
			switch (node.Attributes["ZoneType"].Value)
			{
				case "Deploy":
					SetUpDeployTiles(node);
					break;
			}
		}
		
		MissionControlEntity = new Entity(GarroTix.Core.XmlHelper.GetAttribute<string>(node,"ID"));
		Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
		
		BoolEntity enabled = new BoolEntity("Enabled");
		enabled.BoolValue = true;
		MissionControlEntity.AddChild(enabled);
		
		EntityValue isAtLeastOneBurning = new EntityValue("IsAtLeastOneBurning");
		// The value is never stored; each read checks the tiles as they are at that moment.
		isAtLeastOneBurning.CustomValueGet = onGetIsAtLeastOneBurningHandler;
		MissionControlEntity.AddChild(isAtLeastOneBurning);
	}

	private void SetUpDeployTiles(XmlNode node)
	{
	}
	
	private float onGetIsAtLeastOneBurningHandler(EntityValue sender)
	{
		// Returns 1 at the first flamed tile, otherwise 0, including when the zone has no tiles.
		foreach (SHTileModel tile in Tiles)
		{
			if (tile.Flamed)
				return 1f;
		}
		return 0f;
	}
	
	#region Zone.Tile (readonly)
	
	public SHTileModel Tile
	{
		get
		{
			return base.Tile as SHTileModel;
		}
	}
	
	#endregion
	
	#region TileHasMetadata
	
	public override string Code
	{
		get
		{
			return string.Empty;
		}
	}
	
	public override string HumanName
	{
		get
		{
			return string.Empty;
		}
	}
	
	public override string ShortName
	{
		get
		{
			return string.Empty;
		}
	}

	public override string Group
	{
		get
		{
			return string.Empty;
		}
	}

	public override bool MultiplePlacement
	{
		get
		{
			return false;
		}
	}
	
	#endregion
}
