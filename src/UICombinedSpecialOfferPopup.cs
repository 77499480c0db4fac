/*
 * Combined-offer window that builds one child element per mini pack of the offer, each at the
 * placement position with the same index. The previous children are destroyed first, so reopening
 * rebuilds them from the current offer.
 */
using UnityEngine;

public class UICombinedSpecialOfferPopup : UIBaseSpecialOfferPopup
{
    [SerializeField]
    private UIElementPlacement _childOffersPlacement;

    private UISpecialOfferElement[] _elements = new UISpecialOfferElement[0];

    public override void OpenWindow(SpecialOffer specialOffer, SpecialOfferSO specialOfferSO)
    {
        base.OpenWindow(specialOffer, specialOfferSO);

        UpdateChildElements();
    }

    public void UpdateChildElements()
    {
        if (_childOffersPlacement != null)
        {
            for (int i = 0; i < _elements.Length; i++)
            {
                // DestroyImmediate removes the old children before the new ones are instantiated
                // at the same positions.
                DestroyImmediate(_elements[i].gameObject);
            }

            var combinedOffer = _specialOffer as CombinedSpecialOffer;
            var combinedOfferSO = _specialOfferSO as CombinedSpecialOfferSO;
            int count = combinedOffer.miniPacks.Length;

            _elements = new UISpecialOfferElement[count];

            for (int i = 0; i < _elements.Length; i++)
            {
                var mp = combinedOffer.miniPacks[i];
                GameObject go = combinedOfferSO.GetMiniPackElementPrefab().gameObject;
                // Child i goes under positions[i], so the placement needs at least as many
                // positions as the offer has mini packs.
                _elements[i] = (Instantiate(go, _childOffersPlacement.positions[i], false) as GameObject).GetComponent<UISpecialOfferElement>();
                AssetReferenceUtils.LoadAssets(_elements[i].gameObject);
                _elements[i].SetParentPopup(this);
                UpdateElement(_elements[i], combinedOffer.miniPacks[i]);
            }
        }
    }

    private void UpdateElement(UISpecialOfferElement element, SpecialOfferMiniPack mp)
    {
        element.SetMiniPack(_specialOffer, mp);
    }
}
