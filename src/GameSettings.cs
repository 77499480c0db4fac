/*
 * Editor-set tuning values for hearts, prompts, boosters, fail deals, speed-ups and themed skins,
 * stored as a ScriptableObject. Lookups scan the arrays in order and return the first match, with
 * a fixed fallback when none matches; the themed skin check compares the current unix time with a
 * start date that recurs every year.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameSettings : ScriptableObject
{
	[System.Serializable]
	public struct BoosterSettings
	{
		public BoosterType type;
		public int coins;
		public int minMatch3Level;
		/// <summary>
		/// When set, IsNewBoosterUnlocked reports this booster at exactly minMatch3Level.
		/// </summary>
		public bool autoReward;
	}

	[System.Serializable]
	public struct DealForFail
	{
		public int PackageIndex;
		public int BombsCount;
		public int DynamiteCount;
		public int WarheadsCount;
		public int LightningCount;
		public int HammerCount;
		public int price;
		public float time;
		public int moves;
    }

	[System.Serializable]
	public struct SpeedUpPrice
	{
		public int timeLeft;
		public int priceValue;
    }

	[System.Serializable]
	public struct TematicGameSkin
	{
		public string skinName;
		public int StartSkinDay;
        public int StartSkinMonth;
        /// <summary>
        /// Added to the start's unix time in GetCurrentTematicSkinName, so it is counted in the
        /// same units as DateTimeUtils times.
        /// </summary>
        public int TematicGameSkinDuration;
	}

	public int maxHearts;
	public int playableLevelsLimit;
	public int oneHeartPrice;
    public int heartRecoveryTime;
    public int maxHeartRecoveryTime;

	public int inviteFriendsMinLevel;
	public int levels_between_invite_friends;
	public int max_display_attempts_invite_friends;

	public int facebook_login_reward_coins;
	public int facebook_reminder_min_level;
	public int levels_between_facebook_reminder;
	public int max_display_attempts_facebook_reminder;
	public int facebook_reminder_button_lifetime;

	public int rate_us_min_level;
	public int rate_us_levels_between;
	public int rate_us_max_attempts;

    public int follow_us_min_level;
    public int follow_us_levels_between;
    public int follow_us_max_attempts;

    public int follow_us_reward_value;

	public List<TematicGameSkin> TematicGameSkins = new List<TematicGameSkin>();

    public string fueRecustomizationName;
    public int fueRecustomizationMatch3Level;

    public string fueRecustomizationBuildingName;

    public string fueHistoryPhotosName;
    public int fueHistoryPhotosMatch3Level;

    public int[] rewardDays;
	public BoosterSettings[] boosterSettings;
    public int boosterRewardAmount;

    public DealForFail[] failDeals;

	public int lostLizardDealPrice;

    public SpeedUpPrice[] speedUpPrices;

    [Header("Actual Build Versions Android/IOS")]
	public int actualAndroidVersion;
	public int actualIOSVersion;
    public int rewardForUpdateGame;
    public string BundlesPostfixSD;
    public string BundlesPostfixHD;

    public int magicBoxMinLevel;

	public int KeysOnStart { get { return _keysOnStart; } }

	[SerializeField]
	private List<string> _progressFixes;
	[SerializeField]
	private int _keysOnStart;
    public bool activatePassSystem;

	public bool activateAnimalsSystem;

	public bool readFromScObj;

    public string GetCurrentTematicSkinName()
    {
        if (TematicGameSkins.Count == 0)
        {
            return string.Empty;
        }
        else
        {
            foreach (TematicGameSkin skin in TematicGameSkins)
            {
                // A skin whose day or month is left at 0 has no start date and is never chosen.
                if (skin.StartSkinMonth == 0 || skin.StartSkinDay == 0)
                {
                    continue;
                }
                else
                {
                    // The start is rebuilt in the current year on each call, so the same day and
                    // month recur every year; e.g. a 20 December start with duration 864000 unix
                    // seconds covers ten days, up to 30 December.
                    DateTime currentSkinStartDate = new DateTime(DateTime.Now.Year, skin.StartSkinMonth, skin.StartSkinDay);
                    int currentSkinStartUnixTime = DateTimeUtils.DateTimeToUnixTime(currentSkinStartDate);
                    int currentUnixTime = DateTimeUtils.GetCurrentTime();

                    // Both ends of the window are inclusive, and the first matching skin in list
                    // order wins.
                    if (currentSkinStartUnixTime <= currentUnixTime && currentSkinStartUnixTime + skin.TematicGameSkinDuration >= currentUnixTime)
                    {
                        return skin.skinName;
                    }
                }
            }

            return string.Empty;
        }
    }

	public int GetBoosterPrice(BoosterType type)
	{
		for (int i = 0; i < boosterSettings.Length; i++)
		{
			if (boosterSettings[i].type == type)
			{
				return boosterSettings[i].coins;
			}
		}
		// A booster missing from boosterSettings is priced at 9999.
		return 9999;
	}

	public int GetBoosterMinMatch3Level(BoosterType type)
	{
		for (int i = 0; i < boosterSettings.Length; i++)
		{
			if (boosterSettings[i].type == type)
			{
				return boosterSettings[i].minMatch3Level;
			}
		}
		// A booster missing from boosterSettings reports level 0.
		return 0;
	}

	public bool IsNewBoosterUnlocked(int currentLevel, out BoosterType type)
	{
		for (int i = 0; i < boosterSettings.Length; i++)
		{
			// Only an exact level match counts, so a level that was passed over is not reported
			// afterwards; the first such entry wins.
			if (boosterSettings[i].autoReward && boosterSettings[i].minMatch3Level == currentLevel)
			{
				type = boosterSettings[i].type;
				return true;
            }
        }

        // The out value must be assigned; Lightning here carries no meaning when the result is
        // false.
        type = BoosterType.Lightning;
		return false;
}

	public int GetSpeedUpPrice(int timeLeft)
	{
		for (int i = 0; i < speedUpPrices.Length; i++)
		{
			// The first entry whose threshold is at or below timeLeft wins, so array order
			// matters; e.g. entries {3600: 50, 600: 10} with 1000 left skip 3600 and return 10.
			if (timeLeft >= speedUpPrices[i].timeLeft)
			{
				return speedUpPrices[i].priceValue;
            }
        }

        // No matching threshold, including an empty array, costs 0.
        return 0;
    }

    public IEnumerable<string> GetProgressFixes()
    {
        // Returns the serialized list itself, not a copy.
        return _progressFixes;
	}
}
