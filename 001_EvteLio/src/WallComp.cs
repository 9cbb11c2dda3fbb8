/*
 * Marks a wall side in meta XML. The direction from GetDirection picks the attribute (North w0,
 * East w1, South w2, West w3), which is set to Solid_ plus that direction; any other direction
 * writes to w0.
 */
using System.Xml;
using GarroTix;
using GarroTix.Core;
using UnityEngine;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using EvteLio.Helpers;
using System.Xml.Schema;

public class WallComp : SceneComponent
{
	public override XmlNode ToMetaXml(XmlNode node)
	{
		string wallDir = "w0";
		string dir = GetDirection();
		switch (dir)
		{
			case "North":
				wallDir = "w0";
				break;
			case "East":
				wallDir = "w1";
				break;
			case "South":
				wallDir = "w2";
				break;
			case "West":
				wallDir = "w3";
				break;
		}
		
		node.Attributes[wallDir].Value = "Solid_" + dir;

		return null;
	}
}
