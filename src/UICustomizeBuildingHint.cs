/*
 * Tooltip for a building skin tile: placed horizontally over the tile, titled with the localized
 * skin name and showing a purchased marker, a formatted price, or neither. When customization is
 * free the hint is not shown at all.
 */
using TMPro;
using UnityEngine;

public class UICustomizeBuildingHint : MonoBehaviour {
    public TMP_Text titleTextElement;
    public TMP_Text priceTextElement;
    public GameObject goAlreadyPurchased;
    public GameObject goPrice;

    public void ShowHint(UICustomizeBuildingElement customizeBuildingElement, bool freeCustomization)
    {
        if (freeCustomization)
        {
            return;
        }

        gameObject.SetActive(true);
        // Only x follows the tile; y keeps the hint's height and z becomes zero.
        transform.position = new Vector3(customizeBuildingElement.transform.position.x,transform.position.y);
        var skinOption = customizeBuildingElement.SkinOption;
        // Skin names are keyed as BuildingId.Name in the Buildings table.
        var skinName = Language.Get($"{skinOption.BuildingId}.{skinOption.Name}", "Buildings");
        titleTextElement.text = skinName;

        if (freeCustomization)
        {
            goAlreadyPurchased.SetActive(false);
            goPrice.SetActive(false);
            return;
        }

        if (skinOption.Purchased)
        {
            goAlreadyPurchased.SetActive(true);
            goPrice.SetActive(false);
        }
        else if (skinOption.NotPurchasable)
        {
            // Options neither owned nor purchasable show only the title.
            goAlreadyPurchased.SetActive(false);
            goPrice.SetActive(false);
        }
        else
        {
            var priceText = string.Format(Language.Get("Custmoization.PriceFmt", "Common"),
                skinOption.Price);
            priceTextElement.text = priceText;
            goAlreadyPurchased.SetActive(false);
            goPrice.SetActive(true);
        }
    }

    public void HideHint()
    {
        gameObject.SetActive(false);
    }
}
