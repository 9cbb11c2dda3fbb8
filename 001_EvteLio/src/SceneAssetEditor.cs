/*
 * Fills an asset list entry: Init sets the thumbnail sprite to the asset's icon and the label to
 * its name, so SceneAsset must be assigned first.
 */
using UnityEngine;
using GarroTix;
using GarroTix.Core;
using EvteLio;
using EvteLio.Helpers;
using EvteLio.TXEditor;

public class SceneAssetEditor : MonoBehaviour
{
    public SceneAsset SceneAsset;

    public virtual void Init()
    {
        TransformHelper.FindChildRecursively(transform, "Content/Thumb").GetComponent<UISprite>().spriteName = SceneAsset.Asset.Icon;
        TransformHelper.FindChildRecursively(transform, "Content/Label").GetComponent<UILabel>().text = SceneAsset.Asset.Name;
    }
}
