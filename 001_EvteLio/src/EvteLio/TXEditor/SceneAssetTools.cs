/*
 * Groups several placed scene assets under one new parent asset and splits such a group back into
 * separately placed assets. GroupAssets keeps each child's offset relative to the first asset's
 * offset. UngroupAsset rebuilds world positions and rotations through temporary transforms posed
 * like the group's container.
 */
using UnityEngine;

namespace EvteLio.TXEditor
{
    public static class SceneAssetTools
    {
        public static SceneAsset GroupAssets(SceneAsset[] assets)
        {
            var rootAsset = new SceneAsset(new Asset());
            // The group's pivot is the first asset's offset, so an empty array throws here.
            // Example: offsets (4,0,2) and (6,0,2) give child offsets (0,0,0) and (2,0,0).
            rootAsset.Offset = assets[0].Offset;
            rootAsset.Asset.SubAssets = new SceneAsset[assets.Length];

            for (int i = 0; i < assets.Length; i++)
            {
                var sa = new SceneAsset(assets[i].Asset);
                rootAsset.Asset.SubAssets[i] = sa;
                sa.Offset = assets[i].Offset - rootAsset.Offset;
                sa.Rotation = assets[i].Rotation;
                assets[i].RemoveFromScene();
            }

            rootAsset.PutToScene();

            return rootAsset;
        }

        public static SceneAsset[] UngroupAsset(SceneAsset rootAsset)
        {
            if (rootAsset.Asset.SubAssets.Length == 0) return null;

            var assets = new SceneAsset[rootAsset.Asset.SubAssets.Length];

            // parent where to spawn assets
            var spawnPivot = rootAsset.GetContainer().transform;

            // create a dummy object to hold the spawned assets. So that we retain their position and orientation
            // relative to the root asset.
            var holderDummy = new GameObject("rootDummy").transform;
            holderDummy.position = spawnPivot.position;
            holderDummy.rotation = spawnPivot.rotation;

            for (int i = 0; i < assets.Length; i++)
            {
                var sa = new SceneAsset(rootAsset.Asset.SubAssets[i].Asset);

                var dummy = new GameObject("dummy").transform;
                dummy.parent = holderDummy;
                dummy.localPosition = rootAsset.Asset.SubAssets[i].Offset;
                dummy.localRotation = rootAsset.Asset.SubAssets[i].Rotation;

                sa.PutToScene();

                // Reading the dummy's world pose makes Unity combine the holder's position and
                // rotation with the stored local offset and rotation.
                sa.Offset = dummy.position;
                sa.Rotation = dummy.rotation;

                assets[i] = sa;
            }

            // The per-child dummies are parented to the holder, so they are destroyed together
            // with it.
            UnityEngine.Object.Destroy(holderDummy.gameObject);

            rootAsset.RemoveFromScene();

            return assets;
        }
    }
}
