/*
 * Sends gameplay, economy, social and purchase analytics to the DevToDev SDK through its static
 * Analytics class, with one public method per reported occurrence. Most methods follow the same
 * pattern. If the general settings have DebugMode set, they write a Debug.Log line, then fill a
 * CustomEventParams with their arguments and send it under a fixed event name. Some also call the
 * SDK's standard calls (progression, level-up, payment and currency accrual), and a few chain into
 * each other, such as PlayLevel starting a progression and AccountEntered reporting a Facebook
 * connection. The class has no fields, and SendPrevDayEvents reads stored progress instead of
 * taking arguments.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using DevToDev;

/// <summary>
/// Each method reads the debug flag from ResourceManager at call time, so a change to DebugMode
/// takes effect on the next call.
/// </summary>
public class DevToDevSystem : MonoSingleton<DevToDevSystem>
{
    /// <summary>
    /// Sends an event with no parameters under the given name. SynchronizationResult routes its
    /// events through here, so they get the same "DevToDev: " log prefix.
    /// </summary>
    public void TrackCustomEvent(string eventName)
    {
        // DebugMode only adds the console line; the event below is sent either way.
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: " + eventName);
        }
        Analytics.CustomEvent(eventName);
    }

    public void SetUserId(string userId)
    {
        // Sets the SDK-wide user id; the value is not checked for null or empty here.
        Analytics.UserId = userId;
    }

    /// <summary>
    /// Reports three daily figures from the stored progress, each as its own event tagged with the
    /// given date. The values are read when the method runs, not as they stood at dt, and this
    /// method does not reset the per-day counters.
    /// </summary>
    public void SendPrevDayEvents(DateTime dt)
    {
        // In this custom format the month is not padded and the day is padded to two digits. The
        // "/" is replaced by the current culture's date separator, so the text can differ between
        // devices.
        string dateString = dt.ToString("M/dd/yyyy");
        // Read once and used for all three events below; a null Progress would throw at the first
        // comparison.
        ProgressData progress = MonoSingleton<StorageController>.Instance.Progress;
        // An event whose value is zero or negative is not sent at all, so a day with no spending
        // and no ad views sends only the balance event, or nothing if the balance is also zero.
        if (progress.Coins > 0) {
            CustomEventParams parametersCoins = new CustomEventParams();
            parametersCoins.AddParam("Coins", progress.Coins);
            parametersCoins.AddParam("Date", dateString);
            Analytics.CustomEvent("Gold Balance", parametersCoins);
        }

        // The coins spent today go under the same "Coins" key as the balance, so only the event
        // names tell the two apart.
        if (progress.CoinsSpendCurrentDay > 0) {
            CustomEventParams parametersGoldSpent = new CustomEventParams();
            parametersGoldSpent.AddParam("Coins", progress.CoinsSpendCurrentDay);
            parametersGoldSpent.AddParam("Date", dateString);
            Analytics.CustomEvent("Gold Spent", parametersGoldSpent);
        }

        // The view count goes under the key "Views" rather than "Coins".
        if (progress.AdsViewsCurrentDay > 0) {
            CustomEventParams parmetersVideoViews = new CustomEventParams();
            parmetersVideoViews.AddParam("Views", progress.AdsViewsCurrentDay);
            parmetersVideoViews.AddParam("Date", dateString);
            Analytics.CustomEvent("Video Engaged Users", parmetersVideoViews);
        }
    }

    #region Custom EVENTS
    public void GameStarted()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Game Started");
        }
        Analytics.CustomEvent("Game Started");
    }

    /// <summary>
    /// Sends the account event, and only when isFB is true a second "Connect To Facebook At Start"
    /// event carrying fbId. With the default argument, that id parameter is passed on as null.
    /// </summary>
    public void AccountEntered(bool isFB, string fbId = null)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Account Entered");
        }
        Analytics.CustomEvent("Accout Entered");

        if (isFB)
        {
            ConnectToFacebookAtStart(fbId);
        }
    }

    public void GameLoaded()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Game Loaded");
        }
        Analytics.CustomEvent("Game Loaded");
    }

    /// <summary>
    /// One method serves both dialogs: mismatch picks which event name is sent, while the debug log
    /// line is the same for both.
    /// </summary>
    public void SynchronizationDisplayed(bool mismatch)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Sync displayed");
        }
        Analytics.CustomEvent(mismatch ? "Mismatch displayed" : "Synchronization Displayed");
    }

    /// <summary>
    /// Compares the chosen save with the previous one and sends up to two events, one for level and
    /// one for coins, each decided independently; an equal value sends nothing for that field. For
    /// example, previous level 10 with 500 coins and current level 12 with 300 coins sends the
    /// higher-level and lower-coins events. A null argument throws when its fields are read.
    /// </summary>
    public void SynchronizationResult(bool mismatch, SavesMainData prevSavesData, SavesMainData currentSavesData)
    {
        if (currentSavesData.level < prevSavesData.level)
        {
            TrackCustomEvent(mismatch ? "Mismatch lower level selected" : "Sync lower level selected");
        }
        else if (currentSavesData.level > prevSavesData.level)
        {
            TrackCustomEvent(mismatch ? "Mismatch higher level selected" : "Sync higher level selected");
        }

        if (currentSavesData.coins < prevSavesData.coins)
        {
            TrackCustomEvent(mismatch ? "Mismatch lower coins selected" : "Sync lower coins selected");
        }
        else if (currentSavesData.coins > prevSavesData.coins)
        {
            TrackCustomEvent(mismatch ? "Mismatch higher coins selected" : "Sync higher coins selected");
        }
    }

    public void ProfileBeforeSynchronization(int coinsBefore, int levelBefore, bool mismatch)
    {
    }

    public void ProfileAfterSynchronization(int coinsAfter, int levelAfter, bool mismatch)
    {
    }
    #endregion

    #region Standart EVENTS
    /// <summary>
    /// Starts a progression keyed by the level number as text, with empty parameters, so level 7
    /// becomes "7". PlayLevel already calls this, so calling both for one level sends the start
    /// twice.
    /// </summary>
    public void ProgressionStartLevel(int levelID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Progression Start Level");
        }
        ProgressionEventParams progressionEventParams = new ProgressionEventParams();
        Analytics.StartProgressionEvent(levelID.ToString(), progressionEventParams);
    }

    /// <summary>
    /// Ends the progression under the same text key that ProgressionStartLevel builds from levelID.
    /// The earned and spent amounts each go into a one-entry dictionary keyed "Coins"; for example,
    /// 40 earned and 0 spent still sends both dictionaries.
    /// </summary>
    public void ProgressionEndLevel(int levelID, bool complete, int coinsEarned, int coinsSpent)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Progression End Level");
        }
        ProgressionEventParams progressionEventParams = new ProgressionEventParams();
        progressionEventParams.SetSuccessfulCompletion(complete);
        Dictionary<string, int> earned = new Dictionary<string, int>();
        earned.Add("Coins", coinsEarned);
        progressionEventParams.SetEarned(earned);
        Dictionary<string, int> spent = new Dictionary<string, int>();
        spent.Add("Coins", coinsSpent);
        progressionEventParams.SetSpent(spent);
        Analytics.EndProgressionEvent(levelID.ToString(), progressionEventParams);
    }
    #endregion
    #region Custom IMPLEMENTATIONS

    /// <summary>
    /// Sends the Play Level custom event first, then starts the SDK progression for the same level,
    /// so one call produces two reports.
    /// </summary>
    public void PlayLevel(int levelID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Play Level");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        Analytics.CustomEvent("Play Level", parameters);

        ProgressionStartLevel(levelID);
    }

    /// <summary>
    /// Unlike PlayLevel, this sends only the custom event and starts no progression.
    /// </summary>
    public void LevelLoaded(int levelID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Level Loaded");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        Analytics.CustomEvent("Level Loaded", parameters);
    }

    /// <summary>
    /// failed is sent as 1 or 0, the same form used for the other bool values added to
    /// CustomEventParams in this class. Only a successful result (failed false) also updates the
    /// SDK's current level and sends a level-up.
    /// </summary>
    public void LevelComplete(int levelID, bool failed)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Level Complete");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("Failed", failed ? 1 : 0);
        Analytics.CustomEvent("Level Complete", parameters);
        if (!failed)
        {
            // Both calls receive the finished level's own number, not the next level's.
            Analytics.CurrentLevel(levelID);
            Analytics.LevelUp(levelID);
        }
    }

    /// <summary>
    /// All four values are sent as passed, with no range checks, and their units are whatever the
    /// caller supplies.
    /// </summary>
    public void LevelEndDifficulty(int levelID, int duration, int movesLeft, int attemptsToComplete)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Level Difficulty");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("Duration", duration);
        parameters.AddParam("MovesLeft", movesLeft);
        parameters.AddParam("AttemptsToComplete", attemptsToComplete);
        Analytics.CustomEvent("Level End Difficulty", parameters);
    }

    public void LevelEndInventory(int levelID, int boostersUsed, int countinuePlayCount, int coinsSpent, int coinsEarned)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Level Inventory");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("BoostersUsed", boostersUsed);
        parameters.AddParam("CountinuePlayNumber", countinuePlayCount);
        parameters.AddParam("CoinsSpent", coinsSpent);
        parameters.AddParam("CoinsEarned", coinsEarned);
        Analytics.CustomEvent("End Level Inventory", parameters);
    }

    public void LevelEndMonetization(int levelID, int IAPCount, int transactionAmount)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Level Monetization");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("IAPCount", IAPCount);
        parameters.AddParam("TransactionAmount", transactionAmount);
        Analytics.CustomEvent("End Level Monetization", parameters);
    }

    public void UseBooster(int levelID, string nameOfBooster)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Use Booster");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("NameOfBooster", nameOfBooster);
        Analytics.CustomEvent("Use Booster", parameters);
    }

    public void SpentCoins(int levelID, int coinsSpentCount)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Spent Coins");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("CoinsSpentCount", coinsSpentCount);
        Analytics.CustomEvent("Spent Coins", parameters);
    }

    /// <summary>
    /// This overload sends a custom coin-gain event; the single-argument EarnCoins below records a
    /// currency accrual instead, and neither calls the other.
    /// </summary>
    public void EarnCoins(int levelID, int coinsEarnedCount, string earnIn)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Earn Coins");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("CoinsEarnedCount", coinsEarnedCount);
        parameters.AddParam("Earn In", earnIn);
        Analytics.CustomEvent("Earn Coins", parameters);
    }

    public void EarnLives(int levelID, int livesEarnedCount, string earnIn)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Earn Lives");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("LivesEarnedCount", livesEarnedCount);
        parameters.AddParam("Earn In", earnIn);
        Analytics.CustomEvent("Earn Lives", parameters);
    }

    /// <summary>
    /// Reports one real-money purchase three ways: a Buy IAP custom event, the SDK payment record
    /// and a REAL coin accrual. transactionId goes only to RealPayment, and coins only to the
    /// accrual.
    /// </summary>
    public void BuyIAP(string transactionId, float price, string purchaseKey, string ISOCode, int coins)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Buy IAP");
        }
        CustomEventParams parameters = new CustomEventParams();
        // The float is widened to double before being added, so its binary value carries over:
        // 0.99f becomes 0.9900000095367432, not 0.99.
        parameters.AddParam("Price", (double)price);
        parameters.AddParam("Purchase Name", purchaseKey);
        parameters.AddParam("ISO Code", ISOCode);
        Analytics.CustomEvent("Buy IAP", parameters);
        // RealPayment receives the original float price, while the custom event above holds the
        // widened double.
        Analytics.RealPayment(transactionId, price, purchaseKey, ISOCode);
        Analytics.CurrencyAccrual(coins, "Coins", AccrualType.REAL);
    }

    /// <summary>
    /// Records coins gained in play as an EARNED accrual, with no custom event and no debug log,
    /// unlike the overload above that takes a level.
    /// </summary>
    public void EarnCoins(int amount)
    {
        Analytics.CurrencyAccrual(amount, "Coins", AccrualType.EARNED);
    }
    #endregion

    #region Custom QUEST SYSTEM
    public void PlayQuest(int questID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Play Quest");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("QuestID", questID);
        Analytics.CustomEvent("Play Quest", parameters);
    }

    /// <summary>
    /// questID is a string here, while PlayQuest and CustomizeQuest take an int, so the same quest
    /// can be sent with a different value type.
    /// </summary>
    public void CompleteQuest(string questID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Complete Quest");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("QuestID", questID);
        Analytics.CustomEvent("Complete Quest", parameters);
    }

    public void CustomizeQuest(int questID, int choiseItemID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Customize Quest");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("QuestID", questID);
        parameters.AddParam("ChoiseItemID", choiseItemID);
        Analytics.CustomEvent("Customize Quest", parameters);
    }

    public void LocationUnlecked(int levelID, string locationID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Location Unlocked");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("LocationID", locationID);
        Analytics.CustomEvent("Location Unlecked", parameters);
    }
    #endregion

    #region 3. Conversion
    /// <summary>
    /// Records only that the ad was chosen, with the level number; nothing is granted here.
    /// </summary>
    public void WatchAdForCoins(int levelID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Watch Ad for Coins");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        Analytics.CustomEvent("Watch Ad For Coins", parameters);
    }

    public void WatchAdForLife(int levelID)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Watch Ad For Life");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        Analytics.CustomEvent("Watch Ad For Life", parameters);
    }

    /// <summary>
    /// Also called from AccountEntered for a Facebook account; ConnectToFacebook below is the
    /// variant that also records the level.
    /// </summary>
    public void ConnectToFacebookAtStart(string fbId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Connect To Facebook At Start");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("FacebookID", fbId);
        Analytics.CustomEvent("Connect To Facebook At Start", parameters);
    }

    public void ConnectToFacebook(int levelID, string fbId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Connect To Facebook");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelID", levelID);
        parameters.AddParam("FacebookID", fbId);
        Analytics.CustomEvent("Connect To Facebook", parameters);
    }

    /// <summary>
    /// Sends no parameters; the friend counts are reported by the two variants below.
    /// </summary>
    public void AskForLivesUsed()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Ask For Lives Used");
        }
        Analytics.CustomEvent("Ask For Lives Used");
    }

    public void AskForLivesFriendsSelected(int numberOfFriends)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Ask For Lives Friends Selected");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("NumberOfFriends", numberOfFriends);
        Analytics.CustomEvent("Ask For Lives Friends Selected", parameters);
    }

    public void AskForLivesAllFriends(int numberOfFriends)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Ask For Lives All Friends");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("NumberOfFriends", numberOfFriends);
        Analytics.CustomEvent("Ask For Lives All Friends", parameters);
    }

    public void SendLivesUsed()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Send Lives Used");
        }
        Analytics.CustomEvent("Send Lives Used");
    }

    public void SendLivesFriendsSelected(int numberOfFriends)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Send Lives Friends Selected");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("NumberOfFriends", numberOfFriends);
        Analytics.CustomEvent("Send Lives Friends Selected", parameters);
    }

    public void SendLivesAllFriends(int numberOfFriends)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Send Lives All Friends");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("NumberOfFriends", numberOfFriends);
        Analytics.CustomEvent("Send Lives All Friends", parameters);
    }

    public void RateApp()
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Rate App");
        }
        Analytics.CustomEvent("Rate App");
    }
    #endregion

    /// <summary>
    /// Sends the invite event without the DebugMode log used elsewhere. The invitation type goes in
    /// as text, and any InvitationType value other than the three named cases is sent as
    /// "MainScene".
    /// </summary>
    public void SendInvite(InvitationType type, int amount, bool isAll)
    {
        CustomEventParams parameters = new CustomEventParams();
        switch (type) {
            case InvitationType.ReminderBetweenLevels:
                parameters.AddParam(" Type", "ReminderBetweenLevels");
                break;
            case InvitationType.Reward:
                parameters.AddParam(" Type", "Reward");
                break;
            case InvitationType.ReminderLivesPopup:
                parameters.AddParam(" Type", "ReminderLivesPopup");
                break;
            default:
                parameters.AddParam(" Type", "MainScene");
                break;
        }
        parameters.AddParam("Amount", amount);
        parameters.AddParam("All", isAll ? 1 : 0);
        Analytics.CustomEvent("InviteFriendsSent", parameters);
    }

    #region Optimyzation
    /// <summary>
    /// The price is widened from float to double, as in BuyIAP.
    /// </summary>
    public void UseTurnsRefill(int packageIndex, float price)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Use Turns Refill");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("PackageIndex", packageIndex);
        parameters.AddParam("Price", (double)price);
        Analytics.CustomEvent("Use Turns Refill", parameters);
    }

    public void UseReturnLizard(float price)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Use Return Lizard");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("Price", (double)price);
        Analytics.CustomEvent("Use Return Lizard", parameters);
    }

    public void ItemUsed(string itemName, int beforeUsingCount)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Item Used");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("ItemName", itemName);
        parameters.AddParam("BeforeUsingCount", beforeUsingCount);
        Analytics.CustomEvent("Item Used", parameters);
    }

    public void BuildingSpeedUp(string questId, int totalTime, int timeWhenSpeedUpHappened, int coinsSpent)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Building SpeedUp");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("QuestID", questId);
        parameters.AddParam("totalTime", totalTime);
        parameters.AddParam("TimeWhenSpeedUpHappened", timeWhenSpeedUpHappened);
        parameters.AddParam("CoinsSpent", coinsSpent);
        Analytics.CustomEvent("Building SpeedUp", parameters);
    }


    public void BuildingCustomized(string buildingId, string skinId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Building Customized");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("Building ID", buildingId);
        parameters.AddParam("SkinID", skinId);
        Analytics.CustomEvent("Building Customized", parameters);
    }

    public void BuyPowerUp(string boosterType,int boosterPrice,bool fromMatch3)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Buy PowerUp");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("BoosterType", boosterType);
        parameters.AddParam("BoosterPrice", boosterPrice);
        parameters.AddParam("FromMatch3", fromMatch3 ? 1 : 0);
        Analytics.CustomEvent("Buy PowerUp", parameters);
    }

    public void LivesRefillForCoins(int refillPrice)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Lives Refill For Coins");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("RefillPrice", refillPrice);
        Analytics.CustomEvent("Lives Refill For Coins", parameters);
    }
    #endregion


    #region Standard_2015
    /// <summary>
    /// Sends only a custom event; unlike BuyIAP and FBPurchase, it records no payment or currency
    /// accrual, even when useRealMoney is true.
    /// </summary>
    public void ItemPurchase(string itemName, float itemPrice, bool useRealMoney, int coinsAfterBuy)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Item Purchase");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("ItemName", itemName);
        parameters.AddParam("ItemPrice", (double)itemPrice);
        parameters.AddParam("UseRealMoney", useRealMoney ? 1 : 0);
        parameters.AddParam("CoinsAfterBuy", coinsAfterBuy);
        Analytics.CustomEvent("Item Purchase", parameters);
    }

    /// <summary>
    /// Sends the custom event plus a REAL coin accrual but, unlike BuyIAP, no RealPayment call; the
    /// receipt text goes in as a plain parameter.
    /// </summary>
    public void FBPurchase(string itemName, string receipt, float itemPrice, bool testing, int coins)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: FB Purchase");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("ItemName", itemName);
        parameters.AddParam("Recept", receipt);
        parameters.AddParam("ItemPrice", (double)itemPrice);
        parameters.AddParam("Testing", testing ? 1 : 0);
        Analytics.CustomEvent("FB Purchase", parameters);
        Analytics.CurrencyAccrual(coins, "Coins", AccrualType.REAL);
    }

    public void FacebookDisconnect(string fbId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Facebook Disconnect");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("FacebookID", fbId);
        Analytics.CustomEvent("Facebook Disconnect", parameters);
    }

    /// <summary>
    /// Passes straight to the SDK with no debug log. The order differs from this method's own
    /// parameters: purchaseAmount comes before purchasePrice in the call, and the defaults describe
    /// one item priced in "Coins".
    /// </summary>
    public void InGamePurchase(string itemName, string purchaseType, int purchasePrice, string purchaseCurrency = "Coins", int purchaseAmount = 1)
    {
        Analytics.InAppPurchase(itemName, purchaseType, purchaseAmount, purchasePrice, purchaseCurrency);
    }
    #endregion


    #region CHALLENGE
    /// <summary>
    /// Identifies the challenge level both by its string id and by its position in the list, each
    /// sent as given.
    /// </summary>
    public void ChallangeLevelCompleted(string challangeLevelId, int indexInLevelList)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Complete Challange Level");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("ChallangeLevelId", challangeLevelId);
        parameters.AddParam("ChallangeLevelIndex", indexInLevelList);
        Analytics.CustomEvent("Complete Challange Level", parameters);
    }

    public void ChallangeStarted(int levelNumber)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Start Challange");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelNumber", levelNumber);
        Analytics.CustomEvent("Start Challange", parameters);
    }

    public void ChallangeCompleted(int levelNumber)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Complete Challange");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("LevelNumber", levelNumber);
        Analytics.CustomEvent("Complete Challange", parameters);
    }

    public void ChallangeSkinUnlocked(string skinId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Skin Unlocked");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("SkinID", skinId);
        Analytics.CustomEvent("Skin Unlocked", parameters);
    }

    public void ChallangeSkinUsed(string skinId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Skin Used");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("SkinID", skinId);
        Analytics.CustomEvent("Skin Used", parameters);
    }

    public void ChallangePetUnlocked(string petId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Pet Unlocked");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("PetID", petId);
        Analytics.CustomEvent("Pet Unlocked", parameters);
    }

    public void ChallangePetUsed(string petId)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Pet Used");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("PetID", petId);
        Analytics.CustomEvent("Pet Used", parameters);
    }

    public void ChallangePetFed(string petId, int amountOfTimes)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Pet Fed");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("PetID", petId);
        parameters.AddParam("AmountOfTimes", amountOfTimes);
        Analytics.CustomEvent("Pet Fed", parameters);
    }

    public void ChallangePetReward(string rewardId, int rewardAmount)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log("DevToDev: Pet Gave Reward");
        }
        CustomEventParams parameters = new CustomEventParams();
        parameters.AddParam("RewardId", rewardId);
        parameters.AddParam("RewardAmount", rewardAmount);
        Analytics.CustomEvent("Pet Gave Reward", parameters);
    }
    #endregion
}
