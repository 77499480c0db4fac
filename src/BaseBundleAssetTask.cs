/*
 * Base for the work on one bundle during a loading pass. The owning loader calls Do, and calls it
 * again after each load event for that bundle until IsCompleted is set; once every task is
 * complete, it calls DoPostAction on each task. Location assets added here are the objects that
 * subclasses fill or clear.
 */
using System.Collections.Generic;

public abstract class BaseBundleAssetTask
{
    public BaseBundleAssetTask(string bundleName)
    {
        BundleName = bundleName;
    }

    public string BundleName { get; private set; }
    public bool IsCompleted { get; protected set; }
    protected List<BaseLocationAsset> _locationAssets = new List<BaseLocationAsset>();

    public abstract void Do();

    public void AddLocationAsset(BaseLocationAsset locationAsset)
    {
        _locationAssets.Add(locationAsset);
    }

    public virtual bool IsLoadingScreenRequeired()
    {
        return false;
    }

    public virtual void DoPostAction()
    {
    }

    public bool IsBundleCached()
    {
        return MonoSingleton<AssetBundlesLoader>.Instance.IsBundleCached(BundleName);
    }
}
