/*
 * Mail popup that also places one reward item per booster reward under the slot configured for
 * that booster type. Items from the previous mail are destroyed before new ones are built, and
 * rewards that are not booster rewards get no item here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBoosterRewardPopup : UIBaseMailPopup
{
    [Serializable]
    public class BoosterPlacement
    {
        public BoosterType boosterType;
        public RectTransform parent;
    }

    [SerializeField]
    private BoosterPlacement[] _boosterPlacements;

    private List<UIRewardItem> _rewardItems = new List<UIRewardItem>();

    protected override void SetMail(Mail mail)
    {
        base.SetMail(mail);

        // Old items are destroyed so that reopening with another mail does not stack rewards.
        foreach (var item in _rewardItems)
        {
            Destroy(item.gameObject);
        }

        _rewardItems.Clear();

        foreach (var reward in mail.Rewards)
        {
            var boosterReward = reward as BoosterMailReward;

            if (boosterReward != null)
            {
                var rewardGO = ResourceManager.GetResource<GameObject>("RewardPrefabs", reward.GetUIPrefabName());
                var rewardItem = Instantiate(rewardGO).GetComponent<UIRewardItem>();
                rewardItem.SetReward(reward);
                rewardItem.transform.SetParent(GetBoosterPlacement(boosterReward.Type), false);
                _rewardItems.Add(rewardItem);
            }
        }
    }


    /// <summary>
    /// Returns the first placement whose type matches, or null if no placement is configured for
    /// the type.
    /// </summary>
    private Transform GetBoosterPlacement(BoosterType boosterType)
    {
        for (int i = 0; i < _boosterPlacements.Length; i++)
        {
            if (_boosterPlacements[i].boosterType == boosterType)
            {
                return _boosterPlacements[i].parent;
            }
        }

        return null;
    }
}
