/*
 * Wardrobe tile for one character skin: loads its sprite from the common asset bundle, shows
 * locked or unlocked visuals and marks itself active when it is the wardrobe's current skin.
 * Clicking an unlocked skin records it as selected and, when it differs from the current skin,
 * asks for confirmation in a popup before applying it; any click then makes this tile the
 * wardrobe's selected tile and sets it active.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICharacterSkin : UILockedObject
{
    public override void UpdateImage()
    {
        PhotoImage.sprite = AssetBundlesLoader.Instance.GetResourceAsset<Sprite>("commonresources", "CharacterSkins",
            Origin.SpriteName, "png");

        if (Origin.Unlocked)
        {
            PhotoImage.enabled = true;
            LockedSprite.SetActive(false);
            textElement.gameObject.SetActive(true);
            textElementWhenLocked.gameObject.SetActive(false);
            UIWardrobeContainer ctr = ParentContainer as UIWardrobeContainer;
            // Reset to inactive first, then active only when the wardrobe's current skin is this
            // tile's origin.
            SetState(false);
            if (ctr != null && ctr.currentCharacterSkin != null && ctr.currentCharacterSkin == Origin)
            {
                SetState(true);
            }
        }
        else
        {
            LockedSprite.SetActive(true);
            ActiveSprite.SetActive(false);
            textElement.gameObject.SetActive(false);
            textElementWhenLocked.gameObject.SetActive(true);
            SetState(false);
        }

        // The label reads IsActive, so it runs after SetState in both branches.
        SetBottomTextValue();
    }

    private void OnEnable()
    {
    }

    public override void OnIconSkinClick()
    {
        UIWardrobeContainer container = ParentContainer as UIWardrobeContainer;
        if (Origin.Unlocked)
        {
            GameController.Instance.MagicBox.SetSelectedSkin((CharacterSkin)Origin);

            // Confirmation is asked only for a different skin; the container changes only in the
            // accepted branch, so declining leaves the applied skin as it was.
            if (container != null && container.currentCharacterSkin != Origin)
            {
                UIMainController controller = UIMainController.Instance;
                controller.GetWindow<UISimplePopupWindow>("ChangeSkin").OpenPopup((x)=>
                {
                    if (x.CallbackType == PopupCallbackType.Accepted)
                    {
                        GameController.Instance.ChangeCharacterSkin(Origin.CharacterName, Origin.Id);
                        container.currentCharacterSkin = (CharacterSkin)Origin;
                        container.RefreshSkinsText();
                    }
                }, PhotoImage.sprite, Language.Get("JournalWardrope.ChangeSkin.Desc", "Journal"), Language.Get("JournalWardrope.ChangeSkin.Buttontext", "Journal"));
            }
        }

        // Also runs for locked skins, so locked tiles can still be selected and switch the other
        // tabs.
        if (container != null && container.SelectedCharacterSkin != this)
        {
            container.SelectedCharacterSkin = this;
            container.SwitchAllSkinTabs(this);
        }
        SetState(true);
    }

    public void SetBottomTextValue()
    {
        // A missing label skips the update entirely.
        if (textElement == null || textElementWhenLocked == null)
        {
            return;
        }
        
        string text;
        // Locked text wins, then applied, then available; both labels receive the same text.
        if (!Origin.Unlocked)
        {
            text = Language.Get("JournalFriends.Unavailable.Name", "Journal");
        }
        else if (IsActive)
        {
            text = string.Format(Language.Get("AppliedSkin", "Journal"));
        }
        else
        {
            text = string.Format(Language.Get("JournalWardrope.ChangeSkin.Available", "Journal"));
        }

        textElement.text = text;
        textElementWhenLocked.text = text;
    }
}
