// Stand-in for the SimpleGC Game Center plugin (global class SimpleGC): a sign-in stand-in like the
// Google Play Games one. Nobody is signed in until AuthenticateUser; then, on the next frame, the local
// player of the setting SimpleGC.LocalPlayerId (null makes sign-in fail) is signed in. Achievements
// completed while signed in are kept in CompletedAchievements (a test can read it).
using System.Collections.Generic;
using StandIns;

public class SimpleGC
{
    // The player a sign-in signs in (setting for the host and tests; null: sign-in fails).
    public static string LocalPlayerId = "G:0000000001";

    public static readonly SimpleGC Instance = new SimpleGC();

    public readonly List<string> CompletedAchievements = new List<string>();

    public string PlayerId { get; private set; }

    public bool IsAuthenticated
    {
        get { return PlayerId != null; }
    }

    public void AuthenticateUser()
    {
        NextFrame.Post(() => PlayerId = LocalPlayerId);
    }

    public void AchievementCompleted(string achievementId)
    {
        if (IsAuthenticated && !CompletedAchievements.Contains(achievementId))
        {
            CompletedAchievements.Add(achievementId);
        }
    }
}
