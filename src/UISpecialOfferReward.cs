/*
 * Shows a reward amount by formatting fmtRewardAmount with it. When _hideCounterForSingle is set,
 * an amount of 1 or less hides the counter element.
 */
using TMPro;
using UnityEngine;

public class UISpecialOfferReward : MonoBehaviour
{
    [SerializeField]
    private GameObject _rewardAmountElement;

    [SerializeField]
    private TMP_Text _rewardTextElement;

    [SerializeField]
    private string fmtRewardAmount;

    [SerializeField]
    private bool _hideCounterForSingle;

    public void SetAmount(int amount)
    {
        if ( _rewardAmountElement != null )
			_rewardAmountElement.SetActive(!_hideCounterForSingle || amount > 1);
        this._rewardTextElement.text = string.Format(fmtRewardAmount, amount);
    }
}
