/*
 * Shows a special offer's discount percent, left blank when it is 0 or less. Clicking the icon
 * hides this element and opens the offer.
 */
using TMPro;
using UnityEngine;

public class UISaleNotificationElement : UIObject<SpecialOffer>
{
	[SerializeField]
	private TMP_Text _percentTextElement;

	protected override void OnOriginSet()
	{
		base.OnOriginSet();
		if (_percentTextElement != null)
		{
			_percentTextElement.text = ((Origin.Percent > 0) ? Origin.GetPercentText() : string.Empty);
		}
	}

	public void UpdateElement()
	{
	}

	public void OnIconClick()
	{
		base.gameObject.SetActive(value: false);
		MonoSingleton<GameController>.Instance.SpecialOffers.ShowSpecialOffer(Origin);
	}
}
