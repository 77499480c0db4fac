/*
 * Adds the name of a mini-pack element prefab, which is loaded from the "uibundle" asset bundle
 * and returned as its UISpecialOfferElement component.
 */
using UnityEngine;

public class CombinedSpecialOfferSO : SpecialOfferSO
{
    public string miniPackElementName;

    public UISpecialOfferElement GetMiniPackElementPrefab()
    {
        return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", miniPackElementName, true)
           .GetComponent<UISpecialOfferElement>();
    }
}
