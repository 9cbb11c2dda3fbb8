/*
 * Scene marker for a player spawn point. It registers itself under a generated or existing ID and
 * colors its marker. It adds Type, Layer and Faction attributes to the node that base.ToMetaXml
 * returns.
 */
using UnityEngine;
using System.Xml;
using EvteLio.Helpers;

public class SMSpawnpoint : SceneComponent
{
    public Color MarkerColor;

    protected override void Init()
    {
        if (string.IsNullOrEmpty(ID))
            ID = Manager.IDManager.GenerateUniqueName("SMSpawnpoint_", true);

        Manager.IDManager.RegisterObject(this);
        Transform marker = TransformHelper.FindChildRecursively(transform, "tform/Marker");
        marker.renderer.material.color = MarkerColor;
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        XmlNode xml = base.ToMetaXml(node);

        // Attributes are created from the node's owner document. Type and Faction are fixed, and
        // Layer is the scene manager's TempLayer.
        XmlAttribute type = node.OwnerDocument.CreateAttribute("Type");
        type.Value = "PlayerSpawnMetadata";
        xml.Attributes.Append(type);


        XmlAttribute layer = node.OwnerDocument.CreateAttribute("Layer");
        layer.Value = SceneManager.Instance.TempLayer;
        xml.Attributes.Append(layer);

        XmlAttribute faction = node.OwnerDocument.CreateAttribute("Faction");
        faction.Value = "Faction1";
        xml.Attributes.Append(faction);

        return xml;
    }
}
