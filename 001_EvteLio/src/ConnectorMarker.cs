/*
 * Marks a connection point in the scene and colours it by its connector type. Init makes sure
 * there is an ID, registers the object and sets the colour. FromXml reads the type back,
 * defaulting to Any, and recolours the marker. ToXml writes the direction and the type next to the
 * base data.
 */
using System.Xml;
using EvteLio.Helpers;
using EvteLio.MissionControlSystem;
using GarroTix.Core;
using UnityEngine;



public class ConnectorMarker : SceneComponent
{
    /// <summary>
    /// Set only from XML; until then it holds the enum's default value.
    /// </summary>
    private ConnectorType connectorType;



    public ConnectorType ConnectorType
    {
        get { return connectorType; }
    }

    protected override void Init()
    {
        base.Init();
        if (string.IsNullOrEmpty(ID))
        {
            ID = Manager.IDManager.GenerateUniqueName("Connector_", true);
        }

        Manager.IDManager.RegisterObject(this);
        UpdateColor();
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        return null;
    }

    public override XmlNode ToXml(XmlDocument doc)
    {
        XmlNode result = base.ToXml(doc);
        XmlHelper.SetAttribute(result, "direction", GetDirection());
        XmlHelper.SetAttribute(result, "connectorType", connectorType);
        return result;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);
        // A missing attribute gives Any, which shows green.
        connectorType = XmlHelper.GetAttribute<global::ConnectorType>(data, "connectorType", global::ConnectorType.Any);
        UpdateColor();
    }

    private void UpdateColor()
    {
        // The Marker child is looked up on each call. Any is green, Entrance blue and Exit red;
        // any other value leaves the colour as it was.
        Renderer rend = TransformHelper.FindChildRecursively(transform, "Marker").renderer;
        
        if (connectorType == global::ConnectorType.Any)
        {
            rend.material.color = Color.green;
        }
        else if (connectorType == global::ConnectorType.Entrance)
        {
            rend.material.color = Color.blue;
        }
        else if (connectorType == global::ConnectorType.Exit)
        {
            rend.material.color = Color.red;
        }
    }
}
