/*
 * Puts the sprite resolved from MainInfo on the sibling Image. A missing Image or sprite is
 * logged, and the Image is then left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpriteAssetReference : BaseAssetReference
{
    public override bool NeedLoad()
    {
        return true;
    }

    public override void LoadObject()
    {
        var image = GetComponent<Image>();
        if (image == null)
        {
            Debug.LogError("image component is null");
            return;
        }

        var spriteAsset = GetAssetObject<Sprite>();
        if (spriteAsset == null)
        {
            Debug.LogError("sprite is null", gameObject);
            return;
        }
        image.sprite = spriteAsset;
    }

    public override AssetType GetAssetType()
    {
        return AssetType.Sprite;
    }
}
