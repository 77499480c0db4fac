/*
 * Purchase popup for a booster: SetData resets the amount to 3, swaps in the booster's icon and
 * stores the unit price. The plus and minus buttons adjust the amount, and Buy closes with that
 * amount in CustomData.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIBuyBoosterWindow : UIPopupWindow
{
	public RectTransform BoosterContainer;
	public TMP_Text CoinsCount;
	[SerializeField]
	private TMP_Text _counterTextElement;

	private BoosterType _currBooster;
	private int _currentAmount;
	private int _coinsPerBooster;
	private int TotalPrice
	{
		get {
			return _currentAmount * _coinsPerBooster;
		}
	}
	public UIPopupWindow SetData(BoosterType boosterType, int coins)
	{
		_currBooster = boosterType;
		_currentAmount = 3;
		_coinsPerBooster = coins;
		foreach (Transform t in BoosterContainer) {
			Destroy(t.gameObject);
		}
		var bt = Instantiate(ResourceManager.GetResource<RectTransform>("UI/Match3/Boosters/" + _currBooster.ToString(), string.Empty));
		bt.SetParent(BoosterContainer, false);
		UpdateTexts();
		return this;
	}
	public void AddBooster()
	{
		// The amount stays within 1 to 99, so at 99 a further add leaves it at 99. TotalPrice is
		// amount times unit price, so 3 at 50 coins shows 150.
		_currentAmount = Mathf.Clamp(_currentAmount + 1, 1, 99);
		UpdateTexts();
	}
	public void SubstractBooster()
	{
		_currentAmount = Mathf.Clamp(_currentAmount - 1, 1, 99);
		UpdateTexts();
	}
	public void ButtonBuyAction()
	{
		CloseWindow(new PopupCallbackParameters {CallbackType = PopupCallbackType.Accepted, CustomData = _currentAmount});
	}
	public void ButtonCloseAction()
	{
		CloseWindow(new PopupCallbackParameters {CallbackType = PopupCallbackType.Denied});
	}
	void UpdateTexts()
	{
		CoinsCount.text = TotalPrice.ToString();
		_counterTextElement.text = _currentAmount.ToString();
	}
}
