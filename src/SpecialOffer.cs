/*
 * Describes a special offer loaded from JSON. CreateSpecialOfferByJSON maps the type field to a
 * currency type and builds the matching subclass. InitByJSON then reads the rewards, targeting and
 * timing fields. IsAvailableOnLocation chains checks on location flags, match-3 level, money
 * spent, days without purchase, a prerequisite product and expiry, and returns false at the first
 * failure. Expiry is a stored flag that is recomputed only at load and in CheckExpiredNow, using
 * times in seconds from DateTimeUtils.
 */
using System;
using Assets.Scripts.Core;
using SimpleJSON;

public abstract class SpecialOffer {
    public static SpecialOffer CreateSpecialOfferByJSON(JSONNode json) {
        CurrencyType currencyType = CurrencyTypeExtensions.GetCurrencyType((string)json["type"]);

        if (currencyType == CurrencyType.Store) {
            // A store offer with at least one entry under segments becomes an advanced store
            // offer; otherwise it becomes a plain store offer.
            SpecialOffer specialOffer = json["segments"].Count > 0
                ? (SpecialOffer)new AdvancedStoreSpecialOffer()
                : new StoreSpecialOffer();

            specialOffer.InitByJSON(json);
            return specialOffer;
        }
        if (currencyType == CurrencyType.GameMoney) {
            SpecialOffer specialOffer = new GameSpecialOffer();
            specialOffer.InitByJSON(json);
            return specialOffer;
        }
        if (currencyType == CurrencyType.Group) {
            SpecialOffer specialOffer = new CombinedSpecialOffer();
            specialOffer.InitByJSON(json);
            return specialOffer;
        }

        // Any other currency type yields null, so callers must handle a missing offer.
        return null;
    }

    public string Id { get; private set; }

    public CurrencyType CurrencyType { get; private set; }

    public RewardsList RewardsList { get; private set; }

    public string AssetName { get; private set; }

    public SpecialOfferLocation LocationFlags { get; private set; }

    public int Percent { get; private set; }

    public int MinLevel { get; private set; }

    public bool OneTimePurchase { get; private set; }

    public int DaysWithoutPurchase { get; private set; }

    public int DaysWithoutPurchaseFromLaunch { get; private set; }

    public float WastedMoney { get; private set; }

    public int MinWastedMoney { get; private set; }

    public int MaxWastedMoney { get; private set; }

    public string PurchasedOffer { get; private set; }

    public int Priority { get; private set; }

    public int LastRecoveryTime { get; private set; }

    public int OfferVersion { get; private set; }

    public int StartTime { get; private set; }

    public int EndTime { get; private set; }

    public bool Expired { get; private set; }

    public abstract void Use();

    public virtual string GetLocalizedOldPriceText() {
        return "old";
    }

    public virtual string GetLocalizedNewPriceText() {
        return "new";
    }

    public virtual string GetPercentText() {
        return string.Format("{0}%", Percent);
    }

    public virtual bool IsAvailableOnLocation(SpecialOfferLocation location) {
        // LocationFlags is tested as a bit set, so the check passes if any bit of the requested
        // location is also set on the offer.
        if ((LocationFlags & location) == 0) {
            return false;
        }

        if (MonoSingleton<GameController>.Instance.GetMatch3Level() < MinLevel) {
            return false;
        }

        if (!CheckWastedMoney()) {
            return false;
        }

        if (!CheckDays()) {
            return false;
        }

        if (!CheckPurchasedOffer()) {
            return false;
        }

        // Expired is read as stored; only InitByJSON and CheckExpiredNow change it.
        if (Expired) {
            return false;
        }

        return true;
    }

    public bool IsTimedOffer() {
        // An EndTime of 0, which is what an unparsable or missing end leaves, means the offer has
        // no end.
        return EndTime > 0;
    }

    public int GetSecondsLeft() {
        // The result turns negative once the end time has passed.
        return EndTime - DateTimeUtils.GetCurrentTime();
    }

    public bool CheckExpiredNow() {
        // Returns true only on the call that flips the flag. For example, the first call after
        // EndTime returns true, and every later call returns false because Expired is already set.
        if (Expired) return false;

        RecalculateExpired();
        return Expired;
    }

