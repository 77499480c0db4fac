/*
 * Offer segment for players who have never paid. IsActive fails for any depositor. Otherwise it
 * requires the days value from IAP history to lie within the regmin to regmax bounds read from
 * JSON.
 */
using SimpleJSON;

public class NonDepositorSegment : OfferSegment {
    public NonDepositorSegment() {
    }

    public override bool IsDepositor {
        get { return false; }
    }

    public int RegTimeMin { get; set; }

    public int RegTimeMax { get; set; }

    public override bool IsActive() {
        if (IAPHistory.IsDepositor()) {
            return false;
        }

        if (!CheckRegDays()) {
            return false;
        }

        return true;
    }

    public override void InitByJSON(JSONNode json) {
        base.InitByJSON(json);

        RegTimeMin = json["regmin"].AsInt;
        RegTimeMax = json["regmax"].AsInt;
    }

    private bool CheckRegDays() {
        // The registration bounds are compared against GetDaysWithoutPurchase, with both ends
        // inclusive. With regmin 0 and regmax 2, days 0, 1 and 2 pass.
        int daysWithoutPurchase = IAPHistory.GetDaysWithoutPurchase();
        return daysWithoutPurchase >= RegTimeMin && daysWithoutPurchase <= RegTimeMax;
    }
}
