/*
 * Reward popup that switches between coins, lives and Facebook layouts, each with a localized
 * title and a message formatted with the given count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIRewardWindow : UIPopupWindow
{
	public TextMeshProUGUI titleText;
	public TextMeshProUGUI rewardText;
	public Image catImg;
	public GameObject facebookSet;
	public GameObject coinsAddedSet;
	public GameObject lifeSet;

	public void ChangeRewardPopUp(UIRewardType rewardType, int coinCount, int lifesCount)
	{
		// Refresh first hides every set and clears both texts, so only the chosen type's objects
		// end up shown.
		Refresh();

		titleText.text = Language.Get("RewardTitleText", "Common");

		// A reward type outside these three cases leaves every set hidden and shows only the
		// title.
		switch (rewardType)
		{
			case UIRewardType.Coins:
				// coinCount fills the localized template; lifesCount isn't used in this case.
				rewardText.text = string.Format(Language.Get("RewardText.Coins", "Common"), coinCount);
				catImg.gameObject.SetActive(true);
				coinsAddedSet.SetActive(true);
				break;
			case UIRewardType.Lifes:
				// The lives layout doesn't turn the cat image on.
				rewardText.text = string.Format(Language.Get("RewardText.Lifes", "Common"), lifesCount);
				lifeSet.SetActive(true);
				break;
			case UIRewardType.Facebook:
				// The Facebook message is also formatted with coinCount.
				rewardText.text = string.Format(Language.Get("RewardText.Facebook", "Common"), coinCount);
				catImg.gameObject.SetActive(true);
				facebookSet.SetActive(true);
				break;
		}
    }

	private void Refresh()
	{
		catImg.gameObject.SetActive(false);
		lifeSet.SetActive(false);
		facebookSet.SetActive(false);
		coinsAddedSet.SetActive(false);

		titleText.text = string.Empty;
		rewardText.text = string.Empty;
	}
}
