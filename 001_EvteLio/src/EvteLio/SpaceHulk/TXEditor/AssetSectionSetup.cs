/*
 * Holds per-prefab settings in the inspector and copies them into the matching Asset.
 * AssetSectionSetup keeps the section type and the material variation. AssetSetup adds display,
 * category and snapping options, and ToAsset looks up the Asset by the GUID in UniqueID and
 * overwrites its fields from this component. In the editor, a selected object with an empty ID
 * gets a new GUID; in play, Start can hide the meshes beneath it.
 */
using System;
using EvteLio.Helpers;
using UnityEngine;
using Core = GarroTix.Core;
using GarroTix.Core;
using EvteLio.TXEditor;
using EvteLio.SpaceHulk.TXEditor;


public class AssetSectionSetup : MonoBehaviour
{
    public SectionType sectionType;
    public Variation materialVariation;
}

namespace EvteLio.SpaceHulk.TXEditor
{
    public class AssetSetup : AssetSectionSetup
    {
        public string DisplayName;
        public AssetType Type = AssetType.Section;
        public string UniqueID;
        public string Category;
        public bool CreateMeshCollider = true;
        public string Icon = string.Empty;
        public float Snapping = 2;
        public bool hideFromEndUser;
        public bool ShowTileMarker;
        public bool HideGeometryInGame;

        public Asset ToAsset()
        {
            Asset result = null;
            try
            {
                // new Guid throws on a null or badly formed UniqueID; that case is logged and
                // ToAsset returns null.
                result = Asset.GetAssetFromId(new Guid(UniqueID));
            }
            catch (Exception e)
            {
                Debug.LogError("Invalid GUID " + UniqueID + " for object " + gameObject.name + "! Exception: " + e.Message + " " + e.StackTrace);
                return null;
            }
            result.Name = DisplayName;
            result.Type = Type;
            result.Category = Category;
            // Quantity is reset to zero each time the setup is applied.
            result.Quantity = 0;
            result.HideFromEndUser = hideFromEndUser;
            result.CreateMeshCollider = CreateMeshCollider;
            result.Icon = Icon;
            result.Prefab = gameObject;
            // One value sets both axes: a Snapping of 2 gives x 2 and y 2.
            result.Snapping.y = result.Snapping.x = Snapping;
            result.ShowTileMarker = ShowTileMarker;
            switch (result.Type)
            {
                case AssetType.Markup:
                    // Markup in the Obstruction category is tagged Obstruction and any other
                    // markup is tagged Markup; assets of other types keep their tag.
                    if (result.Category == "Obstruction")
                        result.Tag = "Obstruction";
                    else
                        result.Tag = "Markup";
                    break;
            }
            return result;
        }

        void OnDrawGizmosSelected()
        {
            // Runs when the object is selected in the editor. Only an empty string, not null, gets
            // a new GUID.
            if (UniqueID == string.Empty)
                UniqueID = Guid.NewGuid().ToString();
        }

        void Start()
        {
            // Without a scene manager there is nothing to check, so the geometry stays visible.
            if (Manager.SceneManager == null)
                return;
            if (HideGeometryInGame && Manager.SceneManager.IsInGame)
            {
                // Only MeshRenderers on this object and its active children are disabled; other
                // kinds of renderer stay on.
                MeshRenderer[] renderers = GetComponentsInChildren<MeshRenderer>();
                foreach (var renderer in renderers)
                {
                    renderer.enabled = false;
                }
            }
        }
    }
}
