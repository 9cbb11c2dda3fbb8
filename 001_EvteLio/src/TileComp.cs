using System.Xml;
using UnityEngine;
using static EvteLio.TXEditor.Events;
using GarroTix.Core;

public class TileComp : SceneComponent
{
    /// <summary>
    /// Writes tile metadata straight onto the given node and returns null, so the caller must not
    /// expect a new node.
    /// </summary>
    public override XmlNode ToMetaXml(XmlNode node)
    {
        // b is for blocked, false by default. Only if blocked should be set true
        node.Attributes["b"].Value = bool.FalseString;

		if(SceneManager.Instance.SceneName == "Resources/Data/Levels/SinOfDamnation/Mission 12.xml")
		{
			Vector3 pos = this.transform.position;
			// Tiles with negative x in this level are put on floor index 1.
			if(pos.x < 0)
			{
				node.SetAttribute("floorIndex", 1);
			}
		}

		
        return null;
    }
}
