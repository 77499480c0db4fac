/*
 * Renders one mini pack of a special offer inside a combined offer popup. SetParentPopup must be
 * called before a purchase can go through. SetMiniPack fills in the prices, percentages and coin
 * amount, then builds one prefab per non-coin reward with plus separators between them. Finally it
 * greys the element out if the pack is sold out. A buy click is ignored for a sold-out pack;
 * otherwise it goes to the parent popup before the pack is marked used.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class UISpecialOfferElement : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _buttonTextElement;

    [SerializeField]
    private TMP_Text _oldPriceTextElement;

    [SerializeField]
    private TMP_Text _newPriceTextElement;

    [SerializeField]
    private TMP_Text _percentTextElement1;

    [SerializeField]
    private TMP_Text _percentTextElement2;

    [SerializeField]
    private TMP_Text _coinsTextElement;

    [SerializeField]
    private UIAdvancedLayoutGroup _layourGroup;

    /// <summary>
    /// Spawned reward views and plus separators, kept for the element's lifetime.
    /// </summary>
    private readonly List<UISpecialOfferReward> _rewardItems = new List<UISpecialOfferReward>();
    private readonly List<GameObject> _plusItems = new List<GameObject>();

    private SpecialOffer _specialOffer;
    private SpecialOfferSO _specialOfferSO;
    private SpecialOfferMiniPack _miniPack;
    private UICombinedSpecialOfferPopup _parentPopup;

    public void SetParentPopup(UICombinedSpecialOfferPopup parentPopup)
    {
        this._parentPopup = parentPopup;
    }

    public void SetMiniPack(SpecialOffer specialOffer, SpecialOfferMiniPack miniPack)
    {
        this._specialOffer = specialOffer;
        // The offer's config object from GameController supplies the button captions, a percent
        // text and the reward prefab name template.
        this._specialOfferSO = MonoSingleton<GameController>.Instance.SpecialOffers.GetSpecialOfferSO(this._specialOffer);        
        this._miniPack = miniPack;

        // Elements are built before the state is applied, so the grayscale and text styles also
        // reach the reward instances created here.
        this.UpdateElements();
        this.UpdateState();
    }

    public void OnBuyButtonClick()
    {
        if (this._miniPack.IsSoldOut())
        {
            return;
        }

        // The parent popup handles the purchase first, and only then is the pack marked used.
        this._parentPopup.OnBuyButtonClick();
        this._miniPack.Use();
    }

    private void UpdateState()
    {
        // A sold-out pack gets the sold-out caption, grayscale on every UIImageGrayscale child and
        // the inactive style on every TextStyleComponent child. Otherwise it gets the normal
        // caption and styles.
        var soldOut = this._miniPack.IsSoldOut();

        this._buttonTextElement.text = soldOut ? this._specialOfferSO.GetLocalizedSoldOutButtonText() : this._specialOfferSO.GetLocalizedButtonText();

        foreach (var comp in this.GetComponentsInChildren<UIImageGrayscale>())
        {
            comp.EnableGrayscale(soldOut);
        }

        foreach (var comp in this.GetComponentsInChildren<TextStyleComponent>())
        {
            if(soldOut)
            {
                comp.ApplyNotActiveStyle();
            } else
            {
                comp.ApplyStyle();
            }
        }
    }

    private void UpdateElements()
    {
        this._oldPriceTextElement.text = this._miniPack.GetLocalizedOldPriceText();
        this._newPriceTextElement.text = this._miniPack.GetLocalizedNewPriceText();

        this._percentTextElement1.text = this._miniPack.GetPercentText();
        // Two percent texts: one from the mini pack itself and one localized text from the offer
        // config.
        this._percentTextElement2.text = this._specialOfferSO.GetLocalizedPercentText();

        // Coins appear as a plain number in their own text element and are filtered out of the
        // generated reward list below.
        var coinsReward = this._miniPack.RewardsList.GetCoinsReward();
        this._coinsTextElement.text = coinsReward.GetAmount().ToString();

        this.CreateNotCoinsRewardElements(this._miniPack.RewardsList.Rewards.Where(x => !(x is CoinsReward)).ToList());
    }

    /// <summary>
    /// For rewards A, B and C the layout gets A, plus, B, plus, C, because cnt skips the separator
    /// before the first reward. Prefab names come from formatting the offer's template with plus or
    /// with the reward's UI prefab name, and prefabs are loaded from uibundle.
    /// </summary>
    private void CreateNotCoinsRewardElements(List<BaseReward> rewards)
    {
        var cnt = 0;
        foreach(var reward in rewards)
        {
            if(cnt != 0)
            {
                var rewardPlusPrefabName = string.Format(this._specialOfferSO.rewardPrefabNameTemplate, "plus");
                var rewardPlusPrefab = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", rewardPlusPrefabName);
                var rewardPlusInstance = Instantiate(rewardPlusPrefab, this._layourGroup.transform, false) as GameObject;
                // Resolves the asset references inside the fresh instance before it is shown.
                AssetReferenceUtils.LoadAssets(rewardPlusInstance);
                this._plusItems.Add(rewardPlusInstance);
            }

            var rewardPrefabName = string.Format(this._specialOfferSO.rewardPrefabNameTemplate, reward.GetUIPrefabNameSpecialOffers());
            var rewardPrefab = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", rewardPrefabName);
            var rewardInstance = Instantiate(rewardPrefab, this._layourGroup.transform, false) as GameObject;
            AssetReferenceUtils.LoadAssets(rewardInstance);
            var uiSpecialOfferReward = rewardInstance.GetComponent<UISpecialOfferReward>();
            // Only the amount is passed; the prefab decides how to format it and whether to show
            // the counter.
            uiSpecialOfferReward.SetAmount(reward.GetAmount());
            this._rewardItems.Add(uiSpecialOfferReward);

            cnt++;
        }

        // Rebuilt once after all children are added so positions cover every item; an empty reward
        // list still triggers the rebuild.
        this._layourGroup.RebuildLayout();
    }
}
