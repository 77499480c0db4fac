/*
 * Holds per-platform analytics switches and the Adjust settings asset.
 * GetPlatformSettingsForCurrentPlatform resolves an id through GetPlatformId and returns the first
 * entry whose platformId matches, or null when none does.
 */
using System.Linq;
using UnityEngine;

public class AnalyticsSettings : ScriptableObject
{
    [System.Serializable]
    public class PlatformSettings
    {
        public string platformId;
        public bool enabledMohicanAnalytics;
        public int mohicanGameId;
        public bool enabledDevToDevAnalytics;
        public bool enabledAdjustAnalytics;
        public string adjustAppToken;
    }





    [SerializeField]
    private PlatformSettings[] _platformSettings;

    [SerializeField]
    private AdjustAnalyticsSettings _adjust;



    public AnalyticsSettings()
    {
    }

    public AdjustAnalyticsSettings GetAdjustSettings()
    {
        return _adjust;
    }


    public PlatformSettings GetPlatformSettingsForCurrentPlatform()
    {
        string currentPlatformId = GetPlatformId();
        return GetPlatformSettings(currentPlatformId);
    }
    public PlatformSettings GetPlatformSettings(string platformId)
    {
        // Equals is called on the argument, so a null id throws NullReferenceException. The match
        // is ordinal and case-sensitive.
        return _platformSettings.FirstOrDefault(x => platformId.Equals(x.platformId));
    }

    private string GetPlatformId()
    {
        return "android";
    }
}
