using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shop items of the magic box, an asset of the settings bundle.
/// </summary>
public class UIShopData : ScriptableObject
{
    public List<UIShopElementData> elements = new List<UIShopElementData>();
}
