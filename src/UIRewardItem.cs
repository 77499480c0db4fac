/*
 * Shows a reward's UI text in one label and hides the label when the text is null or empty. Both
 * overloads behave the same for mail and base rewards.
 */
using TMPro;
using UnityEngine;

public class UIRewardItem : MonoBehaviour
{
	public TMP_Text textElement;

	public void SetReward(MailRewardBase reward)
	{
		string uiText = reward.GetUIText();
		if (!string.IsNullOrEmpty(uiText))
		{
			textElement.gameObject.SetActive(value: true);
			textElement.text = uiText;
		}
		else
		{
			textElement.gameObject.SetActive(value: false);
		}
	}

	public void SetReward(BaseReward reward)
	{
		string uiText = reward.GetUIText();
		if (!string.IsNullOrEmpty(uiText))
		{
			textElement.gameObject.SetActive(value: true);
			textElement.text = uiText;
		}
		else
		{
			textElement.gameObject.SetActive(value: false);
		}
	}
}
