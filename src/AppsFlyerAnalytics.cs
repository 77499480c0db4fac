/*
 * Wraps the AppsFlyer plugin. Start sets the dev key, debug mode, package name and Android device
 * id unless the component is disabled. Level events are sent only for a fixed list of milestone
 * levels. Unity IAP purchases are sent only when the product carries a parseable, non-test Google
 * receipt. A second overload sends a purchase from plain values without any receipt check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class AppsFlyerAnalytics : MonoBehaviour
{
    /// <summary>
    /// When set, Start and every public method return before touching AppsFlyer.
    /// </summary>
    [SerializeField] private bool _disabled;
    [SerializeField]
    private string _appsFlyerDevKey;
    [SerializeField]
    private string _appleAppId;
    [SerializeField]
    private string _androidPackageName;
    [SerializeField]
    private bool _debugMode;

    /// <summary>
    /// Only these levels produce af_level_achieved; for example, level 5 is sent and level 6 is
    /// not.
    /// </summary>
    private int[] _levelsToTrack = new int[] { 1, 5, 20 };

    // Use this for initialization
    void Start() {
        if (_disabled) return;
        AppsFlyer.setAppsFlyerKey(_appsFlyerDevKey);
        AppsFlyer.setIsDebug(_debugMode);
        AppsFlyer.setAppID(_androidPackageName);
        // Goes through Android JNI, so this needs the Android player.
        string androidId = GetAndroidId();
        Debug.Log("APPS FLYER ANDROID ID = " + androidId);
        AppsFlyer.setAndroidIdData(androidId);
    }

    public void TrackLevelAchieved(int level)
    {
        if (_disabled) return;

        if (!ShouldTrackLevel(level))
            return;
        Dictionary<string, string> eventValues = new Dictionary<string, string>() { { "af_level", level.ToString() } };
        AppsFlyer.trackRichEvent("af_level_achieved", eventValues);
    }

    public void TrackPurchase(Product product)
    {
        if (_disabled) return;
        // The localized price is converted to float and formatted with the invariant culture, so
        // 4.99 is sent as "4.99" even under a culture that uses a decimal comma.
        Dictionary<string, string> eventValue = new Dictionary<string, string>() {
            { "af_revenue", System.Convert.ToSingle(product.metadata.localizedPrice).ToString(System.Globalization.CultureInfo.InvariantCulture)},
             { "af_content_id", product.definition.id},
              { "af_currency", product.metadata.isoCurrencyCode},
               { "af_quantity", "1"}
        };

        GoogleReceipt receipt = GetGoogleReceipt(product);
        // A test purchase or an unparseable receipt returns without sending any af_purchase event.
        if (receipt != null && !receipt.IsTestPurchase())
        {
            eventValue.Add("af_validated", "true");
            eventValue.Add("af_receipt_id", receipt.TransactionId);
            eventValue.Add("af_order_id", receipt.OrderId);
        }
        else
        {
            return;
        }

        AppsFlyer.trackRichEvent("af_purchase", eventValue);
    }

    public void TrackPurchase(string productId, float revenue, string currency)
    {
        if (_disabled) return;


        // No receipt or validation fields are added; the caller's revenue and currency are sent as
        // given.
        Dictionary<string, string> eventValue = new Dictionary<string, string>() {
            { "af_revenue", revenue.ToString(System.Globalization.CultureInfo.InvariantCulture)},
             { "af_content_id", productId},
              { "af_currency", currency},
               { "af_quantity", "1"}
        };

        AppsFlyer.trackRichEvent("af_purchase", eventValue);
    }

    private GoogleReceipt GetGoogleReceipt(Product product)
    {
        string receiptString = product.receipt;
        GoogleReceipt receipt = null;

        try
        {
            receipt = new GoogleReceipt(receiptString);
        }
        catch (System.Exception e)
        {
            Debug.LogError("TrackAndroidPurchase parse receipt error: " + e);
        }

        return receipt;
    }

    private string GetAndroidId()
    {
        // Reads Settings.Secure "android_id" through the current Unity activity's content
        // resolver.
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        string android_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
        return android_id;
    }

    private bool ShouldTrackLevel(int level)
    {
        // A linear scan over the three tracked levels.
        for( int i = 0; i < _levelsToTrack.Length; i++ )
        {
            if( _levelsToTrack[i] == level )
            {
                return true;
            }
        }
        return false;
    }
}
