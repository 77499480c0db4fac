/*
 * Keeps the player's purchase history: per-product entries keyed by product key, the highest
 * viewed version of each special offer, and running spend totals. AddNewPurchase is the path for a
 * new purchase. WritePurchase merges a record into the per-product entry, and Recalculate
 * refreshes the latest purchase time from those entries. The result is then saved and passed on to
 * ads and analytics. Offer checks compare stored versions against the version asked for, so a
 * newer offer version counts as unseen or unbought.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using System.Linq;

public class IAPHistory
{
    public IAPHistory()
    {
        _firstLaunchUnixTime = DateTimeUtils.GetCurrentTime();
    }

    public float TotalMoneySpent { get; set; }
    public float LastDepositValue { get; set; }
    public float MaxDepositValue { get; set; }
    public int LastPurchaseUnixTime { get; private set; }
    public bool IsBankFUEShowed { get; set; }

    private int _firstLaunchUnixTime;
    public int FirstLaunchUnixTime
    {
        get
        {
            return _firstLaunchUnixTime;
        }
        set
        {
            // Non-positive values are ignored, so the constructor's current time stays unless a
            // real time is set.
            if (value > 0)
            {
                _firstLaunchUnixTime = value;
            }
        }
    }

    private Dictionary<string, IAPHistoryItem> _items = new Dictionary<string, IAPHistoryItem>();
    private Dictionary<string, IAPHistoryViewedOffer> _viewedOffers = new Dictionary<string, IAPHistoryViewedOffer>();

    public void WritePurchase(string productKey, int count, int lastTime, int offerVersion)
    {
        IAPHistoryItem item;

        // An existing entry is merged: counts add, and time and offer version keep the larger
        // value.
        if (_items.TryGetValue(productKey, out item))
        {
            item.AddPurchase(count, lastTime, offerVersion);
        }
        else
        {
            _items.Add(productKey, new IAPHistoryItem(productKey, count, lastTime, offerVersion));
        }
    }

    public void AddNewPurchase(string productKey, float moneySpent, int offerVersion)
    {
        // Captured before writing, because afterwards IsDepositor is always true and a first
        // purchase could no longer be told apart.
        bool wasNonDepositor = !IsDepositor();//только что стал депозитером

        WritePurchase(productKey, 1, DateTimeUtils.GetCurrentTime(), offerVersion);
        TotalMoneySpent += moneySpent;
        LastDepositValue = moneySpent;
        MaxDepositValue = Mathf.Max(MaxDepositValue, moneySpent);

        // Must follow WritePurchase so that LastPurchaseUnixTime includes the purchase just
        // written.
        Recalculate();
        
        MonoSingleton<StorageController>.Instance.SaveAll(false);

        if (GameController.Instance.Ads != null)
        {
            GameController.Instance.Ads.UpdateAds();
        }

        if(wasNonDepositor && AnalyticsController.HasInstance)
            AnalyticsController.Instance.TrackBecomeDepositor();
    }

    public void AddOfferView(SpecialOffer offer)
    {
        AddOfferView(offer.Id, offer.OfferVersion);
    }

    public void AddOfferView(string offerId, int offerVersion)
    {
        if (!_viewedOffers.ContainsKey(offerId))
        {
            _viewedOffers.Add(offerId, new IAPHistoryViewedOffer(offerId, offerVersion));    
        }
        else
        {
            // Keeps the highest version seen, so viewing an older version never lowers it.
            _viewedOffers[offerId].OfferVersion = Mathf.Max(_viewedOffers[offerId].OfferVersion, offerVersion);            
        }        
    }

    public bool IsOfferViewed(SpecialOffer offer)
    {
        return IsOfferViewed(offer.Id, offer.OfferVersion);
    }

    public bool IsOfferViewed(string offerId, int offerVersion)
    {
        // True when the stored version is at least the one asked for: a stored 3 passes for 2 or 3
        // but not for 4.
        return _viewedOffers.ContainsKey(offerId) && !(_viewedOffers[offerId].OfferVersion < offerVersion);
    }

    public bool IsProductPurchased(IAPProduct product)
    {
        if (product == null) return false;
        
        IAPHistoryItem historyItem = null;

        if (_items.TryGetValue(product.HistoryKey, out historyItem))
        {
            // Non-offer products count as bought once any entry exists. Offer products also need a
            // stored version no older than the product's.
            return !product.IsOfferProduct || 
                   !(historyItem.OfferVersion < product.OfferVersion);
        }
        return false;
    }

    //так делать не верно, только для сейвов
    public IEnumerable<IAPHistoryViewedOffer> GetViewedOffers()
    {
        return _viewedOffers.Values;
    }

    public IEnumerable<IAPHistoryItem> GetItems()
    {
        return _items.Values;
    }

    public int GetDaysWithoutPurchase()
    {
        // Counts from the later of last purchase and first launch, so a non-depositor counts from
        // first launch. For example, 200000 seconds gives 2 whole days, and zero or a negative
        // value gives 0.
        int daysWithoutPurchase = DateTimeUtils.GetCurrentTime() - Mathf.Max(LastPurchaseUnixTime, FirstLaunchUnixTime);

        if (daysWithoutPurchase > 0)
        {
            TimeSpan span = new TimeSpan(0, 0, daysWithoutPurchase);
            return span.Days;
        }

        return 0;
    }

    public bool IsDepositor()
    {
        // Any entry makes the player a depositor, whatever the money spent.
        return _items.Count > 0;
    }

    public void Recalculate()
    {
        // With no entries, the previous value is kept.
        if (_items.Count > 0)
        {
            LastPurchaseUnixTime = _items.Max(x => x.Value.LastPurchaseUnixTime);
        }
    }

    public int GetTotalMoneySpentCeil()
    {
        // Rounds up, so 4.01 becomes 5.
        return Mathf.CeilToInt(TotalMoneySpent);
    }

    public class IAPHistoryItem
    {
        public IAPHistoryItem(string key, int count, int lasttime, int offerVersion)
        {
            ProductKey = key;
            PurchaseCount = count;
            LastPurchaseUnixTime = lasttime;
            OfferVersion = offerVersion;
        }

        public string ProductKey { get; private set; }
        public int PurchaseCount { get; private set; }
        public int LastPurchaseUnixTime { get; private set; }
        public int OfferVersion { get; private set; }

        public void AddPurchase(int count, int lastTime, int offerVersion)
        {
            PurchaseCount += count;
            LastPurchaseUnixTime = Mathf.Max(lastTime, LastPurchaseUnixTime);
            OfferVersion = Mathf.Max(OfferVersion, offerVersion);
        }
    }

    public class IAPHistoryViewedOffer
    {
        public IAPHistoryViewedOffer(string id, int offerVersion)
        {
            Id = id;
            OfferVersion = offerVersion;
        }

        public string Id { get; private set; }
        public int OfferVersion { get; set; }
    }
}
