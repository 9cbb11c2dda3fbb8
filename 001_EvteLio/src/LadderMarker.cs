/*
 * Scene marker for a ladder with a direction and the ID of another ladder it connects to. It
 * registers itself by ID and writes model XML that resolves the connected ladder to its tile. It
 * writes and reads scene XML. It exchanges direction and connection with a component editor,
 * forwarding to linked components when asked.
 */
using UnityEngine;
using System.Xml;
using EvteLio.Helpers;
using GarroTix.Core;
using EvteLio.TXEditor;
using System.Collections.Generic;
using static EvteLio.TXEditor.Events;

public class LadderMarker : SceneComponent, GarroTix.IIDObject, IEditableComponent
{
    public LadderDirection LadderDirection;
    public string ConnectedTo;
    public GameObject EditorPrefab;
    public Color MarkerColor;

    #region Inherited from SceneComponent

    protected override void Init()
    {
        if (string.IsNullOrEmpty(ID))
            ID = Manager.IDManager.GenerateUniqueName("Ladder_", true);

        Manager.IDManager.RegisterObject(this);

        Transform marker = TransformHelper.FindChildRecursively(transform, "tform/Marker");
        marker.renderer.material.color = MarkerColor;
    }

    /// <summary>
    /// Ladders add no metadata; this returns null.
    /// </summary>
    public override XmlNode ToMetaXml(XmlNode node)
    {
		return null;
	}

    public override XmlNode ToModelXml(XmlDocument doc)
    {
        XmlNode node = doc.CreateNode(XmlNodeType.Element, "object", string.Empty);

        XmlHelper.SetAttribute(node, "type", "Ladder");
        // tileId is the ID of the tile under the ladder's world position.
        XmlHelper.SetAttribute(node, "tileId", Manager.SceneManager.GetTileIdByRealWorldPosition(transform.position));

        // connectToTile is written only when ConnectedTo is not empty and the lookup returns an
        // object Unity treats as existing; otherwise the attribute is omitted.
        if (ConnectedTo != string.Empty)
        {
            LadderMarker otherLadder = (LadderMarker)Manager.IDManager.GetObject(ConnectedTo);
            if (otherLadder)
                XmlHelper.SetAttribute(node, "connectToTile", Manager.SceneManager.GetTileIdByRealWorldPosition(otherLadder.transform.position));
        }

        // Model and scene XML share toXml, so both carry ID, direction and connectedTo.
        toXml(node);
        return node;
    }

    public override XmlNode ToXml(XmlDocument doc)
    {
        XmlNode node = base.ToXml(doc);
        toXml(node);
        return node;
    }

    private XmlNode toXml(XmlNode node)
    {
        XmlHelper.SetAttribute(node, "ID", ID);
        XmlHelper.SetAttribute(node, "direction", LadderDirection);
        XmlHelper.SetAttribute(node, "connectedTo", ConnectedTo);
        return node;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);

        // Missing attributes fall back to Up and an empty connection.
        LadderDirection = XmlHelper.GetAttribute<LadderDirection>(data, "direction", LadderDirection.Up);
        ConnectedTo = XmlHelper.GetAttribute<string>(data, "connectedTo", string.Empty);
    }

    public override Dictionary<string, object> GetComponentState()
    {
        Dictionary<string, object> state = base.GetComponentState();
        state.Add("LadderDirection", LadderDirection);
        state.Add("ConnectedTo", ConnectedTo);
        return state;
    }

    public override void SetComponentState(Dictionary<string, object> state, bool includeLinked)
    {
        base.SetComponentState(state, includeLinked);

        // With includeLinked and a link list, each linked component gets the state with
        // includeLinked false and applies it itself. This marker's own fields change only in the
        // other branch, which also raises OnChanged.
        if (includeLinked && Linked != null)
        {
            foreach (IEditableComponent link in Linked)
            {
                link.SetComponentState(state, false);
            }
        }
        else
        {
            ConnectedTo = (string)state["ConnectedTo"];
            LadderDirection = (LadderDirection)state["LadderDirection"];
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

    List<IEditableComponent> IEditableComponent.Linked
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
