/*
 * Offer segment for players who have paid before. IsActive first requires IAP history to report a
 * depositor. It then checks three windows in turn and stops at the first one that fails: days
 * since the last purchase, last deposit value and maximum deposit value. The limits of each window
 * come from short JSON keys, read after the base id.
 */
using SimpleJSON;

public class DepositorSegment : OfferSegment {
    public DepositorSegment() {
    }

    public override bool IsDepositor {
        get { return true; }
    }

    public int LastDepositTimeMin { get; set; }

    public int LastDepositTimeMax { get; set; }

    public float LastDepositValueMin { get; set; }

    public float LastDepositValueMax { get; set; }

    public float MaxDepositValueMin { get; set; }

    public float MaxDepositValueMax { get; set; }

    public override bool IsActive() {
        if (!IAPHistory.IsDepositor()) {
            return false;
        }

        if (!CheckLastDepositTime()) {
            return false;
        }

        if (!CheckLastDepositValue()) {
            return false;
        }

        if (!CheckMaxDepositValue()) {
            return false;
        }

        return true;
    }

    public override void InitByJSON(JSONNode json) {
        base.InitByJSON(json);

        LastDepositTimeMin = json["ldtmin"].AsInt;
        LastDepositTimeMax = json["ldtmax"].AsInt;
        LastDepositValueMin = json["ldvmin"].AsFloat;
        LastDepositValueMax = json["ldvmax"].AsFloat;
        MaxDepositValueMin = json["mdvmin"].AsFloat;
        MaxDepositValueMax = json["mdvmax"].AsFloat;
    }

    private bool CheckLastDepositTime() {
        int daysWithoutPurchase = IAPHistory.GetDaysWithoutPurchase();
        // Both ends are inclusive. With ldtmin 3 and ldtmax 7, days 3 through 7 pass.
        return daysWithoutPurchase >= LastDepositTimeMin && daysWithoutPurchase <= LastDepositTimeMax;
    }

    private bool CheckLastDepositValue() {
        float value = IAPHistory.LastDepositValue;

        // A zero value is counted as 0.99 before the range test. The minimum is inclusive and the
        // maximum exclusive. With ldvmin 0.5 and ldvmax 1, a value of 0 becomes 0.99 and passes,
        // while a value of exactly 1 fails.
        if (value == 0f) {
            value = 0.99f;
        }

        return value >= LastDepositValueMin && value < LastDepositValueMax;
    }

    private bool CheckMaxDepositValue() {
        float value = IAPHistory.MaxDepositValue;

        // Same substitution and half-open range as the last-deposit check, using the mdvmin and
        // mdvmax bounds.
        if (value == 0f) {
            value = 0.99f;
        }

        return value >= MaxDepositValueMin && value < MaxDepositValueMax;
    }
}
