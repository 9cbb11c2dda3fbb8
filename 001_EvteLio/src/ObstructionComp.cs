/*
 * Sets the given node's b attribute to True in place, and in one specific level file puts
 * obstructions with negative x on floor index 1. It returns null.
 */
using UnityEngine;
using System.Xml;
using EvteLio.Helpers;
using GarroTix.Core;

public class ObstructionComp : SceneComponent
{
    public override XmlNode ToMetaXml(XmlNode node)
    {
        node.Attributes["b"].Value = bool.TrueString;

        if (SceneManager.Instance.SceneName == "Resources/Data/Levels/SinOfDamnation/Mission 12.xml"
            && transform.position.x < 0)
        {
            XmlHelper.SetAttribute(node, "floorIndex", 1);
        }

        return null;
    }
}
