/*
 * Scene marker for an AI spawn point. It owns a GSEntryEntity, registers itself by ID, and colors
 * its marker and lurk-position children. Before writing XML it refreshes the entity's rotation and
 * direction from the transform. ToMetaXml also records the tile ID and lurk offset, then appends a
 * fixed set of spawn attributes.
 */
using UnityEngine;
using System.Xml;
using EvteLio.Helpers;
using GarroTix.Core;
using EvteLio.TXEditor;
using EvteLio.MissionControlSystem;
using static EvteLio.TXEditor.Events;

public class GSSpawnpoint : SceneComponent
{
    public Color MarkerColor;
    [SerializeField]
    private GSEntryEntity spawnEntity;

    #region Inherited from SceneComponent

    protected override void Init()
    {
        if (string.IsNullOrEmpty(ID))
            ID = Manager.IDManager.GenerateUniqueName("GSSpawnpoint_", true);

        Manager.IDManager.RegisterObject(this);

        if (Manager.SceneManager.IsInGame == false)
        {
            // Outside the game, a missing or unnamed entity is replaced by one named after the ID
            // and added to the mission control level.
            if (spawnEntity == null || string.IsNullOrEmpty(spawnEntity.Name))
                spawnEntity = new GSEntryEntity(ID);
            MissionControlEntity = spawnEntity;
            Manager.MissionControlManager.Level.AddChild(MissionControlEntity);
        }

        Transform marker = TransformHelper.FindChildRecursively(transform, "tform/Marker");
        marker.renderer.material.color = MarkerColor;

        Transform lurk = TransformHelper.FindChildRecursively(transform, "lurkPosition");
        lurk.renderer.material.color = MarkerColor;
    }

    public override XmlNode ToMetaXml(XmlNode node)
    {
        XmlNode xml = base.ToMetaXml(node);

        Transform lurkPos = TransformHelper.FindChildRecursively(transform, "lurkPosition");
        // The lurk offset is a world-space vector from the spawn point to its lurkPosition child;
        // e.g. a spawn at (4, 0, 6) with the lurk at (5, 0, 6) gives (1, 0, 0).
        Vector3 lurkOffset = (lurkPos.position - transform.position);
        spawnEntity.TileId = SceneManager.Instance.GetTileIdByRealWorldPosition(transform.position);
        spawnEntity.LurkOffset = lurkOffset;
        spawnEntity.Rotation = transform.eulerAngles.y;
        // Direction is derived from the y rotation just read, so both written values match the
        // transform.
        spawnEntity.Direction = RotationToDirection(spawnEntity.Rotation);
        spawnEntity.ToXml(xml);

        // Each attribute is created from the node's owner document and appended to the node
        // returned by base.ToMetaXml. Layer comes from the scene manager, and the values from
        // State through Faction are fixed, not taken from the entity.
        XmlAttribute type = node.OwnerDocument.CreateAttribute("Type");
        type.Value = "AISpawnMetadata";
        xml.Attributes.Append(type);

        XmlAttribute layer = node.OwnerDocument.CreateAttribute("Layer");
        layer.Value = SceneManager.Instance.TempLayer;
        xml.Attributes.Append(layer);

        XmlAttribute respawnTimer = node.OwnerDocument.CreateAttribute("State");
        respawnTimer.Value = "Hunt";
        xml.Attributes.Append(respawnTimer);

        XmlAttribute proficiency = node.OwnerDocument.CreateAttribute("Proficiency");
        proficiency.Value = string.Empty;
        xml.Attributes.Append(proficiency);

        XmlAttribute points = node.OwnerDocument.CreateAttribute("Points");
        points.Value = "65";
        xml.Attributes.Append(points);

        XmlAttribute spawnFirst = node.OwnerDocument.CreateAttribute("SpawnFirst");
        spawnFirst.Value = "True";
        xml.Attributes.Append(spawnFirst);

        XmlAttribute spawnGame = node.OwnerDocument.CreateAttribute("SpawnGame");
        spawnGame.Value = "False";
        xml.Attributes.Append(spawnGame);

        XmlAttribute minSpawnTurn = node.OwnerDocument.CreateAttribute("MinSpawnTurn");
        minSpawnTurn.Value = "2";
        xml.Attributes.Append(minSpawnTurn);

        XmlAttribute maxSpawnTurn = node.OwnerDocument.CreateAttribute("MaxSpawnTurn");
        maxSpawnTurn.Value = "4";
        xml.Attributes.Append(maxSpawnTurn);

        XmlAttribute faction = node.OwnerDocument.CreateAttribute("Faction");
        faction.Value = "Faction2";
        xml.Attributes.Append(faction);

        return xml;
    }

    public override XmlNode ToXml(XmlDocument doc)
    {
        // Rotation and direction are refreshed before the entity is written, so the XML carries
        // the current facing.
        spawnEntity.Rotation = transform.eulerAngles.y;
        spawnEntity.Direction = RotationToDirection(spawnEntity.Rotation);
        XmlNode xml = base.ToXml(doc);
        spawnEntity.ToXml(xml);
        return xml;
    }

    public override void FromXml(XmlNode data)
    {
        base.FromXml(data);
        // The entity is rebuilt using the ID as it stands after base.FromXml, then reads its own
        // fields from the same node.
        spawnEntity = new GSEntryEntity(ID);
        spawnEntity.FromXml(data);
    }

    #endregion
}
