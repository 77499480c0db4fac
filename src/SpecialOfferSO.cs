/*
 * ScriptableObject holding the presentation settings for one style of special offer. It stores
 * prefab names in the uibundle asset bundle, localization keys in the SpecialOffers category, and
 * reward prefab name templates. The Get...Prefab methods return bundle assets, while the
 * Get...Element methods clone those assets and load the asset references of the clone. ShowPopup
 * finds or registers the popup window under the game UI and opens it with the offer and this
 * settings object. ShowNotificationItem passes the offer to the sale notification container of the
 * game window.
 */
using UnityEngine;

public class SpecialOfferSO : ScriptableObject {
    public string popupName;
    public string newBankElement;

    public string titleTextKey;
    public string descriptionTextKey;
    public string buttonTextKey;
    public string soldOutButtonTextKey;
    public string percentTextKey;

    public string saleNotificationName;
    public string saleTextKey;

    public string rewardPrefabNameTemplate;
    /// <summary>
    /// A format string whose {0} is replaced by the reward's special-offer prefab name. A template
    /// reward_{0} with the name x gives reward_x.
    /// </summary>
    public string newRewardPrefabNameTemplate;

    public UINewBankOfferElement GetNewBankOfferPrefab() {
        return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", newBankElement)
            .GetComponent<UINewBankOfferElement>();
    }

    public UINewBankOfferElement GetNewBankOfferElement() {
        // The prefab is cloned before its assets are loaded, so LoadAssets works on the new copy
        // and not on the bundle asset.
        var element = Instantiate(GetNewBankOfferPrefab().gameObject).GetComponent<UINewBankOfferElement>();
        AssetReferenceUtils.LoadAssets(element.gameObject);
        return element;
    }

    public UISpecialOfferReward GetNewRewardPrefab(BaseReward reward) {
        // Each reward picks its own prefab through this template, so one offer style can show
        // different reward types.
        string newRewardPrefabName = string.Format(newRewardPrefabNameTemplate, reward.GetUIPrefabNameSpecialOffers());

        return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle",
            newRewardPrefabName).GetComponent<UISpecialOfferReward>();
    }

    public UISpecialOfferReward GetNewRewardElement(BaseReward reward) {
        var rewardElement =
            Instantiate(GetNewRewardPrefab(reward).gameObject).GetComponent<UISpecialOfferReward>();
        AssetReferenceUtils.LoadAssets(rewardElement.gameObject);
        return rewardElement;
    }

    public void ShowPopup(SpecialOffer specialOffer) {
        UIBaseSpecialOfferPopup popup = GetSpecialOfferPopup();
        popup.OpenWindow(specialOffer, this);
    }

    public void ShowNotificationItem(SpecialOffer specialOffer) {
        UIGameWindow game = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        game.notificationsPanel.saleNotificationContainer.ShowNotification(specialOffer);
    }

    public UISaleNotificationElement GetNotificationElementPrefab() {
        return MonoSingleton<AssetBundlesLoader>.Instance
                            .GetBundleAssetByName<GameObject>("uibundle", saleNotificationName)
                            .GetComponent<UISaleNotificationElement>();
    }

    public string GetLocalizedTitleText() {
        // Each localized getter looks up its key in the SpecialOffers category, so the keys stored
        // on this asset must exist there.
        return Language.Get(titleTextKey, "SpecialOffers");
    }

    public string GetLocalizedDescriptionText() {
        return Language.Get(descriptionTextKey, "SpecialOffers");
    }

    public string GetLocalizedButtonText() {
        return Language.Get(buttonTextKey, "SpecialOffers");
    }

    public string GetLocalizedSoldOutButtonText() {
        return Language.Get(soldOutButtonTextKey, "SpecialOffers");
    }

    public string GetLocalizedPercentText() {
        return Language.Get(percentTextKey, "SpecialOffers");
    }

    public string GetLocalizedSaleText() {
        return Language.Get(saleTextKey, "SpecialOffers");
    }

    private UIBaseSpecialOfferPopup GetSpecialOfferPopup() {
        UIBaseSpecialOfferPopup baseSpecialOfferPopup = MonoSingleton<AssetBundlesLoader>.Instance
                                                                                         .GetBundleAssetByName<
                                                                                             GameObject>("uibundle",
                                                                                                popupName)
                                                                                         .GetComponent<
                                                                                             UIBaseSpecialOfferPopup>();
        // The window id comes from the prefab's nameId, so each popup prefab maps to one window.
        string windowId = baseSpecialOfferPopup.nameId;
        // On the first request, the prefab is added as a child popup of the game UI. The window
        // registered under that id is then fetched, and its assets are loaded only this one time.
        if (!UIMainController.Instance.HasWindow(windowId)) {
            UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            gameWindow.AddChildPopup(baseSpecialOfferPopup.GetComponent<UIBaseWindow>());

            var popup = UIMainController.Instance.GetWindow<UIBaseSpecialOfferPopup>(windowId);
            AssetReferenceUtils.LoadAssets(popup.gameObject);

            return popup;
        }
        // Later requests reuse the registered window without loading its assets again.
        return UIMainController.Instance.GetWindow<UIBaseSpecialOfferPopup>(windowId);
    }
}
