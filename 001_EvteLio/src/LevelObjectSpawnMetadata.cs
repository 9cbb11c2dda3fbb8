using System;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// Tile metadata that puts a level object on its tile when the mission starts: an object of the
/// class named by "objectClass" (a LevelObject in GarroTix.NetworkedCombatSystem), known by the
/// meta's ID and facing "direction".
/// </summary>
[Serializable]
public class LevelObjectSpawnMetadata : BaseTileMetadata
{
	protected string id = string.Empty;
	protected string objectClass = string.Empty;
	protected UnitDirections direction = UnitDirections.None;

	public string ID
	{
		get { return id; }
	}

	public UnitDirections Direction
	{
		get { return direction; }
	}

	public override void FromXml(XmlNode node)
	{
		id = XmlHelper.GetAttribute(node, "ID", string.Empty);
		objectClass = XmlHelper.GetAttribute(node, "objectClass", string.Empty);
		direction = XmlHelper.GetAttribute(node, "direction", UnitDirections.None);
	}

	/// <summary>
	/// A new object of the metadata's class with the metadata's ID as its client id.
	/// </summary>
	public virtual LevelObject CreateLevelObject()
	{
		Type type = typeof(SHDoor).Assembly.GetType(typeof(SHDoor).Namespace + "." + objectClass);
		LevelObject levelObject = Activator.CreateInstance(type) as LevelObject;
		levelObject.ClientID = id;
		return levelObject;
	}
}
