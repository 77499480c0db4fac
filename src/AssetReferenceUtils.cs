/*
 * Resolves every asset reference under the object, including inactive ones, then applies every
 * text style found there.
 */
using UnityEngine;

public static class AssetReferenceUtils
{
    public static void LoadAssets(GameObject go)
    {
        var components = go.GetComponentsInChildren<BaseAssetReference>(true);
        foreach (var comp in components)
        {
            if (comp.NeedLoad())
            {
                comp.LoadObject();
            }
        }

        var styleComps = go.GetComponentsInChildren<TextStyleComponent>(true);
        foreach (var styleComp in styleComps)
        {
            styleComp.ApplyStyle();
        }
    }
}
