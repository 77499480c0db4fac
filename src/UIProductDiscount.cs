/*
 * Shows a special offer as a percent-off badge, so Percent 30 gives "-30%", alongside its
 * localized old and new price texts.
 */
using TMPro;
using UnityEngine;

public class UIProductDiscount : MonoBehaviour
{
    [SerializeField]
    private TMP_Text _discountTextElement;

    [SerializeField]
    private TMP_Text _oldPriceTextElement;

    [SerializeField]
    private TMP_Text _newPriceTextElement;

    public void SetDiscount(SpecialOffer specialOffer)
    {
        _discountTextElement.text = $"-{specialOffer.Percent}%";
        _oldPriceTextElement.text = specialOffer.GetLocalizedOldPriceText();
        _newPriceTextElement.text = specialOffer.GetLocalizedNewPriceText();
    }
}
