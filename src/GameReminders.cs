/*
 * Decides when to queue the rate-us and follow-us popups in the garden scene, based on the
 * player's match-3 level and counters in progress. Each public check returns early once the player
 * has ever clicked the matching prompt, copies its counters into locals, and passes them by
 * reference to CheckForReminder. The callback captures those locals, writes the updated counters
 * back, saves, and enqueues the popup event.
 */
using Assets.Scripts.Core;
using System;
using UnityEngine;

public static class GameReminders
{
    public static void CheckForRateUs()
    {
        if (StorageController.Instance.Progress.EverClickRateUs)
            return;

        var gsettings = ResourceManager.GetGameSettings();

        var sc = StorageController.Instance;

        int min_level = gsettings.rate_us_min_level;
        int levels_between = gsettings.rate_us_levels_between;
        int max_attempts = gsettings.rate_us_max_attempts;

        int attempts = sc.Progress.RateUsAttempts;
        int last_level = sc.Progress.LastLevelWithRateUs;

        // Runs after CheckForReminder has updated attempts and last_level through ref, so the
        // closure stores the new values, not the ones read above.
        Action callBack = () =>
        {
            sc.Progress.RateUsAttempts = attempts;
            sc.Progress.LastLevelWithRateUs = last_level;

            sc.SaveAll(false);

            var gameEvent = new ShowPopupGameEvent<UIBaseWindow>("RateUs",
                                x => { x.OpenWindow(); },
                                GameEventsPriority.Normal, string.Empty);
            GameController.Instance.GardenSceneGameEventsQueue.Enqueue(gameEvent);
        };

        CheckForReminder(min_level, max_attempts, levels_between, ref attempts, ref last_level, callBack);
    }

    public static void CheckForFollowUs()
    {
        var gsettings = ResourceManager.GetGameSettings();

        var sc = StorageController.Instance;

        if (sc.Progress.EverClickFollowUs)
            return;

        int min_level = gsettings.follow_us_min_level;
        int levels_between = gsettings.follow_us_levels_between;
        int max_attempts = gsettings.follow_us_max_attempts;

        int attempts = sc.Progress.FollowUsAttempts;
        int lastLevel = sc.Progress.LastLevelWithFollowUs;

        Action callBack = () =>
        {
            sc.Progress.FollowUsAttempts = attempts;
            sc.Progress.LastLevelWithFollowUs = lastLevel;

            sc.SaveAll(false);

            var gameEvent = new ShowPopupGameEvent<UIBaseWindow>("FollowUs",
                                        x => { x.OpenWindow(); },
                                        GameEventsPriority.Normal, string.Empty);
            GameController.Instance.GardenSceneGameEventsQueue.Enqueue(gameEvent);
        };

        CheckForReminder(min_level, max_attempts, levels_between, ref attempts, ref lastLevel, callBack);
    }

    private static void CheckForReminder(int minLevel, int maxAttempts, int levelsBetween, ref int attempts, ref int lastLevel, Action callBack)
    {
        int currentMatch3Level = StorageController.Instance.Progress.Match3Level;

        // A popup never fires twice on the same level.
        if (currentMatch3Level == lastLevel)
            return;

        // && binds before ||, so a popup fires exactly at minLevel, or above it once levelsBetween
        // levels have passed since the last one; with minLevel 10, levelsBetween 5 and lastLevel
        // 10, level 14 gives nothing and level 15 fires.
        if (currentMatch3Level == minLevel || currentMatch3Level > minLevel && currentMatch3Level >= lastLevel + levelsBetween)
        {
            // A maxAttempts of zero means no limit; otherwise popups stop once attempts reach it.
            if (maxAttempts != 0 && maxAttempts <= attempts)
                return;

            lastLevel = currentMatch3Level;
            // Both values are updated before callBack runs, which the callers' closures depend on.
            attempts = attempts + 1;

            callBack();
        }
    }

    public static void RateUsProcess()
    {
        AppUtils.OpenLinkInNewTab("https://play.google.com/store/apps/details?id=com.example.gardengame", false);
    }
}