    private bool CheckWastedMoney() {
        // A zero limit disables that bound. Spending is compared after rounding up, so with limits
        // 5 to 20, a spend of 4.2 counts as 5 and passes.
        if (MinWastedMoney > 0 &&
            MonoSingleton<StorageController>.Instance.IAPHistory.GetTotalMoneySpentCeil() < MinWastedMoney
        ) {
            return false;
        }

        if (MaxWastedMoney > 0 &&
            MonoSingleton<StorageController>.Instance.IAPHistory.GetTotalMoneySpentCeil() > MaxWastedMoney
        ) {
            return false;
        }

        return true;
    }

    private bool CheckDays() {
        int daysWithoutPurchase = MonoSingleton<StorageController>.Instance.IAPHistory.GetDaysWithoutPurchase();

        // The mdwp threshold applies to everyone, including players who have never paid.
        if (daysWithoutPurchase < DaysWithoutPurchase) {
            return false;
        }

        // A positive dwpfl limits the offer to non-depositors and adds a second minimum on the
        // same days count. With mdwp 2 and dwpfl 5, a non-depositor needs at least 5 days.
        if (DaysWithoutPurchaseFromLaunch > 0) {
            if (MonoSingleton<StorageController>.Instance.IAPHistory.IsDepositor()) {
                return false;
            }

            if (daysWithoutPurchase < DaysWithoutPurchaseFromLaunch) {
                return false;
            }
        }

        return true;
    }

    private bool CheckPurchasedOffer() {
        // Without a prerequisite product, this check always passes.
        if (string.IsNullOrEmpty(PurchasedOffer)) {
            return true;
        }

        IAPProduct product = MonoSingleton<IapController>.Instance.ProductsStorage.GetItemByProductKey(PurchasedOffer);
        // The product key is looked up in the IAP product storage, and the offer shows only once
        // that product has been bought.
        return MonoSingleton<StorageController>.Instance.IAPHistory.IsProductPurchased(product);
    }

    private void RecalculateExpired() {
        // An offer is expired only when it has an end time and the current time has reached it.
        // With EndTime 100, a current time of 100 counts as expired.
        Expired = EndTime > 0 && DateTimeUtils.GetCurrentTime() >= EndTime;
    }

    protected virtual void InitByJSON(JSONNode json) {
        Id = (string)json["id"];

        CurrencyType = CurrencyTypeExtensions.GetCurrencyType((string)json["type"]);

        RewardsList = new RewardsList(json["rewards"].AsArray);

        AssetName = (string)json["asset"];

        // Parsing is case-insensitive, and Enum.Parse throws on a location name it does not know.
        LocationFlags = (SpecialOfferLocation)Enum.Parse(typeof(SpecialOfferLocation), (string)json["location"], true);

        Percent = json["percent"].AsInt;
        MinLevel = json["lvl"].AsInt;
        // Only the exact text one-time marks a one-time purchase.
        OneTimePurchase = "one-time".Equals((string)json["purchase"]);
        DaysWithoutPurchase = json["mdwp"].AsInt;
        DaysWithoutPurchaseFromLaunch = json["dwpfl"].AsInt;
        OfferVersion = json["reset"].AsInt;
        WastedMoney = json["wastedMoney"].AsFloat;
        // The same wastedMoney key fills both WastedMoney as a float and MinWastedMoney as an int.
        // The availability check uses only the int value.
        MinWastedMoney = json["wastedMoney"].AsInt;
        MaxWastedMoney = json["wastedMoneyTo"].AsInt;
        PurchasedOffer = (string)json["purchasedOffer"];
        Priority = json["priority"].AsInt;

        long temp;
        if (long.TryParse((string)json["start"], out temp)) {
            // Start and end arrive in milliseconds and are stored in seconds, so 5000 becomes 5.
            // Text that cannot be parsed leaves the field at 0.
            StartTime = (int)(temp / 1000);
        }

        if (long.TryParse((string)json["end"], out temp)) {
            EndTime = (int)(temp / 1000);
        }

        // Expiry is set at load, so an offer whose end has already passed starts out expired.
        RecalculateExpired();
    }
}
