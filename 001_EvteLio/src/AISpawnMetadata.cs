using System;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;
using EvteLio.MissionControlSystem;

/// <summary>
/// A genestealer entry point (lurk place) on its tile. Its mission control entity, read from the
/// same node, joins the mission control level when one is loaded, so lurk places find it by path.
/// </summary>
[Serializable]
public class AISpawnMetadata : BaseTileMetadata
{
	[NonSerialized]
	private GSEntryEntity spawnEntity;

	public GSEntryEntity SpawnEntity
	{
		get { return spawnEntity; }
	}

	public override void FromXml(XmlNode node)
	{
		string id = XmlHelper.GetAttribute(node, "ID", string.Empty);
		spawnEntity = new GSEntryEntity(id);
		spawnEntity.FromXml(node);
		if (MissionControlManager.Instance != null && MissionControlManager.Instance.Level != null)
		{
			MissionControlManager.Instance.Level.AddChild(spawnEntity);
		}
	}
}
