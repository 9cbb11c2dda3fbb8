using System;
using System.Xml;
using GarroTix.Core;
using GarroTix.NetworkedCombatSystem;

/// <summary>
/// A door on its tile, as the editor's door component stores it: ID, direction and the door's
/// state (open, jammed, destroyed, sealed, sealingAllowed, attackBySM, attackByTyranid).
/// </summary>
[Serializable]
public class LODoorMetadata : LevelObjectSpawnMetadata
{
	private bool open;
	private bool jammed;
	private bool destroyed;
	private bool doorSealed;
	private bool sealingAllowed;
	private bool attackBySM = true;
	private bool attackByTyranid = true;

	public override void FromXml(XmlNode node)
	{
		base.FromXml(node);
		open = XmlHelper.GetAttribute(node, "open", false);
		jammed = XmlHelper.GetAttribute(node, "jammed", false);
		destroyed = XmlHelper.GetAttribute(node, "destroyed", false);
		doorSealed = XmlHelper.GetAttribute(node, "sealed", false);
		sealingAllowed = XmlHelper.GetAttribute(node, "sealingAllowed", false);
		attackBySM = XmlHelper.GetAttribute(node, "attackBySM", true);
		attackByTyranid = XmlHelper.GetAttribute(node, "attackByTyranid", true);
	}

	public override LevelObject CreateLevelObject()
	{
		SHDoor door = new SHDoor(open, jammed, destroyed, attackBySM, attackByTyranid, doorSealed, sealingAllowed);
		door.ClientID = ID;
		return door;
	}
}
