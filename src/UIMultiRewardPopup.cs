/*
 * Rebuilds a row of reward icons for each mail. The objects from the previous mail are destroyed
 * first. Then one reward prefab is instantiated per reward, with a DayCompletePlus separator
 * between neighbours, all parented under layourGroup, and the layout is rebuilt once at the end.
 * Example: 3 rewards give reward, plus, reward, plus, reward, which is 3 items and 2 separators.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using Assets.Scripts.Core.UI;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiRewardPopup : UIBaseMailPopup
{
    public UIAdvancedLayoutGroup layourGroup;
    /// <summary>
    /// Holds only the objects this class created, so the next SetMail can destroy them.
    /// </summary>
    private List<UIRewardItem> _rewardItems = new List<UIRewardItem>();
    private List<GameObject> _plusItems = new List<GameObject>();

    protected override void SetMail(Mail mail)
    {
        base.SetMail(mail);

        foreach (var item in _rewardItems)
        {
            Destroy(item.gameObject);
        }

        _rewardItems.Clear();

        foreach (var item in _plusItems)
        {
            Destroy(item);
        }

        _plusItems.Clear();

        int count = 0;
        foreach (var reward in mail.Rewards)
        {
            // Skipped for the first reward, so separators appear only between rewards.
            if(count != 0)
            {
                GameObject plusPrefab = ResourceManager.GetResource<GameObject>("RewardPrefabs", "DayCompletePlus");
                GameObject plusObject = GameObject.Instantiate(plusPrefab);
                // Passing false keeps the prefab's local transform under the new parent instead of
                // its world position.
                plusObject.transform.SetParent(layourGroup.transform, false);
                _plusItems.Add(plusObject);
            }

            GameObject rewardPrefab = ResourceManager.GetResource<GameObject>("RewardPrefabs", reward.GetUIPrefabName());
            UIRewardItem rewardObject = GameObject.Instantiate(rewardPrefab).GetComponent<UIRewardItem>();
            rewardObject.SetReward(reward);
            rewardObject.transform.SetParent(layourGroup.transform, false);
            _rewardItems.Add(rewardObject);

            count++;
        }

        layourGroup.RebuildLayout();
    }

}
