/*
 * Scene marker for an exit zone. It owns a ZoneEntity holding the zone's tiles, plus a four-entry
 * ForSquads flag array. It registers itself by ID, writes both to model and scene XML, and reads
 * them back. It exchanges them with a component editor through GetComponentState and
 * SetComponentState, forwarding state to linked components when asked.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using GarroTix;
using EvteLio.Helpers;
using GarroTix.Core;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using static EvteLio.TXEditor.Events;

public class ExitZoneMarker : SceneComponent, IIDObject, IEditableComponent
{
    public GameObject EditorPrefab;
    public Color MarkerColor;
    [SerializeField]
    private ZoneEntity zoneEntity;

    public bool[] ForSquads = new bool[4];

    #region Inherited from SceneComponent

    protected override void afterAwake()
    {
        // Every squad is allowed by default; FromXml and SetComponentState overwrite these values.
        ForSquads[0] = ForSquads[1] = ForSquads[2] = ForSquads[3] = true;
    }

    protected override void Init()
    {
        // An ID is generated only when none is set yet; the object is registered under its ID in
        // both cases.
        if (string.IsNullOrEmpty(ID))
            ID = Manager.IDManager.GenerateUniqueName("ExitZone_", true);

        Manager.IDManager.RegisterObject(this);

        // Outside the game, a missing or unnamed zone entity is replaced by a new one named after
        // the ID; it gets an empty description and is added as a child of the mission control
        // level.
        if (Manager.SceneManager.IsInGame == false)
        {
            if (zoneEntity == null || string.IsNullOrEmpty(zoneEntity.Name))
                zoneEntity = new ZoneEntity(ID);
            MissionControlEntity = zoneEntity;
            MissionControlEntity.Description = string.Empty;
            Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
        }

        Transform marker = TransformHelper.FindChildRecursively(transform, "tform/Marker");
        marker.renderer.material.color = MarkerColor;
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        return null;
    }

    public override XmlNode ToModelXml(XmlDocument doc)
    {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);

        // The zone entity writes its tile data using the world position. Then type, the four squad
        // flags as squad1 to squad4, and ID are set on the same node.
        zoneEntity.ToXml(node, transform.position);
        XmlHelper.SetAttribute(node, "type", "ExitZone");

        XmlHelper.SetAttribute(node, "squad1", ForSquads[0]);
        XmlHelper.SetAttribute(node, "squad2", ForSquads[1]);
        XmlHelper.SetAttribute(node, "squad3", ForSquads[2]);
        XmlHelper.SetAttribute(node, "squad4", ForSquads[3]);
        XmlHelper.SetAttribute(node, "ID", ID);
        return node;
    }

    public override XmlNode ToXml(XmlDocument doc)
    {
        XmlNode node = base.ToXml(doc);

        zoneEntity.ToXml(node, transform.position);
        XmlHelper.SetAttribute(node, "squad1", ForSquads[0]);
        XmlHelper.SetAttribute(node, "squad2", ForSquads[1]);
        XmlHelper.SetAttribute(node, "squad3", ForSquads[2]);
        XmlHelper.SetAttribute(node, "squad4", ForSquads[3]);

        XmlHelper.SetAttribute(node, "type", "ExitZone");
        return node;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);
        ForSquads[0] = XmlHelper.GetAttribute<bool>(data, "squad1");
        ForSquads[1] = XmlHelper.GetAttribute<bool>(data, "squad2");
        ForSquads[2] = XmlHelper.GetAttribute<bool>(data, "squad3");
        ForSquads[3] = XmlHelper.GetAttribute<bool>(data, "squad4");
        // The zone entity is rebuilt fresh, named by the node's ID attribute, before it reads its
        // own data from the node.
        zoneEntity = new ZoneEntity(data.Attributes["ID"].Value);
        zoneEntity.FromXml(data);
    }

    public override Dictionary<string, object> GetComponentState()
    {
        Dictionary<string, object> dict = base.GetComponentState();
        dict.Add("TileOffsets", ZoneTile.Clone(zoneEntity.ZoneTiles));
        // The squad flags are copied with Array.Clone, so changes made to the returned array leave
        // ForSquads untouched until SetComponentState assigns an array.
        dict.Add("ForSquads", ForSquads.Clone());
        return dict;
    }

    public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
    {
        base.SetComponentState(state, includeLinked);

        // With includeLinked and a link list, the state goes to every linked component with
        // includeLinked false, so each applies it without forwarding again. Nothing is applied to
        // this marker in that branch.
        if (includeLinked && Linked != null)
        {
            foreach (IEditableComponent link in Linked)
            {
                link.SetComponentState(state, false);
            }
        }
        else
        {
            zoneEntity.ZoneTiles = state["TileOffsets"] as ZoneTile[];
            ForSquads = state["ForSquads"] as bool[];
            OnChanged.Invoke();
        }
    }

    #endregion

    #region Inherited from IEditableComponent

    public GameObject GetEditorPrefab()
    {
        return EditorPrefab;
    }

    /// <summary>
    /// The explicit interface members forward to the SceneComponent implementations.
    /// </summary>
    void IEditableComponent.LinkTo(IEditableComponent source)
    {
        base.LinkTo(source);
    }

    void IEditableComponent.Unlink()
    {
        base.Unlink();
    }

    NoParams IEditableComponent.OnChanged
    {
        get
        {
            return OnChanged;
        }
        set
        {
            OnChanged = value;
        }
    }

    System.Collections.Generic.List<IEditableComponent> IEditableComponent.Linked
    {
        get
        {
            return Linked;
        }
        set
        {
            Linked = value;
        }
    }

    #endregion
}
