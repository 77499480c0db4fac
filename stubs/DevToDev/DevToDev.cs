// Stand-in for the devtodev analytics SDK (namespace DevToDev): records every call it is given in
// Analytics.Events (a test can read it): Method is the SDK call ("CustomEvent", "RealPayment", ...),
// Name the event name (custom events) or location (progression events), Values the arguments.
// Nothing is sent anywhere. PushManager: there is no push service here, so enabling push notifications
// reports PushTokenFailed — unless PushManager.PushToken (a setting, null by default) is set, in which
// case that token is reported through PushTokenReceived.
using System;
using System.Collections.Generic;

namespace DevToDev
{
    /// <summary>
    /// Every Analytics call copies its parameter dictionary into a new Record, so later AddParam or
    /// Set calls on the same params object leave records already made unchanged.
    /// </summary>
    public enum AccrualType
    {
        EARNED,
        REAL
    }

    public class CustomEventParams
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void AddParam(string key, object value)
        {
            Values[key] = value;
        }
    }

    public class ProgressionEventParams
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void SetSuccessfulCompletion(bool isCompleted)
        {
            Values["successfulCompletion"] = isCompleted;
        }

        public void SetEarned(Dictionary<string, int> earned)
        {
            Values["earned"] = new Dictionary<string, int>(earned);
        }

        public void SetSpent(Dictionary<string, int> spent)
        {
            Values["spent"] = new Dictionary<string, int>(spent);
        }
    }

    public static class Analytics
    {
        public class Record
        {
            public string Method;
            public string Name;
            public Dictionary<string, object> Values;
        }

        /// <summary>
        /// Nothing in this stub clears Events; it keeps growing until a caller clears it.
        /// </summary>
        public static readonly List<Record> Events = new List<Record>();

        /// <summary>
        /// Only stored: nothing in the stub reads it, while the real SDK ties later events to this
        /// user id.
        /// </summary>
        public static string UserId { get; set; }

        public static void CustomEvent(string eventName)
        {
            Add("CustomEvent", eventName, new Dictionary<string, object>());
        }

        public static void CustomEvent(string eventName, CustomEventParams eventParams)
        {
            Add("CustomEvent", eventName, new Dictionary<string, object>(eventParams.Values));
        }

        public static void StartProgressionEvent(string locationName, ProgressionEventParams eventParams)
        {
            Add("StartProgressionEvent", locationName, new Dictionary<string, object>(eventParams.Values));
        }

        public static void EndProgressionEvent(string locationName, ProgressionEventParams eventParams)
        {
            Add("EndProgressionEvent", locationName, new Dictionary<string, object>(eventParams.Values));
        }

        public static void CurrentLevel(int level)
        {
            Add("CurrentLevel", null, new Dictionary<string, object> { { "level", level } });
        }

        public static void LevelUp(int level)
        {
            Add("LevelUp", null, new Dictionary<string, object> { { "level", level } });
        }

        public static void RealPayment(string transactionId, float productPrice, string productName, string currencyIsoCode)
        {
            Add("RealPayment", null, new Dictionary<string, object>
            {
                { "transactionId", transactionId }, { "productPrice", productPrice }, { "productName", productName }, { "currencyIsoCode", currencyIsoCode }
            });
        }

        public static void CurrencyAccrual(int amount, string currencyName, AccrualType accrualType)
        {
            Add("CurrencyAccrual", null, new Dictionary<string, object>
            {
                { "amount", amount }, { "currencyName", currencyName }, { "accrualType", accrualType }
            });
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            Add("InAppPurchase", null, new Dictionary<string, object>
            {
                { "purchaseId", purchaseId }, { "purchaseType", purchaseType }, { "purchaseAmount", purchaseAmount },
                { "purchasePrice", purchasePrice }, { "purchaseCurrency", purchaseCurrency }
            });
        }

        static void Add(string method, string name, Dictionary<string, object> values)
        {
            Events.Add(new Record { Method = method, Name = name, Values = values });
        }
    }

    // Handed to PushOpened with the pushed message; nothing here delivers pushes.
    public class PushMessage
    {
    }

    public class ActionButton
    {
    }

    public static class PushManager
    {
        public static string PushToken;

        public static Action<IDictionary<string, string>> PushReceived;
        public static Action<PushMessage, ActionButton> PushOpened;
        public static Action<string> PushTokenFailed;
        public static Action<string> PushTokenReceived;

        static bool s_enabled;

        public static bool PushNotificationsEnabled
        {
            get { return s_enabled; }
            set
            {
                s_enabled = value;
                if (!value)
                {
                    return;
                }
                if (PushToken != null)
                {
                    PushTokenReceived?.Invoke(PushToken);
                }
                else
                {
                    PushTokenFailed?.Invoke("No push service is available");
                }
            }
        }
    }
}
