/*
 * Marks a tile's meta node as an air duct by setting b to False and airDuct to True, then returns
 * null instead of a node.
 */
using System.Xml;
using GarroTix.Core;
using UnityEngine;
public class AirDuctTileComp : SceneComponent {
    public override XmlNode ToMetaXml( XmlNode node ) {
        XmlHelper.SetAttribute( node, "b", bool.FalseString );
        XmlHelper.SetAttribute( node, "airDuct", bool.TrueString );
        return null;
    }
}
