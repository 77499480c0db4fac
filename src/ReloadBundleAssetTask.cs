/*
 * Creating the task unloads the bundle if it is loaded, so the first Do requests a new load. Do
 * marks the task complete once the loader reports the bundle as loaded, which happens when the
 * owner reruns it after the load event.
 */
using UnityEngine;

public class ReloadBundleAssetTask : BaseBundleAssetTask
{
    public ReloadBundleAssetTask(string bundleName) : base(bundleName)
    {
        if(MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded(bundleName))
        {
            MonoSingleton<AssetBundlesLoader>.Instance.UnloadAssetBundle(bundleName, true);
        }
    }

    public override void Do()
    {
        if (MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded(BundleName))
        {
            IsCompleted = true;
            return;
        }

        MonoSingleton<AssetBundlesLoader>.Instance.LoadAssetBundle(BundleName, true);
    }
}
