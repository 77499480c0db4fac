namespace Assets.Scripts.Core
{
    /// <summary>
    /// An item of the player's shop in the magic box, made from an entry of the UIShopData asset;
    /// its lock state comes from the save.
    /// </summary>
    public class ShopElement : BaseLockedObject
    {
        public string elementName;
        public string questToStartId;
        public string shopElementType;
        public int costCoins;
        public int costKeys;
        public int match3Condition;
        public string buildingCondition;
        public string questCondition;
    }
}
