/*
 * Text style that swaps in a font asset and material loaded by name from the fonts asset bundle.
 */
using TMPro;
using UnityEngine;

public class TextStyleBundleFontAsset : TextStyleBase
{
    public string fontAssetName;
    public string materialName;

    public override void ApplyStyle(TMP_Text textElement)
    {
        // If the bundle is not loaded or the font is not found, the element keeps its current font
        // and material.
        if (MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("fonts"))
        {
            var fontAsset = MonoSingleton<AssetBundlesLoader>
                .Instance.GetBundleAssetByName<TMP_FontAsset>("fonts", fontAssetName);
            if (fontAsset != null)
            {
                textElement.font = fontAsset;
                var material = MonoSingleton<AssetBundlesLoader>
                    .Instance.GetBundleAssetByName<Material>("fonts", materialName);
                // The material is looked up only after a font is found, and a missing material
                // keeps the previous one.
                if (material != null)
                {
                    textElement.material = material;
                }
            }
        }
    }
}
