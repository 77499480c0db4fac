/*
 * Pooled tile for one building skin option that stores the option and shows its UI sprite from the
 * Customization folder of the common asset bundle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICustomizeBuildingElement : MonoBehaviour, IPoolableObject
{
    public UnityEngine.UI.Image mainSprite;
    public UnityEngine.UI.Button button;

    public BuildingSkinOption SkinOption { get; private set; }

    public void SetSkin(BuildingSkinOption skinOption)
    {
        SkinOption = skinOption;
        mainSprite.sprite = AssetBundlesLoader.Instance.GetResourceAsset<Sprite>("commonresources", "Customization", SkinOption.UISprite, "png");
    }

    public void Reset()
    {
    }

    public void InitPool()
    {
    }
}
