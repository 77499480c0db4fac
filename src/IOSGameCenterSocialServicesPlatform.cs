/*
 * Game Center version of the Unity social platform: sign-in and achievement unlocks go through
 * SimpleGC, using the iOS achievement id.
 */
using System;
using UnityEngine;

public class IOSGameCenterSocialServicesPlatform : UnityNativeSocialServicesPlatform
{
    public override void Authenticate(bool isManually = false)
    {
        SimpleGC.Instance.AuthenticateUser();
    }

    public override bool IsAchievementsSupported()
    {
        return true;
    }

    public override void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback)
    {
        SimpleGC.Instance.AchievementCompleted(achievementData.IosId);
        // Success is reported at once, without waiting for any result from SimpleGC.
        callback(true);
    }
}
