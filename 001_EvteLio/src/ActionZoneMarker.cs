/*
 * Places an action-zone marker in the scene and ties it to an ActionZoneEntity that carries its
 * mission data. Init gives the marker an ID and registers it. Outside play, Init also builds or
 * renames the entity to match that ID and adds it under the mission-control level. The XML methods
 * write the entity together with the marker's current position, and FromXml rebuilds the entity
 * from loaded data.
 */
using System.Collections.Generic;
using System.Xml;
using EvteLio.Helpers;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using GarroTix.Core;
using UnityEngine;

public class ActionZoneMarker : SceneComponent, EvteLio.TXEditor.IEditableComponent
{
    public GameObject EditorPrefab;
    public Color MarkerColor;
    /// <summary>
    /// Serialized so that an entity set up in the editor stays with the object; Init makes its name
    /// match ID.
    /// </summary>
    [SerializeField]
    private ActionZoneEntity actionZoneEntity;
    protected override void Init()
    {
        // An empty ID gets a fresh unique name starting with ActionZone_ before registration, so
        // the marker always registers under a name.
        if (string.IsNullOrEmpty(ID))
        {
            ID = Manager.IDManager.GenerateUniqueName("ActionZone_", true);
        }

        Manager.IDManager.RegisterObject(this);
        if (!Manager.SceneManager.IsInGame)
        {
            // An entity with no name counts as missing and is replaced. A named entity is only
            // renamed, so its other data stays.
            if (actionZoneEntity == null || string.IsNullOrEmpty(actionZoneEntity.Name))
            {
                actionZoneEntity = new ActionZoneEntity(ID);
            }
            else if (actionZoneEntity.Name != ID)
            {
                actionZoneEntity.Name = ID;
            }

            MissionControlEntity = actionZoneEntity;
            Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
        }

        // This runs both in and out of play, and it needs a child at tform/Marker under this
        // transform.
        TransformHelper.FindChildRecursively(transform, "tform/Marker").renderer.material.color = MarkerColor;
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        return null;
    }

    public override XmlNode ToModelXml(XmlDocument doc)
    {
        XmlNode result = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);
        XmlHelper.SetAttribute(result, "ID", ID);

        // The entity writes its data into the new element, together with the marker's world
        // position at save time.
        actionZoneEntity.ToXml(result, transform.position);
        
        return result;
    }

    public override XmlNode ToXml(XmlDocument doc)
    {
        XmlNode result = base.ToXml(doc);
        actionZoneEntity.ToXml(result, transform.position);
        return result;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);

        // The entity is rebuilt under the ID as it stands after base.FromXml, then fills itself
        // from the same node.
        actionZoneEntity = new ActionZoneEntity(ID);
        actionZoneEntity.FromXml(data);
    }

    public override Dictionary<string, object> GetComponentState()
    {
        Dictionary<string, object> state = base.GetComponentState();
        return state;
    }

    public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
    {
        base.SetComponentState(state, includeLinked);
    }

    public GameObject GetEditorPrefab()
    {
        return EditorPrefab;
    }

    #region IEditableComponent
        /// <summary>
        /// These explicit members pass the editor interface straight through to the inherited
        /// members of the same names.
        /// </summary>
        void IEditableComponent.LinkTo(IEditableComponent source) { LinkTo(source); }
        void IEditableComponent.Unlink() { Unlink(); }
        EvteLio.TXEditor.Events.NoParams IEditableComponent.OnChanged { get { return OnChanged; } set { OnChanged = value; } }
        System.Collections.Generic.List<IEditableComponent> IEditableComponent.Linked { get { return Linked; } set { Linked = value; } }
        #endregion
}
