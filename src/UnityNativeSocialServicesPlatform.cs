/*
 * Base platform adapter over Unity's Social.Active. Authentication state, user id and scores pass
 * straight through, while achievements stay off unless a subclass overrides them.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public class UnityNativeSocialServicesPlatform : ISocialServicePlatform
{

    public virtual void Authenticate(bool isManually = false)
    {
        
    }

    public bool IsAuthenticated()
    {
        return Social.Active.localUser.authenticated;
    }

    public string GetLocalUserId()
    {
        return Social.Active.localUser.id;
    }

    public virtual void ReportScore(long score, string board, Action<bool> callback)
    {
        Social.Active.ReportScore(score, board, callback);
    }

    public virtual bool IsAchievementsSupported()
    {
        return false;
    }

    /// <summary>
    /// SocialServices.CompleteAchievement checks IsAchievementsSupported before calling this, since
    /// the base version throws.
    /// </summary>
    public virtual void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback)
    {
        throw new NotSupportedException();
    }
}
