using UnityEngine;

/// <summary>
/// Holds the sale icon of the special offer currently advertised in the game window; the icon
/// prefab comes from the offer's SpecialOfferSO.
/// </summary>
public class UISaleNotificationContainer : MonoBehaviour
{
    private UISaleNotificationElement _element;

    public void ShowNotification(SpecialOffer specialOffer)
    {
        // The icon of the same offer is reused; another offer replaces it.
        if (_element != null && _element.Origin != specialOffer)
        {
            Destroy(_element.gameObject);
            _element = null;
        }

        if (_element == null)
        {
            SpecialOfferSO offerSO = MonoSingleton<GameController>.Instance.SpecialOffers.GetSpecialOfferSO(specialOffer);
            _element = Instantiate(offerSO.GetNotificationElementPrefab().gameObject).GetComponent<UISaleNotificationElement>();
            AssetReferenceUtils.LoadAssets(_element.gameObject);
            _element.transform.SetParent(transform, false);
            _element.Origin = specialOffer;
        }

        _element.gameObject.SetActive(true);
        gameObject.SetActive(true);
    }

    public void HideNotification()
    {
        if (_element != null)
        {
            Destroy(_element.gameObject);
            _element = null;
        }
    }
}
