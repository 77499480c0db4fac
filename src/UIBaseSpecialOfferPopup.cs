/*
 * Base for special-offer windows. Opening and closing each report a window state change to the
 * special offers controller, and the buy button closes the window before using the offer.
 * OpenWindow(offer, SO) opens the window first, then stores the offer and its SO, then refreshes
 * the texts, so UpdateElements overrides can read both fields.
 */
using UnityEngine;


public abstract class UIBaseSpecialOfferPopup : UISimpleWindow
{
    [SerializeField] private TMPro.TMP_Text _titleTextElement;
    [SerializeField] private TMPro.TMP_Text _descriptionTextElement;

    protected SpecialOffer _specialOffer;
    protected SpecialOfferSO _specialOfferSO;

    #region Windows

    public override void OpenWindow()
    {
        base.OpenWindow();

        GameController.Instance.SpecialOffers.ReportSpecialOfferWindowStateChange(true);
    }

    public override void CloseWindow()
    {
        base.CloseWindow();
        GameController.Instance.SpecialOffers.ReportSpecialOfferWindowStateChange(false);
    }

    #endregion

    #region OnClickButton

    public void OnBuyButtonClick()
    {
        CloseWindow();

        _specialOffer.Use();
    }

    #endregion

    public virtual void OpenWindow(SpecialOffer specialOffer, SpecialOfferSO specialOfferSO)
    {
        // The parameterless open runs before the fields are assigned, so an override of it still
        // sees the previous offer.
        OpenWindow();

        _specialOffer = specialOffer;
        _specialOfferSO = specialOfferSO;

        UpdateElements();
    }

    public virtual void UpdateElements()
    {
        _titleTextElement.text          = _specialOfferSO.GetLocalizedTitleText();
        _descriptionTextElement.text    = _specialOfferSO.GetLocalizedDescriptionText();
    }
}
