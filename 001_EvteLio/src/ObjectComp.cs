/*
 * Scene component for a placed object. It writes a model XML element of type Object with its
 * ObjectId, which defaults to "Chalice", and the ID of the tile under it. It writes no metadata.
 */
using UnityEngine;
using System;
using EvteLio.Helpers;
using System.Xml;

public class ObjectComp : SceneComponent
{
	public string ObjectId = "Chalice";

    public override XmlNode ToModelXml(XmlDocument doc)
    {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
        GarroTix.Core.XmlHelper.SetAttribute(node, "type", "Object");
        GarroTix.Core.XmlHelper.SetAttribute(node, "ObjectId", ObjectId);
        GarroTix.Core.XmlHelper.SetAttribute(node, "TileId", SceneManager.Instance.GetTileIdByRealWorldPosition(transform.position));
        return node;
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        return null;
	}
}
