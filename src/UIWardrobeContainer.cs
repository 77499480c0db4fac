using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled list of the character skins in the magic box. The character sets currentCharacterSkin
/// when its skin changes; the tile of that skin shows as active.
/// </summary>
public class UIWardrobeContainer : UIContainerWithPool<UILockedObject, BaseLockedObject>
{
    public List<UICharacterSkin> CharSkins = new List<UICharacterSkin>();
    [HideInInspector]
    public CharacterSkin currentCharacterSkin;
    [HideInInspector]
    public UICharacterSkin SelectedCharacterSkin;

    protected override string GetKey(BaseLockedObject origin)
    {
        return origin.Id;
    }

    /// <summary>
    /// Creates the tiles still missing and refreshes every tile. Nothing is shown while no skins
    /// are loaded.
    /// </summary>
    public void UpdateContainer()
    {
        IEnumerable<CharacterSkin> skins = MonoSingleton<GameController>.Instance.MagicBox.GetAllCharacterSkins();
        if (skins == null)
        {
            return;
        }

        foreach (CharacterSkin origin in skins)
        {
            if (!Contains(origin))
            {
                Add(origin);
            }

            // Set before UpdateImage, which reads the current skin through ParentContainer.
            GetByOrigin(origin).ParentContainer = this;

            UICharacterSkin element = (UICharacterSkin)GetByOrigin(origin);
            if (!CharSkins.Contains(element))
            {
                CharSkins.Add(element);
            }

            element.UpdateImage();
        }
    }

    public void SwitchAllSkinTabs(UICharacterSkin uiSkin)
    {
        foreach (UICharacterSkin element in CharSkins)
        {
            if (!element.Equals(uiSkin))
            {
                element.SetState(false);
            }
        }
    }

    public void RefreshSkinsText()
    {
        foreach (UICharacterSkin element in CharSkins)
        {
            element.SetBottomTextValue();
        }
    }
}
