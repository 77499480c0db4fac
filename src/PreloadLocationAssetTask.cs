/// <summary>
/// Completes as soon as Do runs, so it never holds up the pass. After all tasks are done, its
/// post-action requests a load with false as the second argument, but only when the bundle is
/// neither loaded nor cached; no result is waited for.
/// </summary>
public class PreloadLocationAssetTask : BaseBundleAssetTask
{
    public PreloadLocationAssetTask(string bundleName) : base(bundleName) { }

    public override void Do()
    {
        IsCompleted = true;
    }

    public override void DoPostAction()
    {
        AssetBundlesLoader bundleLoader = MonoSingleton<AssetBundlesLoader>.Instance;
        if (bundleLoader.IsAssetBundleLoaded(BundleName) == false 
            && bundleLoader.IsBundleCached(BundleName) == false)
        {
            bundleLoader.LoadAssetBundle(BundleName, false);
        }
    }
}
