/*
 * Static entry point for leaderboards and achievements. Init loads the achievement id table once
 * from the achievementsData resource, and SocialServicesPlatform creates the platform adapter
 * lazily on first use. Level posts and achievement unlocks check authentication on that platform,
 * and achievement outcomes are saved in player progress.
 */
using UnityEngine.SocialPlatforms;
using System;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;

public static class SocialServices
{
    public enum AchievementIds
    {
        CompleteTutorial,
        Complete3LevelWithOutFail,
        Complete5LevelWithOutFail,
        Complete10LevelWithOutFail,
        Complete15LevelWithOutFail,
        UseAnyPowerOutsideTutorial,
        UnlockWatermelon,
        UnlockPumpkin,
        UnlockTnTbarre,
        UnlockFruitMix,
        RestoreLocation1,
        RestoreLocation2,
        RestoreLocation3,
        RestoreAllOldPhoto,
        UnlockHammer,
    }

    /// <summary>
    /// Maps one achievement uid, which matches an AchievementIds name, to its store ids.
    /// </summary>
    public struct AchievementData
    {
        public string Uid;
        public string GplayId;
        public string IosId;

        public AchievementData(string id, string gplayId, string iosId)
        {
            this.Uid = id;
            this.GplayId = gplayId;
            this.IosId = iosId;
        }
    }

    private static List<AchievementData> _achievementsData;

    private static ISocialServicePlatform _socialServicesPlatform;

    /// <summary>
    /// Guards Init so the table is parsed once; later calls return at once.
    /// </summary>
    private static bool _isInit = false;

    public static void Init()
    {
        if (_isInit)
        {
            return;
        }
        _isInit = true;
        _achievementsData = new List<AchievementData>();
        ParseAchievementsData();
    }

    public static ISocialServicePlatform SocialServicesPlatform
    {
        get
        {
            if (_socialServicesPlatform == null)
            {
                _socialServicesPlatform = GetDefaultSocialServicesPlatform();
            }
            return SocialServices._socialServicesPlatform;
        }
    }

    private static ISocialServicePlatform GetDefaultSocialServicesPlatform()
    {
        // The Google Play adapter, whatever the runtime platform.
        return new AndroidGooglePlaySocialServicesPlatform();
    }

    private static void ParseAchievementsData()
    {
        // Expects a JSON array of objects with uid, gplayId and iosId fields.
        var textAsset = Resources.Load("achievementsData") as TextAsset;
        var arr = JSONNode.Parse(textAsset.text);

        for (int i = 0; i < arr.Count; i++)
        {
            string id = (string)arr[i]["uid"];
            string gplayId = (string)arr[i]["gplayId"];
            string iosId = (string)arr[i]["iosId"];

            AchievementData achData = new AchievementData(id,gplayId,iosId);

            _achievementsData.Add(achData);
        }
    }

    public static void PostLevelToLeaderBoard(int level)
    {
        string board = string.Empty;
        // Other platforms leave the board id empty.
        switch (Application.platform)
        {
            case RuntimePlatform.Android :
                board = ConstantsSocial.LEADERBOARD_LEVELS_ID_ANDROID;
                break;
            case RuntimePlatform.IPhonePlayer:
                board = ConstantsSocial.LEADERBOARD_LEVELS_ID_IOS;
                break;
        }

        if(SocialServicesPlatform.IsAuthenticated())
        {
            SocialServicesPlatform.ReportScore(level, board, (succes) =>
            {
                Debug.Log("report level to social-succes");
            });
        }
    }

    public static void CompleteAchievement(AchievementIds id)
    {
        // Matches by enum name; Init must have run first, because the list is null before it. With
        // no match, a default AchievementData with null ids is reported.
        AchievementData achData = _achievementsData.FirstOrDefault(x => x.Uid == id.ToString());
        if (SocialServicesPlatform.IsAchievementsSupported())
        {
            if (SocialServicesPlatform.IsAuthenticated())
            {
                SocialServicesPlatform.ReportProgress(achData, (succes) =>
                {
                    // The platform's result is saved, so a failed report is stored as not
                    // completed.
                    StorageController.Instance.Progress.SetCompletedAchievementValue(id,succes);
                });
            }
            else
            {
                // If the player is not authenticated, the achievement is stored as not completed.
                StorageController.Instance.Progress.SetCompletedAchievementValue(id, false);
            }
        }
    }
}
