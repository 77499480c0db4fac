/*
 * Loads a location bundle and places its assets into the registered location assets. While the
 * bundle is not loaded, Do only requests it. The owner's load event then calls Do again, which
 * fills every asset and marks the task complete.
 */
using UnityEngine;

public class LoadLocationAssetsTask : BaseBundleAssetTask
{
    public LoadLocationAssetsTask(string bundleName) : base(bundleName) { }

    public override bool IsLoadingScreenRequeired()
    {
        return MonoSingleton<AssetBundlesLoader>.Instance.IsBundleCached(BundleName) == false;
    }

    public override void Do()
    {
        // Without a load event for this bundle the task never completes, so the owning pass waits
        // for that event.
        if (MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded(BundleName))
        {
            PutGameObjects();
        }
        else
        {
            MonoSingleton<AssetBundlesLoader>.Instance.LoadAssetBundle(BundleName, true);
        }
    }

    private void PutGameObjects()
    {
        // GameObjects and Sprites are looked up by asset name, and any other type by its full
        // path. The result can be null, and each PutObject handles that by logging an error.
        foreach(BaseLocationAsset locAsset in _locationAssets)
        {
            Object obj = null;
            switch(locAsset.GetLoadAssetType())
            {
                case BaseLocationAsset.LoadAssetType.GameObject:
                    obj = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>(BundleName, locAsset.GetAssetName(), true);
                    break;
                case BaseLocationAsset.LoadAssetType.Sprite:
                    obj = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<Sprite>(BundleName, locAsset.GetAssetName(), true);
                    break;
                default:
                    obj = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAsset<Object>(BundleName, locAsset.GetFullPath(), true);
                    break;
            }
            locAsset.PutObject(obj);
        }
        // Set only after every asset has been placed, so the owner's completion check cannot run
        // post-actions on a partly filled location.
        IsCompleted = true;
    }
}
