/*
 * Displays one journal story photo bound through UIObject's Origin. UpdateImage runs whenever the
 * origin is set and whenever the container asks. An unlocked photo shows its sprite from the
 * commonresources bundle plus a localized title and description. A locked photo hides the image
 * and texts and shows the lock overlay.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIStoryPhoto : UIObject<StoryPhoto>
{
    public Image photoImage;
    public TMP_Text TitleTtextElement;
    public TMP_Text DescriptionTtextElement;
    public GameObject goLocked;

    protected override void OnOriginSet()
    {
        this.UpdateImage();
    }

    public void UpdateImage()
    {
        if(this.Origin.Unlocked)
        {
            this.photoImage.enabled = true;
            this.photoImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>(
                "commonresources",
                "StoryPhotos",
                this.Origin.SpriteName,
                "png");

            this.goLocked.SetActive(false);

            // Title and description elements are optional. Their keys are the photo id plus .Title
            // or .Desc, looked up in the Journal table.
            if(this.TitleTtextElement != null)
            {
                this.TitleTtextElement.gameObject.SetActive(true);
                this.TitleTtextElement.text = Language.Get(this.Origin.Id + ".Title", "Journal");
            }

            if (this.DescriptionTtextElement != null)
            {
                this.DescriptionTtextElement.gameObject.SetActive(true);
                this.DescriptionTtextElement.text = Language.Get(this.Origin.Id + ".Desc", "Journal");
            }
        } else
        {
            if (this.TitleTtextElement != null)
            {
                this.TitleTtextElement.gameObject.SetActive(false);
            }

            if (this.DescriptionTtextElement != null)
            {
                this.DescriptionTtextElement.gameObject.SetActive(false);
            }

            this.photoImage.enabled = false;

            this.goLocked.SetActive(true);
        }
    }
}
