using System;

/// <summary>
/// A platform social service (Google Play Games, Game Center): sign-in, leaderboard scores and
/// achievements.
/// </summary>
public interface ISocialServicePlatform
{
    void Authenticate(bool isManually = false);

    bool IsAuthenticated();

    string GetLocalUserId();

    void ReportScore(long score, string board, Action<bool> callback);

    bool IsAchievementsSupported();

    void ReportProgress(SocialServices.AchievementData achievementData, Action<bool> callback);
}
