/*
 * Base for components that resolve assets from RefInfo. The resolution only succeeds when
 * bundleName is empty and assetName is set.
 */
using UnityEngine;

public abstract class BaseAssetReference : MonoBehaviour
{
    public enum AssetType
    {
        Sprite,
        TextMesh
    }
    public RefInfo MainInfo;
    public abstract bool NeedLoad();
    public abstract void LoadObject();
    public abstract AssetType GetAssetType();

    public T GetAssetObject<T>() where T:UnityEngine.Object
    {
        return GetAssetObject<T>(MainInfo);
    }

    public T GetAssetObject<T>(RefInfo refInfo) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(refInfo.bundleName) && !string.IsNullOrEmpty(refInfo.assetName))
        {
            // Loads the AssetReferenceSO named by assetName from "AssetReferences". The "as" cast
            // yields null when the stored asset is not a T.
            var referenceAsset = ResourceManager.GetResource<AssetReferenceSO>("AssetReferences", refInfo.assetName);
            if (referenceAsset == null)
            {
                Debug.LogError("asset is null " + refInfo.assetName, gameObject);
                return null;
            }
            return referenceAsset.asset as T;
        }

        return null;
    }
}
