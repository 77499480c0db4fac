/*
 * Popup showing a pet image and one reward item. Both SetData overloads return the popup for
 * chaining, and Continue or Escape closes it with an Accepted callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Match3Engine;

public class UIPetRewardPopup : UIPopupWindow
{
    [SerializeField]
    private Image _petImage;
    [SerializeField]
    private RectTransform _rewardRoot;

    private UIRewardItem _rewardItem;

    public UIPopupWindow SetData(PetAnimal petAnimal)
    {
        // The sprite is taken from the "commonresources" bundle's Pets folder, using the pet's
        // SpriteName.
        _petImage.sprite = MonoSingleton<AssetBundlesLoader>.Instance.GetResourceAsset<Sprite>("commonresources", "Pets", petAnimal.SpriteName, "png", true);
        return this;
    }

    public UIPopupWindow SetData(BaseReward reward)
    {
        // The previous reward item is destroyed, so only one stays under _rewardRoot when SetData
        // is called again.
        if (_rewardItem != null)
            Destroy(_rewardItem.gameObject);

        // The prefab under PetRewardPrefabs is chosen by the reward's own GetUIPrefabName.
        // SetParent with false keeps the prefab's local position, rotation and scale.
        GameObject rewardPrefab = ResourceManager.GetResource<GameObject>("PetRewardPrefabs", reward.GetUIPrefabName());
        _rewardItem = Instantiate(rewardPrefab).GetComponent<UIRewardItem>();
        _rewardItem.SetReward(reward);
        _rewardItem.transform.SetParent(_rewardRoot, false);

        return this;
    }

    public void OnContinueButtonClick()
    {
        CloseWindow(new PopupCallbackParameters() { CallbackType = PopupCallbackType.Accepted });
    }

    public override void TryCloseWindowByEscapeButton()
    {
        OnContinueButtonClick();
    }
}
