/*
 * Editor scene component for a mission zone. Init gives it a unique Zone_ ID, registers it and,
 * outside the game, adds its ZoneEntity to the level's mission control tree. The ZoneEntity writes
 * both the editor XML and the model XML, using the marker's current world position. The zone's
 * tiles move through GetComponentState and SetComponentState.
 */
using System.Xml;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using GarroTix;
using EvteLio.Helpers;
using System.Collections.Generic;
using GarroTix.Core;
using UnityEngine;

public class ZoneMarker : SceneComponent, IIDObject, IEditableComponent
{
    public GameObject EditorPrefab;
    public Color MarkerColor;
    
    [SerializeField]
    ZoneEntity zoneEntity;
    
	protected override void Init()
	{
		if (string.IsNullOrEmpty(ID))
		{
			ID = Manager.IDManager.GenerateUniqueName("Zone_", true);
		}
		
		Manager.IDManager.RegisterObject(this);
		
		if (!Manager.SceneManager.IsInGame)
		{
            // A serialized entity that already has a name is reused; otherwise a new one is made
            // and named after ID.
            if (zoneEntity == null || string.IsNullOrEmpty(zoneEntity.Name))
            {
                zoneEntity = new ZoneEntity(ID);
            }
            
            MissionControlEntity = zoneEntity;
            
            Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
		}
        
        // Requires a child at tform/Marker with a renderer, whose material instance gets the
        // marker colour.
        TransformHelper.FindChildRecursively(transform, "tform/Marker").renderer.material.color = MarkerColor;
	}

	public override XmlNode ToMetaXml(XmlNode node)
	{
		return null;
	}
	
	public override XmlNode ToXml(XmlDocument doc)
	{
		XmlNode node = base.ToXml(doc);

        // Uses the world position, not the local one, when writing the zone.
        zoneEntity.ToXml(node, transform.position);

		return node;
	}

	public override void FromXml(XmlNode data)
	{
		base.FromXml(data);
        // Needs an ID attribute on the node. The entity is rebuilt, not updated, so anything the
        // XML lacks is dropped.
        zoneEntity = new ZoneEntity(data.Attributes["ID"].Value);
		zoneEntity.FromXml(data);
	}

	public override XmlNode ToModelXml(XmlDocument doc)
	{
		XmlNode node = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
		XmlHelper.SetAttribute(node, "ID", ID);
		
        zoneEntity.ToXml(node, transform.position);

		return node;
	}


    public override Dictionary<string, object> GetComponentState()
	{
        var data = base.GetComponentState();

        // SetComponentState reads this key back.
        data.Add("TileOffsets", ZoneTile.Clone(zoneEntity.ZoneTiles));
        
        return data;
	}

    public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
	{
        base.SetComponentState(state, includeLinked);
        
		// When links exist, only the linked components get the state, each with includeLinked
		// false. This zone's own tiles stay as they are.
		if (includeLinked && Linked != null)
		{
            foreach (IEditableComponent sceneComponent in Linked)
			{
                sceneComponent.SetComponentState(state, false);
            }
		}
        else
		{
            // The as cast yields null when the value is not a ZoneTile array, and that null is
            // what gets assigned.
            zoneEntity.ZoneTiles = state["TileOffsets"] as ZoneTile[];
            
            OnChanged();
        }
	}
	
    #region IEditableComponent Members

    public GameObject GetEditorPrefab()
    {
        return EditorPrefab;
    }

    #endregion
}
