/// <summary>
/// Clears the object of every registered location asset, unloads the bundle with false as the
/// second argument if it is loaded, and completes within a single Do call.
/// </summary>
public class UnloadLocationAssetTask : BaseBundleAssetTask
{
    public UnloadLocationAssetTask(string bundleName) : base(bundleName) { }

    public override void Do()
    {
        foreach(BaseLocationAsset locAsset in _locationAssets)
        {
            locAsset.ClearObject();
        }
        if(MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded(BundleName))
        {
            MonoSingleton<AssetBundlesLoader>.Instance.UnloadAssetBundle(BundleName, false);
        }
        IsCompleted = true;
    }
}
