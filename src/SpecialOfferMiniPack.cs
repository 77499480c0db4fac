/*
 * Smaller offer variant built from JSON. Only the Store currency type yields an instance, a
 * StoreSpecialOfferMiniPack; every other type yields null. InitByJSON fills the currency, rewards
 * and percent. It stamps the offer version passed in by the caller rather than reading one from
 * the JSON. Subclasses supply Use and IsSoldOut, and may override IsInitialized, which is true by
 * default.
 */
using SimpleJSON;

public abstract class SpecialOfferMiniPack {
    public static SpecialOfferMiniPack CreateSpecialOfferByJSON(JSONNode json, int offerVersion) {
        CurrencyType currencyType = CurrencyTypeExtensions.GetCurrencyType((string)json["type"]);
        if (currencyType == CurrencyType.Store) {
            SpecialOfferMiniPack specialOffer = new StoreSpecialOfferMiniPack();
            specialOffer.InitByJSON(json, offerVersion);
            return specialOffer;
        }
        return null;
    }

    public CurrencyType CurrencyType { get; set; }

    public RewardsList RewardsList { get; set; }

    public int Percent { get; set; }

    public int OfferVersion { get; set; }

    public abstract void Use();

    public abstract bool IsSoldOut();

    public virtual bool IsInitialized() {
        return true;
    }

    public virtual string GetLocalizedOldPriceText() {
        return "old";
    }

    public virtual string GetLocalizedNewPriceText() {
        return "new";
    }

    public virtual string GetPercentText() {
        return string.Format("{0}%", Percent);
    }

    protected virtual void InitByJSON(JSONNode json, int offerVersion) {
        CurrencyType = CurrencyTypeExtensions.GetCurrencyType((string)json["type"]);

        RewardsList = new RewardsList(json["rewards"].AsArray);

        // Percent arrives as text here, not as a JSON number. Convert.ToInt32 throws
        // FormatException on text that is not numeric.
        Percent = System.Convert.ToInt32((string)json["percent"]);

        OfferVersion = offerVersion;
    }
}
