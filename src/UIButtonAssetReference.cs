/*
 * Overrides a button's highlighted, pressed and disabled sprites with assets resolved from its
 * three RefInfo fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonAssetReference : BaseAssetReference
{
    public RefInfo HighLightedSpriteInfo;
    public RefInfo PressedSpriteInfo;
    public RefInfo DisabledSpriteInfo;

    public override AssetType GetAssetType()
    {
        return AssetType.Sprite;
    }

    public override void LoadObject()
    {
        var button = GetComponent<UnityEngine.UI.Button>();
        if (button == null)
        {
            Debug.LogError("button component is null");
            return;
        }
        // SpriteState is a struct, so a copy is edited and assigned back at the end; states whose
        // asset resolves to null keep their current sprite.
        var state = button.spriteState;

        var highLightAsset = GetAssetObject<Sprite>(HighLightedSpriteInfo);
        if (highLightAsset != null)
        {
            state.highlightedSprite = highLightAsset;
        }

        var pressedAsset = GetAssetObject<Sprite>(PressedSpriteInfo);
        if (pressedAsset != null)
        {
            state.pressedSprite = pressedAsset;
        }

        var disabledAsset = GetAssetObject<Sprite>(DisabledSpriteInfo);
        if (disabledAsset != null)
        {
            state.disabledSprite = disabledAsset;
        }

        button.spriteState = state;
    }

    public override bool NeedLoad()
    {
        return true;
    }
}
