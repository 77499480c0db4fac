/*
 * Fills a journal friend card whenever its origin is assigned. It sets the current sprite, shows
 * the localized name or a placeholder name while the friend is locked, and shows a description
 * only for unlocked friends.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIJournalFriend : UIObject<JournalFriend>
{
    public Image photoImage;
    public TMP_Text NametextElement;
    public TMP_Text DescTextElement;

    protected override void OnOriginSet()
    {
        UpdateImage();
    }

    public void UpdateImage()
    {
        photoImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "JournalFriends", Origin.CurrentSpriteName, "png", true);
        NametextElement.text = Origin.Unlocked ? Origin.LocalizedName : Origin.UnavailableName;
        if (DescTextElement != null)
        {
            // Hiding the description first and showing it again only when unlocked keeps a stale
            // description from staying visible.
            DescTextElement.gameObject.SetActive(false);
        }

        if (Origin.Unlocked && (DescTextElement != null))
        {
            DescTextElement.gameObject.SetActive(true);
            DescTextElement.text = Language.Get(Origin.Id + ".Desc", "Journal");
        }
    }
}
