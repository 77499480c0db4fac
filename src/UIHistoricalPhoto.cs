/*
 * Shows a historical photo in one of three states based on how many of its fragments are unlocked.
 * If all fragments are locked it shows a lock graphic. If all are unlocked it shows the full image
 * with a localized title and description. Otherwise it shows a container holding the pieces
 * unlocked so far. This class does not override OnOriginSet, so UpdateImage has to be called
 * explicitly after Origin is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIHistoricalPhoto : UIObject<HistoricalPhoto> {
    public GameObject goLock;
    public Image imageUnlocked;
    public UIPhotoFragmentsContainer fragmentsContainer;
    public TMP_Text DescriptionText;
    public TMP_Text TitleText;


    public void UpdateImage() {
        //  lock
        if (Origin.IsAllFragmentsLocked()) {
            goLock.SetActive(true);
            imageUnlocked.gameObject.SetActive(false);
            fragmentsContainer.elementsRoot.gameObject.SetActive(false);

            // The title and description fields are optional in the prefab, so every use of them is
            // null-checked.
            if (DescriptionText != null) {
                DescriptionText.gameObject.SetActive(false);
            }

            if (TitleText != null) {
                TitleText.gameObject.SetActive(false);
            }
        }

        //  unlocked :)
        else if (Origin.IsAllFragmentsUnlocked()) {
            goLock.SetActive(false);
            imageUnlocked.gameObject.SetActive(true);
            // The path repeats the id, so a photo with Id p1 loads p1/p1 as a png from the
            // HistoricalPhotos group of the commonresources bundle.
            imageUnlocked.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "HistoricalPhotos", string.Concat(Origin.Id, "/", Origin.Id), "png", true);
            fragmentsContainer.elementsRoot.gameObject.SetActive(false);

            if (DescriptionText != null) {
                DescriptionText.gameObject.SetActive(true);
                DescriptionText.text = Language.Get(string.Concat(Origin.Id, ".Desc"), "Journal");
            }

            if (TitleText != null) {
                TitleText.gameObject.SetActive(true);
                TitleText.text = Language.Get(string.Concat(Origin.Id, ".Title"), "Journal");
            }
        }
        else {
            if (DescriptionText != null) {
                DescriptionText.gameObject.SetActive(false);
            }

            if (TitleText != null) {
                TitleText.gameObject.SetActive(false);
            }

            goLock.SetActive(false);
            imageUnlocked.gameObject.SetActive(false);
            fragmentsContainer.elementsRoot.gameObject.SetActive(true);
            fragmentsContainer.UpdateContainer(Origin.GetUnlockedFragments());
        }
    }

}
