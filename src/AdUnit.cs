/*
 * Describes one ad placement read from JSON and decides whether it may be shown at a given
 * location. CreateAdUnitByJSON fills in purchase-history bounds, daily caps, rewards and location
 * flags. IsAvailable then checks, in order, the location flag, days without purchase, money spent
 * and the daily view cap for that location. View counts come from StorageController's AdsHistory,
 * and ReceiveRewardOnLocation grants the reward that belongs to the location. A bound or cap of
 * zero turns that check off.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Assets.Scripts.Core;

public class AdUnit
{
    public string Id { get; private set; }

    public int DaysWithoutPurchaseMin { get; private set; }
    public int DaysWithoutPurchaseMax { get; private set; }

    public int WastedMoneyMin { get; private set; }
    public int WastedMoneyMax { get; private set; }

    public int LivesRequestsMin { get; private set; }
    public int LivesRequestsMax { get; private set; }

    public AdLocation LocationFlags { get; private set; }

    public BaseReward AlwaysReward { get; private set; }
    public int AlwaysCap { get; private set; }

    public BaseReward NoLivesReward { get; private set; }
    public int NoLivesCap { get; private set; }

    /// <summary>
    /// Views shown today at the Default location, compared with AlwaysCap in CheckCap.
    /// </summary>
    public int AlwaysViews
    {
        get { return StorageController.Instance.AdsHistory.GetDayViews(AdLocation.Default); }
    }

    public int NoLivesViews
    {
        get { return StorageController.Instance.AdsHistory.GetDayViews(AdLocation.NoLives); }
    }

    public static AdUnit CreateAdUnitByJSON(JSONNode json)
    {
        // Each Min/Max pair bounds one purchase-history check; a value of 0 disables that side of
        // the check.
        string id = json["id"];

        AdUnit unit = new AdUnit();
        unit.Id = id;

        unit.DaysWithoutPurchaseMin = json["dwpMin"].AsInt;
        unit.DaysWithoutPurchaseMax = json["dwpMax"].AsInt;

        unit.WastedMoneyMin = json["wastedMin"].AsInt;
        unit.WastedMoneyMax = json["wastedMax"].AsInt;

        unit.LivesRequestsMin = json["lrMin"].AsInt;
        unit.LivesRequestsMax = json["lrMax"].AsInt;

        // The presence of a block enables its location (the "always" block only with a recognised
        // reward); only the "always" block carries a configurable reward.
        if (json["always"] != null)
        {
            if (unit.AddRewardByJSON(json["always"]["reward"]))
                unit.LocationFlags |= AdLocation.Default;
            unit.AlwaysCap = json["always"]["cap"].AsInt;
        }

        if (json["lives"] != null)
        {
            unit.LocationFlags |= AdLocation.NoLives;
            // The NoLives reward is fixed at a one-life refill and is not read from JSON.
            unit.NoLivesReward = new OneLiveRefillReward(1); ;
            unit.NoLivesCap = json["lives"]["cap"].AsInt;
        }

        return unit;
    }

    public bool IsAvailable(AdLocation location)
    {
        // This is a bitwise test, so a location made of several flags passes if any of them is
        // enabled. For example, a unit with only Default set, asked about NoLives, gives 0 and
        // returns false.
        if ((LocationFlags & location) == 0)
            return false;

        if (!CheckDaysWithoutPurchase())
            return false;
        if (!CheckWastedMoney())
            return false;

        if (!CheckCap(location))
            return false;

        return true;
    }

    /// <summary>
    /// Returns 0 when the Default reward is missing or is not a coins reward.
    /// </summary>
    public int GetCoinsAmount()
    {
        CoinsReward coinsReward = AlwaysReward as CoinsReward;
        return coinsReward != null ? coinsReward.GetAmount() : 0;
    }

    /// <summary>
    /// Locations other than Default and NoLives grant nothing.
    /// </summary>
    public void ReceiveRewardOnLocation(AdLocation location)
    {
        switch (location)
        {
            case AdLocation.Default:
                AlwaysReward.ReceiveReward();
                break;

            case AdLocation.NoLives:
                NoLivesReward.ReceiveReward();
                break;
        }
    }

    /// <summary>
    /// Each type reads its value from the key of the same name, except customization, which reads
    /// "object" and "customization". An unknown type leaves AlwaysReward unset, so this returns
    /// false and the Default flag stays off.
    /// </summary>
    private bool AddRewardByJSON(JSONNode json)
    {
        string type = json["type"];
        switch (type)
        {
            case "dress":
                AlwaysReward = new DressReward(json["dress"]);
                break;

            case "animal":
                AlwaysReward = new AnimalReward(json["animal"]);
                break;

            case "coins":
                AlwaysReward = new CoinsReward(json["coins"].AsInt);
                break;

            case "boosts":
                AlwaysReward = new BoostsPackReward(ParseBoosterRewards(json["boosts"]));
                break;

            case "map":
                AlwaysReward = new BuildingReward(json["map"]);
                break;

            case "fy":
                AlwaysReward = new FYCurrencyReward(json["fy"].AsInt);
                break;

			case "customization":
				AlwaysReward = new CustomizationReward(json["object"],json["customization"]);
				break;
        }

        return AlwaysReward != null;
    }

    /// <summary>
    /// Entries are kept in JSON order, and entries with unrecognised ids are skipped.
    /// </summary>
    private List<BoosterReward> ParseBoosterRewards(JSONNode json)
    {
        var rewards = new List<BoosterReward>();

        for (int i = 0; i < json.Count; i++)
        {
            int amount = json[i]["amount"].AsInt;

            switch ((string)json[i]["id"])
            {
                case "lightning":
                    rewards.Add(new BoosterReward(BoosterType.Lightning, amount));
                    break;

                case "hammer":
                    rewards.Add(new BoosterReward(BoosterType.Hammer, amount));
                    break;

                case "twobombs":
                    rewards.Add(new BoosterReward(BoosterType.TwoBombs, amount));
                    break;

                case "dynamiteandlightning":
                    rewards.Add(new BoosterReward(BoosterType.DynamiteAndLightning, amount));
                    break;
            }
        }

        return rewards;
    }

    private bool CheckDaysWithoutPurchase()
    {
        int h = StorageController.Instance.IAPHistory.GetDaysWithoutPurchase();

        // Both bounds are inclusive here. With Min 3 and Max 7, a count of 2 days fails, 3 through
        // 7 pass, and 8 fails.
        if (DaysWithoutPurchaseMin > 0 && StorageController.Instance.IAPHistory.GetDaysWithoutPurchase() < DaysWithoutPurchaseMin)
            return false;
        if (DaysWithoutPurchaseMax > 0 && StorageController.Instance.IAPHistory.GetDaysWithoutPurchase() > DaysWithoutPurchaseMax)
            return false;

        return true;
    }

    private bool CheckWastedMoney()
    {
        // Unlike the days check, the upper bound is exclusive. With Min 5 and Max 20, a rounded-up
        // spend of 19 passes and 20 fails.
        if (WastedMoneyMin > 0 && StorageController.Instance.IAPHistory.GetTotalMoneySpentCeil() < WastedMoneyMin)
            return false;
        if (WastedMoneyMax > 0 && StorageController.Instance.IAPHistory.GetTotalMoneySpentCeil() >= WastedMoneyMax)
            return false;

        return true;
    }

    private bool CheckCap(AdLocation location)
    {
        switch (location)
        {
            case AdLocation.Default:
                // A cap of 0 means no limit. A cap of 3 allows the ad while today's views are 0 to
                // 2 and blocks it at 3.
                return AlwaysCap == 0 || AlwaysCap > AlwaysViews;;

            case AdLocation.NoLives:
                return NoLivesCap == 0 || NoLivesCap > NoLivesViews;;
        }

        // Locations without their own cap are never limited.
        return true;
    }
}
