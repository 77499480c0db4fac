/*
 * Makes one startup bundle available. Do completes at once when bundles are disabled, or when the
 * bundle is already loaded at the loader's current full version. A loaded bundle with a different
 * version is unloaded first; otherwise a load is requested, and the owner's load event calls Do
 * again, which then finds the bundle loaded and compares versions.
 */
using UnityEngine;

public class LoadInitialBundleTask : BaseBundleAssetTask
{
    public LoadInitialBundleTask(string bundleName) : base(bundleName) { }

    public override bool IsLoadingScreenRequeired()
    {
        // A loading screen is wanted only when the bundle must come from outside the cache.
        return MonoSingleton<AssetBundlesLoader>.Instance.IsBundleCached(BundleName) == false;
    }

    public override void Do()
    {
        if(MonoSingleton<AssetBundlesLoader>.Instance.IsBundlesDisabled())
        {
            IsCompleted = true;
            return;
        }

        int version;
        if(MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded(BundleName, out version))
        {
            int currentVersion = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleFullVersion(BundleName);
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.LogWarning("Compare bundle versions " + BundleName + " " + currentVersion + " " + version);
            }
            if (currentVersion == version)
            {
                IsCompleted = true;
                return;
            }
            // unload old version assets
            MonoSingleton<AssetBundlesLoader>.Instance.UnloadAssetBundle(BundleName, true);
        }

        MonoSingleton<AssetBundlesLoader>.Instance.LoadAssetBundle(BundleName, true);
    }
}
