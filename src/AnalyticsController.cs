/*
 * Sends game events to several analytics back ends: a DevToDev singleton, a Mohican analytics
 * singleton, Facebook app events, the AppsFlyerAnalytics component on the same GameObject, a WebGL
 * Google Analytics wrapper and a game-server tracker. Start reads the per-platform settings and
 * sets the enabled flag only when those settings exist and a DevToDev instance is present. Methods
 * that call AnalyticsIsDisabled return early until then. TrackGameEnter starts either a Facebook
 * social login or an anonymous account creation. The first successful response marks the account
 * as created, reports the user as active, may report a Facebook connect, and resends any stored
 * push token. Many events carry the match-3 level read from GameController at the moment of the
 * call.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;
using SimpleJSON;

public class AnalyticsController : MonoSingleton<AnalyticsController>
{
    /// <summary>
    /// Both trackers are built at field initialisation, so they exist before Start runs;
    /// TrackGameEnter, TrackWatchAd and TrackBecomeDepositor use them without the enabled check.
    /// </summary>
    private WebglGoogleAnalytics _webglGA = new WebglGoogleAnalytics();
    private GameServerTracker _gsTracker = new GameServerTracker();
    public enum PnType { GCM = 1, IPHONE = 2 } ;
    [SerializeField] private int _clientVersion = 1;
    [SerializeField] private int _gameId = 2;
    /// <summary>
    /// Looked up in Start from the same GameObject and used by level-complete and IAP tracking.
    /// </summary>
    private AppsFlyerAnalytics _appsFlyerAnalytics;
    private bool _isPNTokenSet;
    /// <summary>
    /// Holds the last push token accepted while analytics was enabled; OnAccountCreate sends it
    /// again once the account exists.
    /// </summary>
    private string _pnToken;

    /// <summary>
    /// Set to true only in Start, and nothing shown clears it; every AnalyticsIsDisabled check
    /// reads it.
    /// </summary>
    private bool _isAnalyticsEnabled;
    /// <summary>
    /// Set once, by the first successful account or social-login response; TrackGameEnter and
    /// TrackFacebookConnect both depend on it.
    /// </summary>
    private bool _isAccountCreated;

    private void Start()
    {
        // Keeps the controller, its event subscriptions and its account state alive across scene
        // loads.
        DontDestroyOnLoad(gameObject);


        // When no settings exist for this platform, Mohican is not configured, analytics stays
        // disabled and the Facebook events are not subscribed; the AppsFlyer lookup below still
        // runs.
        AnalyticsSettings.PlatformSettings platformData =
            ResourceManager.GetAnalyticsSettings().GetPlatformSettingsForCurrentPlatform();

        if (platformData != null)
        {
            MohicanAnalytics.Instance.SERVER_PATH = ResourceManager.GetGeneralSettings().mohicanAnalyticsUrl;
            MohicanAnalytics.Instance.GAME_ID = platformData.mohicanGameId;

            // Only DevToDev's presence decides the flag, yet the same flag also gates every
            // Mohican call.
            if (MonoSingleton<DevToDevSystem>.HasInstance)
            {
                _isAnalyticsEnabled = true;
            }
            else
            {
                Debug.LogError("DevToDev Analytics not working!");
            }

            // The login event passes a success flag to TrackFacebookConnect; logout reports a
            // social-network disconnect to Mohican.
            FacebookActions.OnFbLogin += TrackFacebookConnect;
            FacebookActions.OnFbLogout += TrackFacebookDisconnect;
        }

        _appsFlyerAnalytics = GetComponent<AppsFlyerAnalytics>();
    }

    public void TrackGameStarted()
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.GameStarted();
    }

    public void TrackGameLoaded()
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.GameLoaded();
    }

    public void TrackSynchronizationDisplayed(bool mismatch)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.SynchronizationDisplayed(mismatch);
    }

    public void TrackSynchromizationResult(bool mismatch, SavesMainData prevSavesData, SavesMainData currentSavesData)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.SynchronizationResult(mismatch, prevSavesData, currentSavesData);
    }

    public void TrackCoinsSpent(int coins)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.SpentCoins(GetLevelId(), coins);
    }

    public void TrackCoinsEarned(int coins, string earnIn)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.EarnCoins(GetLevelId(), coins, earnIn);
    }

    /// <summary>
    /// Has no enabled check; it returns only after a successful account response has set the flag,
    /// so calls made before then send their requests again.
    /// </summary>
    public void TrackGameEnter()
    {
        if (_isAccountCreated) return;

        // A null or empty server id skips SetUserId, leaving DevToDev without a user id for this
        // call.
        string actualId = GameServer.Instance.GetActualId;
        if (!String.IsNullOrEmpty(actualId))
        {
            SetUserId(actualId);
        }

        // The logged-in path sends the Facebook token and completes through OnSocialLogin; the
        // other path creates an anonymous account through OnAccountCreate(WWW), which later
        // reports a Facebook connect if the user has logged in by then.
        if (FB.IsLoggedIn)
        {
            MohicanAnalytics.Instance.SocialLogin(MohicanAnalytics.SnType.FACEBOOK,
                AccessToken.CurrentAccessToken.TokenString, OnSocialLogin);
            MonoSingleton<DevToDevSystem>.Instance.AccountEntered(true, AccessToken.CurrentAccessToken.UserId);
        }
        else
        {
            MonoSingleton<DevToDevSystem>.Instance.AccountEntered(false, null);
            MohicanAnalytics.Instance.CreateAccount(OnAccountCreate);
        }

        // Sent on every call that passes the guard above, whatever the enabled flag says.
        _webglGA.TrackEvent("Game", "Play");
    }

    public void SetUserId(string userId)
    {
        MonoSingleton<DevToDevSystem>.Instance.SetUserId(userId);
    }

    public void UpdateUserInfo()
    {
        if (AnalyticsIsDisabled())
            return;

        int hearts = StorageController.Instance.Progress.Hearts;
        int coins = StorageController.Instance.Progress.Coins;

        // Only hearts and coins carry real values; the other fields are sent as empty strings and
        // zeros.
        MohicanAnalytics.Instance.UpdateUserInfo(string.Empty, string.Empty, string.Empty, 0, hearts, coins, 0, 0,
            RequestCallback);
    }

    public void SendPrevDayEvents(DateTime dt)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.SendPrevDayEvents(dt);
    }

    public void TrackLevelStart(int levelId)
    {
        if (AnalyticsIsDisabled())
            return;

        MohicanAnalytics.Instance.OnLevelStart(levelId, RequestCallback);
        MonoSingleton<DevToDevSystem>.Instance.PlayLevel(levelId);

        // M3LevelReached works as a high-water mark. If it is 7, starting level 5 changes nothing;
        // starting level 8 stores 8 and reports it. Replaying 8 later is not reported again.
        if (StorageController.Instance.Progress.M3LevelReached < levelId)
        {
            StorageController.Instance.Progress.M3LevelReached = levelId;
            _gsTracker.TrackLevelReached(levelId);
        }
    }

    /// <summary>
    /// Sends, in order, to Facebook, Mohican, AppsFlyer (which filters to its own level list), four
    /// DevToDev events, and finally the game-server session tracker.
    /// </summary>
    public void TrackLevelCompleted(int levelId, int movesLeft, int durationSeconds, int tries, int boostersUsed, int refillCount, int coinsSpent, int coinsEarned, LevelEndAnalyticsData data)
    {
        if (AnalyticsIsDisabled())
            return;

        // facebook analytics
        var parameters = new Dictionary<string, object>
        {
            {"fb_level", levelId},
        };
        FB.LogAppEvent("fb_mobile_level_achieved", null, parameters);


        // true marks a win; the two literal arguments fix the sixth value at 0 and the near-win
        // flag at false.
        MohicanAnalytics.Instance.OnLevelEnd(levelId, true, movesLeft, durationSeconds, tries, 0, false, data, RequestCallback);

        _appsFlyerAnalytics.TrackLevelAchieved(levelId);

        // LevelComplete receives false on a win here and true in TrackLevelFailed, the opposite of
        // OnLevelEnd's win flag.
        MonoSingleton<DevToDevSystem>.Instance.LevelComplete(levelId, false);
        MonoSingleton<DevToDevSystem>.Instance.LevelEndDifficulty(levelId, durationSeconds, movesLeft, tries);
        MonoSingleton<DevToDevSystem>.Instance.LevelEndInventory(levelId, boostersUsed, refillCount, coinsSpent, coinsEarned);
        MonoSingleton<DevToDevSystem>.Instance.ProgressionEndLevel(levelId, true, coinsEarned, coinsSpent);

        // Only a win adds this session event.
        GameServer.Instance.SessionTracker.AddEvent(GameServerOfflineEventType.SetLevel, null);
    }

    /// <summary>
    /// A failure reaches only Mohican and DevToDev, with moves left reported as 0.
    /// </summary>
    public void TrackLevelFailed(int levelId, int durationSeconds, int tries, bool isNearWin, int boostersUsed, int refillCount, int coinsSpent, int coinsEarned, LevelEndAnalyticsData data)
    {
        if (AnalyticsIsDisabled())
            return;
        
        MohicanAnalytics.Instance.OnLevelEnd(levelId, false, 0, durationSeconds, tries, 0, isNearWin, data, RequestCallback);

        MonoSingleton<DevToDevSystem>.Instance.LevelComplete(levelId, true);
        MonoSingleton<DevToDevSystem>.Instance.LevelEndDifficulty(levelId, durationSeconds, 0, tries);
        MonoSingleton<DevToDevSystem>.Instance.LevelEndInventory(levelId, boostersUsed, refillCount, coinsSpent, coinsEarned);
        MonoSingleton<DevToDevSystem>.Instance.ProgressionEndLevel(levelId, false, coinsEarned, coinsSpent);
    }

    public void TrackUsePowerUp(int levelId, BoosterType boosterType, int boostersCountBefore)
    {
        // The item name is "Booster." plus the enum name, for example "Booster.Hammer" for a
        // Hammer value. The DevToDev UseBooster call after it runs without the enabled check.
        TrackItemUsed(string.Format("Booster.{0}", boosterType.ToString()), boostersCountBefore);
        MonoSingleton<DevToDevSystem>.Instance.UseBooster(levelId, boosterType.ToString());
    }

    public void TrackUseTurnsRefill(int packageIndex, int price)
    {
        // For example, packageIndex 2 gives "TurnsRefill.2". That name is then recorded as a coin
        // purchase, an item use, and an in-game purchase of type ContinuePlaying with quantity 1.
        string itemName = string.Format("TurnsRefill.{0}", packageIndex.ToString());
        TrackItemPurchases(itemName, price);
        TrackItemUsed(itemName);
        TrackInGamePurchase(itemName, "ContinuePlaying", price, 1);
    }

    public void TrackUseReturnLizard(int price)
    {
        string itemName = "ReturnLizard";
        TrackItemPurchases(itemName, price);
        TrackItemUsed(itemName);
        TrackInGamePurchase(itemName, "ContinuePlaying", price, 1);
    }

    /// <summary>
    /// beforeUsingCount defaults to 1 for items that have no stock count.
    /// </summary>
    public void TrackItemUsed(string itemName, int beforeUsingCount = 1)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.ItemUsed(itemName, beforeUsingCount);
        MohicanAnalytics.Instance.OnItemUsed(itemName, GetLevelId(), beforeUsingCount, RequestCallback);
    }

    public void TrackQuestCompleted(string questId)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.CompleteQuest(questId);
        MohicanAnalytics.Instance.OnQuestCompleted(questId, RequestCallback);
    }

    public void TrackBuildingSpeedUp(string questId, int timeTotal, int timeWhenSpeedUpHappened, int coinsSpent)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.BuildingSpeedUp(questId, timeTotal, timeWhenSpeedUpHappened, coinsSpent);
        MohicanAnalytics.Instance.OnBuildUpSpeed(questId, timeTotal, timeWhenSpeedUpHappened, coinsSpent, RequestCallback);
    }

    public void TrackBuildingCustomized(string buildingId, string skinId)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.BuildingCustomized(buildingId, skinId);
        MohicanAnalytics.Instance.OnBuildingCustomized(buildingId, skinId, RequestCallback);
    }

    public void TrackBecomeDepositor()
    {
        _gsTracker.TrackBecomeDepositor();
    }

    public void TrackBuyPowerUp(BoosterType boosterType, int boosterPrice, int amount, bool fromMatch3 = false)
    {
        // The item purchase records only the price with useRealMoney false; the bought quantity
        // goes only to the in-game purchase event.
        string itemName = string.Format("Booster.{0}", boosterType.ToString());
        TrackItemPurchases(itemName, boosterPrice, false);
        TrackInGamePurchase(itemName, "Boosts", boosterPrice, amount);
    }
    
    public void TrackLivesRefillForCoins(int refillPrice)
    {
        TrackItemPurchases("LivesRefill", refillPrice);
        TrackInGamePurchase("LivesRefill", "RefillOfLives", refillPrice, 1);
    }

    public void TrackSpecialOfferPurchase(GameSpecialOffer specialOffer)
    {
    }

    /// <summary>
    /// The receipt is parsed as a Google receipt. A parse failure is logged and leaves the receipt
    /// null, so the payload is empty and the purchase counts as non-test. The AppsFlyer report sits
    /// outside the enabled check and is skipped only when test is true.
    /// </summary>
    public void TrackIAP(Product product, float usdPrice, int coins, bool test = false)
    {
        if(!AnalyticsIsDisabled())
        {
            GoogleReceipt receipt = null;
            try
            {
                receipt = new GoogleReceipt(product.receipt);
            }
            catch(Exception e)
            {
                Debug.LogError("TrackAndroidPurchase parse receipt error: " + e );
            }
            // Escaping lets the raw receipt payload sit inside a JSON string value.
            string escapedPayload = receipt != null ? JSONNode.Escape(receipt.Payload) : string.Empty;
            var testPurchase = (receipt !=null && receipt.IsTestPurchase());

            Debug.Log("IS TEST PURCHASE: " + testPurchase);

            MohicanAnalytics.Instance.OnItemPurchasedWithValidation(MohicanAnalytics.SNTypeEnum.MOBILE_ANDROID, testPurchase, escapedPayload, product.definition.id, usdPrice, GetLevelId(), RequestCallback);
            // DevToDev receives usdPrice with a fixed "USD" currency code and the coins granted.
            MonoSingleton<DevToDevSystem>.Instance.BuyIAP(product.transactionID, usdPrice, product.definition.id, "USD", coins);
        }

        if( !test )
            _appsFlyerAnalytics.TrackPurchase(product);
    }

    public void TrackItemPurchases(string itemName, float itemPrice, bool useRealMoney = false, int coinsAfterBuy = 0)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.ItemPurchase(itemName, itemPrice, useRealMoney, coinsAfterBuy);
        MohicanAnalytics.Instance.OnItemPurchased(itemName, itemPrice, GetLevelId(), useRealMoney, coinsAfterBuy, RequestCallback);
    }

    public void TrackFBPurchase(string itemName, string receipt, float itemPrice, bool testing, int coins)
    {
        if (AnalyticsIsDisabled())
            return;
        MonoSingleton<DevToDevSystem>.Instance.FBPurchase(itemName, receipt, itemPrice, testing, coins);
        // A null callback means the Mohican response is neither logged nor checked.
        MohicanAnalytics.Instance.OnItemPurchasedWithValidation(MohicanAnalytics.SNTypeEnum.FACEBOOK, testing, receipt,
            itemName, itemPrice, GetLevelId(), null);
    }

    public void TrackEarnCoins(int amount)
    {
        if (AnalyticsIsDisabled())
            return;
        // This DevToDev overload takes only the amount, unlike TrackCoinsEarned, which also sends
        // the level and source.
        MonoSingleton<DevToDevSystem>.Instance.EarnCoins(amount);
    }

    public void TrackInGamePurchase(string itemName, string purchaseType, int coinsAmount, int purchaseAmount = 1)
    {
        if (AnalyticsIsDisabled())
            return;

        // The currency is always reported as "Coins".
        MonoSingleton<DevToDevSystem>.Instance.InGamePurchase(itemName, purchaseType, coinsAmount, "Coins", purchaseAmount);
    }

    public void TrackWatchAd(AdLocation adLocation, int views)
    {
        // Only Default and NoLives map to DevToDev events; other locations reach only the
        // game-server tracker below.
        switch (adLocation)
        {
            case AdLocation.Default:
                TrackAdForCoins();
                break;
            case AdLocation.NoLives:
                TrackAdForLives();
                break;
        }

        // Runs for every location and without the enabled check.
        _gsTracker.TrackRewardedViedoWatched(views);
    }

    public void TrackAdForCoins()
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.WatchAdForCoins(GetLevelId());
    }

    public void TrackAdForLives()
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.WatchAdForLife(GetLevelId());
    }

    public void TrackFacebookConnect(bool sucess)
    {
        if (AnalyticsIsDisabled())
            return;

        // Reported only after the account exists. A login that comes earlier is reported by
        // OnAccountCreate on the anonymous-account path.
        if (sucess && _isAccountCreated)
        {
            MohicanAnalytics.Instance.OnUserSNConnect(MohicanAnalytics.SNTypeEnum.FACEBOOK, AccessToken.CurrentAccessToken.TokenString, RequestCallback);
            MonoSingleton<DevToDevSystem>.Instance.ConnectToFacebook(MonoSingleton<GameController>.Instance.GetMatch3Level(), AccessToken.CurrentAccessToken.UserId);
        }
    }

    public void TrackFacebookDisconnect()
    {
        if (AnalyticsIsDisabled())
            return;
        MohicanAnalytics.Instance.OnUserSNDisconnect(RequestCallback);
    }

    public void TrackFriendsInvite(InvitationType type, bool allFriends, int friendsCount)
    {
        if (AnalyticsIsDisabled())
            return;
        // Mohican gets no details; only DevToDev receives the invitation type and counts.
        MohicanAnalytics.Instance.OnUserInviteFriends(RequestCallback);
        MonoSingleton<DevToDevSystem>.Instance.SendInvite(type, friendsCount, allFriends);
    }

    public void TrackNewFriendsInvited(int prevAmount, int currentAmount)
    {
        if (AnalyticsIsDisabled())
            return;
        _gsTracker.TrackFriendsInvite(prevAmount, currentAmount);
    }

    public void TrackRequestHearts(int friendsAmount, bool allFriends)
    {
        if (AnalyticsIsDisabled())
            return;

        // false marks a request for lives; TrackSendHearts passes true for unrequested sends.
        MohicanAnalytics.Instance.OnUserLivesAction(false, friendsAmount, RequestCallback);
        MonoSingleton<DevToDevSystem>.Instance.AskForLivesUsed();

        if (allFriends)
        {
            MonoSingleton<DevToDevSystem>.Instance.AskForLivesAllFriends(friendsAmount);
        }
        else
        {
            MonoSingleton<DevToDevSystem>.Instance.AskForLivesFriendsSelected(friendsAmount);
        }
    }

    public void TrackSendHearts(int friendsAmount, bool byRequest, bool allFriends)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.SendLivesUsed();
        if (allFriends)
        {
            MonoSingleton<DevToDevSystem>.Instance.SendLivesAllFriends(friendsAmount);
        }
        else
        {
            MonoSingleton<DevToDevSystem>.Instance.SendLivesFriendsSelected(friendsAmount);
        }

        // Sends that answer a request are reported as a reaction; other sends are reported as a
        // send action with the friend count.
        if (byRequest)
        {
            MohicanAnalytics.Instance.OnUserLivesReaction(RequestCallback);
        }
        else
        {
            MohicanAnalytics.Instance.OnUserLivesAction(true, friendsAmount, RequestCallback);
        }
    }

    public void TrackChallangeLevelCompleted(string challangeLevelId, int indexInLevelList)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangeLevelCompleted(challangeLevelId, indexInLevelList);
    }

    public void TrackChallangeStarted(int levelNumber)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangeStarted(levelNumber);
    }

    public void TrackChallangeCompleted(int levelNumber)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangeCompleted(levelNumber);
    }

    public void TrackChallangeSkinUnlocked(string skinId)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangeSkinUnlocked(skinId);
    }

    public void TrackChallangeSkinUsed(string skinId)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangeSkinUsed(skinId);
    }

    public void TrackChallangePetUnlocked(string petId)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangePetUnlocked(petId);
    }

    public void TrackChallangePetUsed(string petId)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangePetUsed(petId);
    }

    public void TrackChallangePetFed(string petId, int amountOfTimes)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangePetFed(petId, amountOfTimes);
    }

    public void TrackChallangePetReward(string rewardId, int rewardAmount)
    {
        if (AnalyticsIsDisabled())
            return;

        MonoSingleton<DevToDevSystem>.Instance.ChallangePetReward(rewardId, rewardAmount);
    }


    public void TrackMilestoneSeconds(int value)
    {
        if (AnalyticsIsDisabled())
            return;
        _gsTracker.TrackMilestoneSeconds(value);
    }

    public void TrackRetention(int days)
    {
        if (AnalyticsIsDisabled())
            return;
        _gsTracker.TrackRetention(days);
    }

    public void TrackNewSignIn(int signInCount)
    {
        if (AnalyticsIsDisabled())
            return;
        _gsTracker.TrackNewSignIn(signInCount);
    }

    private void OnUpdateRequired()
    {
        Debug.Log("Update required!");
    }

    /// <summary>
    /// Only a response with no error completes the account; a failed one is ignored, and a later
    /// TrackGameEnter tries again.
    /// </summary>
    private void OnSocialLogin(WWW www)
    {
        if (www.error == null)
        {
            OnAccountCreate(true);
        }
    }

    private void OnAccountCreate(WWW www)
    {
        if (www.error == null)
        {
            OnAccountCreate(false);
        }
    }

    /// <summary>
    /// Runs once, because later responses return at the flag check. withSocialLogin true means the
    /// Facebook login already went through SocialLogin, so no separate connect event is sent.
    /// </summary>
    private void OnAccountCreate(bool withSocialLogin)
    {
        if (_isAccountCreated)
            return;

        _isAccountCreated = true;

        MohicanAnalytics.Instance.OnUserActive(RequestCallback);

        if (!withSocialLogin && FB.IsLoggedIn)
        {
            TrackFacebookConnect(true);
        }

        // Resends a token stored before the account existed, so Mohican can attach it to the new
        // account.
        if (!String.IsNullOrEmpty(_pnToken))
        {
            TrackPNToken(_pnToken);
        }
    }

    public void TrackPNToken(string token)
    {
        if (AnalyticsIsDisabled())
        {
            return;
        }
        Debug.Log("Received Registration Token: " + token);
        // The flag is set only when analytics is enabled. A token arriving while analytics is
        // disabled is neither stored nor sent; a stored one is sent again once the account exists.
        _isPNTokenSet = true;
        _pnToken = token;
        MohicanAnalytics.Instance.SetUserPnToken(token, RequestCallback);
    }

    private bool AnalyticsIsDisabled()
    {
        return !_isAnalyticsEnabled;
    }

    private int GetLevelId()
    {
        // Reads the current match-3 level each time instead of caching it.
        return MonoSingleton<GameController>.Instance.GetMatch3Level();
    }

    private void RequestCallback(WWW www)
    {
        if (!String.IsNullOrEmpty(www.text))
        {
            if (ResourceManager.GetGeneralSettings().DebugMode)
            {
                Debug.Log("AnalyticsController::RequestCallback " + www.text);
            }
        }
        else
        {
            Debug.LogError("AnalyticsController::RequestCallback error " + www.error);
        }
    }
}
