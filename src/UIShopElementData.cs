using System;

/// <summary>
/// One shop item as set up in the UIShopData asset: its price and the match-3 level, building and
/// quest it needs.
/// </summary>
[Serializable]
public class UIShopElementData
{
    public string id;
    public string elementName;
    public string questToStartId;
    public string shopElementType;
    public int costCoins;
    public int costKeys;
    public int match3Condition;
    public string buildingCondition;
    public string questCondition;
}
