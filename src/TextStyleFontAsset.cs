/*
 * Text style that sets a font asset and an optional material. A fallback font and material are
 * used while the fonts bundle is unavailable.
 */
using TMPro;
using UnityEngine;

public class TextStyleFontAsset : TextStyleBase
{
    public TMP_FontAsset fontAsset;
    public Material material;

    public bool useFallback;
    public TMP_FontAsset fallbackFontAsset;
    public Material fallbackMaterial;

    public bool rightToLeftText;

    private Material _editorMaterial;

    #region Overrides

    public override void ApplyStyle(TMP_Text textElement)
    {
        // Without useFallback, the main font is applied whether or not bundles are loaded.
        if (useFallback)
        {
            if (!IsFontBundlesLoaded())
            {
                ApplyFont(textElement, fallbackFontAsset, fallbackMaterial);
                return;
            }
            
            // The atlas is written into the referenced Material itself, so everything using that
            // material sees it.
            if (material.mainTexture == null)
            {
                material.mainTexture = fontAsset.atlas;
            }
        }

        ApplyFont(textElement, fontAsset, material);
    }

    #endregion

    #region Private methods

    private void ApplyFont(TMP_Text textElement, TMP_FontAsset pFontAsset, Material pMat)
    {
        textElement.font = pFontAsset;
        // A null material leaves the element's current material.
        if (pMat != null)
        {
            textElement.fontMaterial = pMat;
        }
    }

    private bool IsFontBundlesLoaded()
    {
        // HasInstance is checked first so the bundle check does not need the loader singleton to
        // exist.
        return MonoSingleton<AssetBundlesLoader>.HasInstance && MonoSingleton<AssetBundlesLoader>.Instance.IsAssetBundleLoaded("fonts");
    }

    #endregion
}
