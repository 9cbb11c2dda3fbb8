/*
 * Places a deploy-zone marker in the scene, backed by a DeployZoneEntity that holds its tiles,
 * squad flags and one-unit and one-squad options. Init makes sure there is an ID and registers it;
 * outside play it attaches the entity to the mission-control level. The XML methods save and
 * restore that entity with the marker's position. GetComponentState and SetComponentState carry
 * the zone settings through a dictionary under four keys. SetComponentState can pass the state on
 * to linked editor components instead of applying it here.
 */
using System.Collections.Generic;
using System.Xml;
using EvteLio.Helpers;
using EvteLio.MissionControlSystem;
using EvteLio.TXEditor;
using GarroTix.Core;
using UnityEngine;

public class DeployZoneMarker : SceneComponent, EvteLio.TXEditor.IEditableComponent
{
    public GameObject EditorPrefab;
    public Color MarkerColor;
    [SerializeField]
    private DeployZoneEntity deployZoneEntity;

    protected override void Init()
    {
        if (string.IsNullOrEmpty(ID))
        {
            ID = Manager.IDManager.GenerateUniqueName("DeployZone_", true);
        }

        Manager.IDManager.RegisterObject(this);
        if (!Manager.SceneManager.IsInGame)
        {
            // a copy's state is set before its Init, on an entity with no name yet: it is kept
            if (deployZoneEntity == null)
            {
                // Only a null entity is replaced; an existing one is renamed to the ID, so state
                // set on it earlier stays.
                deployZoneEntity = new DeployZoneEntity(ID);
            }
            else if (deployZoneEntity.Name != ID)
            {
                deployZoneEntity.Name = ID;
            }

            MissionControlEntity = deployZoneEntity;
            Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
        }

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

        // Same layout as ToXml, but written onto a bare object element that holds only the ID
        // instead of the element from base.ToXml.
        deployZoneEntity.ToXml(result, transform.position);

        return result;
    }

    public override XmlNode ToXml(XmlDocument doc)
    {
        XmlNode result = base.ToXml(doc);
        deployZoneEntity.ToXml(result, transform.position);
        return result;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);

        deployZoneEntity = new DeployZoneEntity(ID);
        deployZoneEntity.FromXml(data);
    }

    public override Dictionary<string, object> GetComponentState()
    {
        Dictionary<string, object> state = base.GetComponentState();
        state.Add("TileOffsets", ZoneTile.Clone(deployZoneEntity.ZoneTiles));
        // The squad flags are stored as an array copy, so later edits to the entity do not change
        // this snapshot.
        state.Add("ForSquads", (bool[])deployZoneEntity.ForSquad.Clone());
        state.Add("OneUnitOnly", deployZoneEntity.OneUnitOnly);
        state.Add("OneSquadOnly", deployZoneEntity.OneSquadOnly);
        return state;
    }

    public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
    {
        base.SetComponentState(state, includeLinked);

        // With linking on, each linked component gets the state with includeLinked set to false,
        // so forwarding stops after one level. In this branch the marker's own entity fields are
        // not set.
        if (includeLinked && Linked != null)
        {
            foreach (IEditableComponent linked in Linked)
            {
                linked.SetComponentState(state, false);
            }
        }
        else
        {
            if (deployZoneEntity == null)
            {
                // State can arrive before any entity exists, so one is made under the current ID.
                deployZoneEntity = new DeployZoneEntity(ID);
            }
            // The keys must match those from GetComponentState. A missing key throws, an array of
            // the wrong type becomes null through as, and the bool casts throw on a non-bool
            // value.
            deployZoneEntity.ZoneTiles = state["TileOffsets"] as ZoneTile[];
            
            deployZoneEntity.ForSquad = state["ForSquads"] as bool[];
            deployZoneEntity.OneUnitOnly = (bool)state["OneUnitOnly"];
            deployZoneEntity.OneSquadOnly = (bool)state["OneSquadOnly"];
            // Raised after all four fields are set, so listeners see the complete new state.
            OnChanged();
        }
    }

    public GameObject GetEditorPrefab()
    {
        return EditorPrefab;
    }

    #region IEditableComponent
        void IEditableComponent.LinkTo(IEditableComponent source) { LinkTo(source); }
        void IEditableComponent.Unlink() { Unlink(); }
        EvteLio.TXEditor.Events.NoParams IEditableComponent.OnChanged { get { return OnChanged; } set { OnChanged = value; } }
        System.Collections.Generic.List<IEditableComponent> IEditableComponent.Linked { get { return Linked; } set { Linked = value; } }
        #endregion
}
