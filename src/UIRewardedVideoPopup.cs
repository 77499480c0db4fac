/*
 * Confirmation window for a rewarded ad. It opens only for a non-null ad unit and shows localized
 * text with the unit's coin amount. On Yes it shows that ad at the default location and closes.
 */
using UnityEngine;
using TMPro;

public class UIRewardedVideoPopup : UISimpleWindow {
    private AdUnit _unit;

    [SerializeField]
    private string _textKey;
    [SerializeField]
    private TMP_Text _textElement;

    public void OpenWindow(AdUnit unit)
	{
        _unit = unit;
        if (_unit != null)
        {
            OpenWindow();
            UpdateTextElement();
        }
    }

	public void OnYesButtonClick()
	{
        Debug.Log("123");
        MonoSingleton<GameController>.Instance.Ads.ShowAd(_unit, AdLocation.Default);
        CloseWindow();
    }

    private void UpdateTextElement()
    {
        string str = Language.Get(_textKey, "Common");
        Debug.Log(str);
        _textElement.text = string.Format(Language.Get(_textKey, "Common"), _unit.GetCoinsAmount());
    }
}
