/*
 * Fills a special-offer popup with button, price, discount, timer and reward visuals taken from a
 * SpecialOffer and its SpecialOfferSO. OpenWindow rebuilds the reward objects only when the offer
 * differs from the one shown before. UpdateElements refreshes texts, discount visibility and the
 * countdown. Reward objects are instantiated from prefabs in the "uibundle" asset bundle, named by
 * the SO's template. They are placed at fixed placement positions, in a layout group interleaved
 * with plus signs, or both. The timer updater is given UpdateTimerText, which closes the window
 * once the offer has expired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TMPro;

public class UISpecialOfferPopup : UIBaseSpecialOfferPopup
{
    #region Inspector Variables

    [SerializeField]
    private TMP_Text _buttonTextElement;

    [SerializeField]
    private GameObject _oldPriceElement;
    [SerializeField]
    private TMP_Text _oldPriceTextElement;
    [SerializeField]
    private TMP_Text _newPriceTextElement;

    [SerializeField]
    private GameObject _percentRoot;
    [SerializeField]
    private TMP_Text _percentTextElement1;
    [SerializeField]
    private TMP_Text _percentTextElement2;

    [SerializeField]
    private UIElementPlacement _rewardElementsPlacement;

    [SerializeField]
    private UIAdvancedLayoutGroup _rewardsLayourGroup;

    [SerializeField]
    private GameObject _timerElement;
    [SerializeField]
    private UIUpdater _timerUpdater;
    [SerializeField]
    private TMP_Text _timerTextElement;

    [SerializeField]
    private bool _usePlusPrefab = true;


    #endregion

    #region Variables

    /// <summary>
    /// Reward views created for the current offer, replaced on each rebuild; it starts empty, so
    /// the first rebuild's destroy loop does nothing.
    /// </summary>
    private UISpecialOfferReward[] _rewards = new UISpecialOfferReward[0];
    /// <summary>
    /// Every object created in the layout group, plus signs included, so that a rebuild can destroy
    /// all of them.
    /// </summary>
    private List<GameObject> _layoutElements = new List<GameObject>();

    #endregion

    #region Methods

    public override void OpenWindow(SpecialOffer specialOffer, SpecialOfferSO specialOfferSO)
    {
        // Read before base.OpenWindow so it can be compared afterwards with _specialOffer;
        // reopening with the same offer keeps the existing reward objects.
        SpecialOffer prevOffer = _specialOffer;

        base.OpenWindow(specialOffer, specialOfferSO);

        if (prevOffer != _specialOffer)
        {
            UpdateRewardsElements();
        }
    }

    public override void UpdateElements()
    {
        base.UpdateElements();

        _buttonTextElement.text = _specialOfferSO.GetLocalizedButtonText();

        _oldPriceTextElement.text = _specialOffer.GetLocalizedOldPriceText();
        _newPriceTextElement.text = _specialOffer.GetLocalizedNewPriceText();

        if (_oldPriceElement != null)
        {
            // The old price shows only for a positive discount percent; 0 or a negative value
            // hides it.
            _oldPriceElement.SetActive(_specialOffer.Percent > 0);
        }

        UpdatePercentElements();
        UpdateTimerElemets();
    }

    private void UpdatePercentElements()
    {
        if (_percentRoot != null)
        {
            _percentRoot.SetActive(_specialOffer.Percent > 0);
        }

        _percentTextElement1.text = _specialOffer.GetPercentText();
        _percentTextElement2.text = _specialOfferSO.GetLocalizedPercentText();
    }

    private void UpdateTimerElemets()
    {
        // Without a timer element, no updater is started or stopped.
        if (_timerElement != null)
        {
            if (_specialOffer.IsTimedOffer())
            {
                // Timed offers start the countdown; for other offers, any updater left running
                // from an earlier offer is stopped and the timer is hidden.
                _timerUpdater.StartUpdater(UpdateTimerText);
                _timerElement.SetActive(true);
            }
            else
            {
                _timerUpdater.StopUpdater();
                _timerElement.SetActive(false);
            }
        }
    }

    private void UpdateTimerText()
    {
        if (_specialOffer.Expired)
        {
            CloseWindow();
        }
        else
        {
            int secondsLeft = _specialOffer.GetSecondsLeft();
            // A negative remaining time leaves the last shown text unchanged.
            if (secondsLeft >= 0)
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, secondsLeft);
                // Hours come from the floored TotalHours, so they are not capped at 23: 90061
                // seconds is 1 day 1:01:01 and shows as 25:01:01.
                int hours = (int)Math.Floor(timeSpan.TotalHours);
                _timerTextElement.text = string.Format("{0:00}:{1:00}:{2:00}", hours, timeSpan.Minutes, timeSpan.Seconds);
            }
        }
    }

    private void UpdateRewardsElements()
    {
        if (_rewardElementsPlacement != null)
        {
            for (int i = 0; i < _rewards.Length; ++i)
            {
                // DestroyImmediate removes the old views at once, before new ones are created at
                // the same positions.
                DestroyImmediate(_rewards[i].gameObject);
            }

            // One view per reward, placed at positions[i], so the placement needs at least as many
            // positions as the offer has rewards.
            _rewards = new UISpecialOfferReward[_specialOffer.RewardsList.Rewards.Count];
            for (int i = 0; i < _rewards.Length; ++i)
            {
                BaseReward baseReward = _specialOffer.RewardsList.Rewards[i];

                // string.Format replaces {0} in the SO's rewardPrefabNameTemplate with the
                // reward's own prefab name.
                string prefabName = string.Format(_specialOfferSO.rewardPrefabNameTemplate, baseReward.GetUIPrefabNameSpecialOffers());
                GameObject prefab = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", prefabName, true);
                _rewards[i] = Instantiate(prefab, _rewardElementsPlacement.positions[i], false).GetComponent<UISpecialOfferReward>();
                AssetReferenceUtils.LoadAssets(_rewards[i].gameObject);

                _rewards[i].SetAmount(baseReward.GetAmount());
            }
        }

        if (_rewardsLayourGroup != null)
        {
            for (int i = 0; i < _layoutElements.Count; ++i)
            {
                DestroyImmediate(_layoutElements[i].gameObject);
            }
            _layoutElements.Clear();

            // Coin rewards are left out of the layout group, while the placement path above
            // includes them.
            List<BaseReward> orderedRewards =
                _specialOffer.RewardsList.Rewards
                    .Where(x => !(x is CoinsReward))
                    .ToList();

            // With no placement, _rewards holds the layout views instead, indexed in this filtered
            // order.
            if (_rewardElementsPlacement == null)
            {
                _rewards = new UISpecialOfferReward[orderedRewards.Count];
            }
            int rewardIndex = 0;
            foreach (BaseReward baseReward in orderedRewards)
            {
                // A plus element goes before every reward, the first one included, so n rewards
                // create 2n children.
                if (_usePlusPrefab)
                {
                    string prefabName = string.Format(_specialOfferSO.rewardPrefabNameTemplate, "plus");
                    GameObject prefab = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", prefabName, true);
                    GameObject plusElement = Instantiate(prefab, _rewardsLayourGroup.transform, false) as GameObject;
                    AssetReferenceUtils.LoadAssets(plusElement);

                    _layoutElements.Add(plusElement);
                }

                string prefabName_ = string.Format(_specialOfferSO.rewardPrefabNameTemplate, baseReward.GetUIPrefabNameSpecialOffers());
                GameObject prefab_ = MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<GameObject>("uibundle", prefabName_, true);
                UISpecialOfferReward element = Instantiate(prefab_, _rewardsLayourGroup.transform, false).GetComponent<UISpecialOfferReward>();
                AssetReferenceUtils.LoadAssets(element.gameObject);

                element.SetAmount(baseReward.GetAmount());
                _layoutElements.Add(element.gameObject);
                if (_rewardElementsPlacement == null)
                {
                    _rewards[rewardIndex] = element;
                }

                // Counts rewards only, not plus elements, so it stays aligned with _rewards.
                rewardIndex++;
            }

            // Rebuilt once, after all children have been added.
            _rewardsLayourGroup.RebuildLayout();
        }
    }

    #endregion
}
