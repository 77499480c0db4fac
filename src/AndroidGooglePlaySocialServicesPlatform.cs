/*
 * Adapts the shared Unity social platform to Google Play: sign-in goes through GplayServices and
 * achievements go through Social.Active.
 */
using System;
using UnityEngine;

public class AndroidGooglePlaySocialServicesPlatform : UnityNativeSocialServicesPlatform
{
    public override void Authenticate(bool isManually = false)
    {
        GplayServices.InitAndConnect(isManually);
    }

    public override bool IsAchievementsSupported()
    {
        return true;
    }

    public override void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback)
    {
        // Progress is fixed at 100, so every report unlocks the achievement outright.
        Social.Active.ReportProgress(achievementData.GplayId, 100.0, callback);
    }
}
