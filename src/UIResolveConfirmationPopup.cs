/*
 * A confirmation popup for one save. SetData formats the localized templates named by
 * _levelTextKey and _coinsTextKey with the save's level and coins.
 */
using UnityEngine;
using TMPro;

public class UIResolveConfirmationPopup : UISimplePopupWindow
{
    [SerializeField] private string _levelTextKey;
    [SerializeField] private string _coinsTextKey;
    [SerializeField] private TMP_Text _levelTextElement;
    [SerializeField] private TMP_Text _coinsTextElement;

    public void SetData(SavesMainData md)
    {
        _levelTextElement.text = string.Format(Language.Get(_levelTextKey, "Predefined"), md.level);
        _coinsTextElement.text = string.Format(Language.Get(_coinsTextKey, "Predefined"), md.coins);
    }
}
