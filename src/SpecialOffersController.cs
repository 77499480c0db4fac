/*
 * Keeps the special offers and segments fetched from the server and decides which offer to show or
 * advertise for a location. The constructor requests the data. The reply callback parses it and
 * builds the list of timed offers, then starts payment setup even if the request failed. Until a
 * reply is parsed the offer dictionary is null, and several public methods check for that and
 * return early. Selection keeps the offers available at a location, narrows them to the highest
 * priority and picks one at random. Expiry is detected only when UpdateTimedOffers is called, and
 * it refreshes the game UI's sale notification.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using SimpleJSON;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Assets.Scripts.Server;
using Assets.Scripts.Core;

public class SpecialOffersController
{
    /// <summary>
    /// Keyed by offer Id; stays null until a reply is parsed, which is what IsOffersReceived and
    /// the early-return guards test.
    /// </summary>
    private Dictionary<string, SpecialOffer> _specialOffers;
    /// <summary>
    /// Set through ReportSpecialOfferWindowStateChange; while true, no default-location offer is
    /// queued or advertised.
    /// </summary>
    private bool _isOfferShownOnDefaultLocation = false;
    /// <summary>
    /// Offers whose IsTimedOffer is true, rebuilt after each parse and scanned by
    /// UpdateTimedOffers.
    /// </summary>
    private SpecialOffer[] _timedOffersArray;
    private Dictionary<string, OfferSegment> _segments; // <Segment Id, Segment>

    /// <summary>
    /// One shared args instance is reused for every expiry broadcast instead of allocating one per
    /// update.
    /// </summary>
    private UIEventsArgs _cachedUIEventAtgs = new UIEventsArgs()
    {
        eventType = UIEventType.OffersExpired
    };

    public SpecialOffersController()
    {
        // The request is asynchronous, so the offers stay null until OnGotSpecialOffers runs.
        MonoSingleton<Server>.Instance.GetSpecialOffers(OnGotSpecialOffers);
    }

    /// <summary>
    /// Returns true once offer data has been stored, so it is false before the server reply.
    /// </summary>
    public bool IsOffersReceived()
    {
        return _specialOffers != null;
    }

    public SpecialOffer GetByKey(string key)
    {
        // Throws for an unknown key, and before offers are received, because the dictionary is
        // still null.
        return _specialOffers[key];
    }

    public OfferSegment GetSegmentById(string id)
    {
        // Requires a parsed reply, since _segments is null before that; an unknown id gives null.
        return _segments.ContainsKey(id) ? _segments[id] : null;
    }

    /// <summary>
    /// В случае, если нужно обновить нотификацию в течении игры, например, открылось окно оффера.
    /// </summary>
    public void UpdateSpecialOfferNotificationOnDefaultLocation()
    {
        // True means an offer was queued or its notification shown; only when nothing qualifies is
        // the sale notification on the game UI hidden.
        var result =  TryShowRandomSpecialOfferOnLocation();
        if (!result)
        {
            var gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
            if (gameWindow != null)
            {
                gameWindow.notificationsPanel.saleNotificationContainer.HideNotification();
            }
        }
    }

    /// <summary>
    /// Показать рендомный оффер с самым большим приоритетом по переданной локации
    /// </summary>
    public void ShowRandomSpecialOffer(SpecialOfferLocation location)
    {
        if (_specialOffers == null)
        {
            return;
        }
        var offer = GetOfferWithHighestPriority(location);
        if (offer != null)
        {
            // Opens the bank popup at once, because ShowSpecialOffer defaults to immediately.
            ShowSpecialOffer(offer);
        }
    }

    /// <summary>
    /// Immediate mode records the view only if the bank popup window exists. Deferred mode queues a
    /// popup event tagged with the offer Id and records the view when the event opens the window.
    /// </summary>
    public void ShowSpecialOffer(SpecialOffer offer, bool immediately = true)
    {
        if (immediately)
        {
            var bankWindow = UIMainController.Instance.GetWindow<UIBankPopup>("BankPopup");
            if (bankWindow != null)
            {
                bankWindow.OpenWindowFocusedOnOffer(offer);
                MonoSingleton<StorageController>.Instance.IAPHistory.AddOfferView(offer);
            }
        }
        else
        {
            MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.Enqueue(
                new ShowPopupGameEvent<UIBankPopup>("BankPopup", (UIBankPopup w) =>
                {
                    w.OpenWindowFocusedOnOffer(offer);
                    MonoSingleton<StorageController>.Instance.IAPHistory.AddOfferView(offer);
                }, GameEventsPriority.Normal, offer.Id));
        }
    }

    public StoreSpecialOffer GetStoreSpecialOfferByLocation(SpecialOfferLocation location)
    {
        if (_specialOffers == null)
        {
            return null;
        }
        // Gives null when the random pick from the top tier is not a StoreSpecialOffer, even if a
        // store offer of equal priority exists.
        return GetOfferWithHighestPriority(location) as StoreSpecialOffer;
    }
    
    public StoreSpecialOffer GetBankSpecialOffer(string originalProductKey)
    {
        if (_specialOffers == null)
        {
            return null;
        }

        // Among several matches, the dictionary's enumeration order decides which one is returned.
        return _specialOffers.Values.FirstOrDefault(x => IsSpecialOfferForBankPopup(x, originalProductKey)) as StoreSpecialOffer;
    }

    /// <summary>
    /// Combined offers yield only their store-backed mini packs, never themselves; nothing if offers
    /// were not received.
    /// </summary>
    public IEnumerable<ISpecialOfferProduct> GetSpecialOffersProducts()
    {
        // The method is an iterator, so this check runs on the first enumeration rather than at
        // the call.
        if (_specialOffers == null) yield break;
        foreach (SpecialOffer so in _specialOffers.Values)
        {
            var combinedSpecialOffer = so as CombinedSpecialOffer;
            if (combinedSpecialOffer != null)
            {
                foreach (SpecialOfferMiniPack sompo in combinedSpecialOffer.miniPacks)
                {
                    var storeSpecialOfferMiniPack = sompo as StoreSpecialOfferMiniPack;
                    if (storeSpecialOfferMiniPack != null)
                    {
                        yield return storeSpecialOfferMiniPack;
                    }
                }
            }
            else
            {
                var storeSpecialOffer = so as StoreSpecialOffer;
                if (storeSpecialOffer != null)
                {
                    yield return storeSpecialOffer;
                }
            }
        }
    }

    public SpecialOfferSO GetSpecialOfferSO(SpecialOffer offer)
    {
        // Loads the offer's ScriptableObject from the uibundle asset bundle by the offer's asset
        // name.
        return MonoSingleton<AssetBundlesLoader>.Instance.GetBundleAssetByName<SpecialOfferSO>(
            "uibundle", offer.AssetName);
    }

    /// <summary>
    /// report оффер окно о когда оно было закрыто или открыто, isOpen-false - оно закрыто, true-открыто
    /// </summary>
    public void ReportSpecialOfferWindowStateChange(bool isOpen)
    {
        // Closing the window re-evaluates the default-location notification; opening it only
        // blocks further default offers.
        _isOfferShownOnDefaultLocation = isOpen;
        if (!isOpen)
        {
            UpdateSpecialOfferNotificationOnDefaultLocation();
        }
    }

    public void UpdateTimedOffers()
    {
        if (_timedOffersArray != null)
        {
            // The notification refresh runs once per expired offer, but active windows get a
            // single OffersExpired event after the loop.
            bool hasEvents = false;
            for (int i = 0; i < _timedOffersArray.Length; i++)
            {
                if (_timedOffersArray[i].CheckExpiredNow())
                {
                    hasEvents = true;
                    OnTimedOfferExpired(_timedOffersArray[i]);
                }
            }

            if (hasEvents)
            {
                UIMainController.Instance.NotifyActiveWindows(_cachedUIEventAtgs);
            }
        }
    }

    private void AddOffersByJson(string jsonString)
    {
        //Add segments
        _specialOffers = new Dictionary<string, SpecialOffer>();
        // Both dictionaries are replaced before parsing begins. A failure partway leaves them
        // partly filled, not holding the previous data, and IsOffersReceived then already returns
        // true.
        _segments = new Dictionary<string, OfferSegment>();

        // Expects segments and list arrays under data; if data is missing, allOffers is null and
        // the next line throws, and OnGotSpecialOffers catches that.
        JSONClass allOffers = JSONNode.Parse(jsonString)["data"] as JSONClass;

        var segmentsNode = allOffers["segments"];
        for (int i = 0; i < segmentsNode.Count; i++)
        {
            var segment = OfferSegment.CreateSegmentByJSON(segmentsNode[i]);
            // Add throws on a duplicate segment Id, which stops the parse.
            _segments.Add(segment.Id, segment);
        }

        //Add offers
        var jOnlySpecialOffers = allOffers["list"];
        for (int i = 0; i < jOnlySpecialOffers.Count; i++)
        {
            var so = SpecialOffer.CreateSpecialOfferByJSON(jOnlySpecialOffers[i]);
            // Entries the factory returns as null are skipped; a duplicate offer Id throws, as
            // duplicate segments do.
            if (so != null)
            {
                _specialOffers.Add(so.Id, so);
            }
        }

        // Runs after every offer has been added, so the timed list covers the whole set.
        CreateTimedOffersList();

        GenerateScript();
    }

    private void GenerateScript()
    {
        var sb = new StringBuilder();
    }

    private void OnGotSpecialOffers(bool success, string resp)
    {
        if (success)
        {
            Debug.Log(resp);

            try
            {
                AddOffersByJson(resp);
            }
            catch (Exception ex)
            {
                // Only the message is logged; offers parsed before the error are kept.
                Debug.LogError(ex.Message);
            }
        }

        // Runs after both success and failure, so payment setup does not depend on the offers
        // parsing.
        MonoSingleton<IapController>.Instance.InitializePaymentSystem();
    }

    private bool IsSpecialOfferForBankPopup(SpecialOffer specialOffer, string originalProductKey)
    {
        var storeSpecialOffer = specialOffer as StoreSpecialOffer;
        if (storeSpecialOffer != null)
        {
            // Equals is called on originalProductKey, so that key must not be null.
            return (originalProductKey.Equals(storeSpecialOffer.PreviousProductKey) &&
                    storeSpecialOffer.IsAvailableOnLocation(SpecialOfferLocation.Bank));
        }
        return false;
    }

    private bool TryShowRandomSpecialOfferOnLocation()
    {
        if (_specialOffers == null)
        {
            return false;
        }
        // Default-location offers are queued or advertised only while GardenScene is the active
        // scene.
        if (!"GardenScene".Equals(SceneManager.GetActiveScene().name))
        {
            return false;
        }
        if (_isOfferShownOnDefaultLocation)
        {
            return false;
        }
        var location = SpecialOfferLocation.Default;
        // Tries first for a top-priority offer the player has not viewed. The predicate is applied
        // after the priority filter, so lower-priority unviewed offers are never considered.
        var offer = GetOfferWithHighestPriority(location, x => !MonoSingleton<StorageController>.Instance.IAPHistory.IsOfferViewed(x));
        if (offer != null)
        {
            ShowSpecialOffer(offer, false);
            return true;
        }
        // If every top-priority offer was already viewed, one of them is only advertised through
        // its notification item.
        offer = GetOfferWithHighestPriority(location);
        if (offer != null)
        {
            var specialOfferSO = GetSpecialOfferSO(offer);
            specialOfferSO.ShowNotificationItem(offer);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Получить оффер с самым большим приоритетом по переданной локации.
    /// </summary>
    /// <param name="location">Локация поиска оффера</param>
    /// <param name="predicate">Дополнительное условие поиска</param>
    /// <returns></returns>
    private SpecialOffer GetOfferWithHighestPriority(SpecialOfferLocation location, Func<SpecialOffer, bool> predicate = null)
    {
        // Example: with A and B at priority 3 and C at priority 1, the tier is A and B; a
        // predicate rejecting A leaves B, and one rejecting both gives null.
        var offers = GetOffersWithHighestPriority(location);
        if (offers.Length == 0)
        {
            return null;
        }

        if (predicate != null)
        {
            offers = offers.Where(predicate).ToArray();
        }
        // Random.Range with int arguments excludes the upper bound, so the index stays inside the
        // array.
        return offers.Length > 0 ? offers[UnityEngine.Random.Range(0, offers.Length)] : null;
    }

    private SpecialOffer[] GetOffersWithHighestPriority(SpecialOfferLocation location)
    {
        // Needs received offers; every caller checks _specialOffers for null first.
        var offers = _specialOffers.Values.Where(x => x.IsAvailableOnLocation(location)).ToArray();

        if (offers.Length > 0)
        {
            // Every offer that shares the maximum priority is kept.
            var maxPriority = offers.Max(x => x.Priority);
            offers = offers.Where(x => x.Priority == maxPriority).ToArray();
        }
        return offers;
    }
    
    private void CreateTimedOffersList()
    {
        if (_specialOffers == null)
        {
            return;
        }
        _timedOffersArray = _specialOffers.Values.Where(x => x.IsTimedOffer()).ToArray();
    }

    private void OnTimedOfferExpired(SpecialOffer so)
    {
        //В случае, если оффер истек, то на гейм UI скрывается нотификация оффера до момента
        //появление следующего оффера.
        UpdateSpecialOfferNotificationOnDefaultLocation();

        // The refresh above is not tied to this offer; it re-evaluates the whole default location.
        Debug.Log("OFFER EXPIRED " + so.Id);
    }
}
