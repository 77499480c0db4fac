/*
 * Decides which first-time tutorial windows to schedule and open in the garden scene, keeping the
 * names of pending ones in StorageController.Instance.Progress.ScheduledFUEs. The constructor
 * builds lowercase unlock-booster keys for a fixed booster list and registers two conditional
 * entries built from game settings. TryScheduleNewFUE adds names whose schedule condition holds,
 * and TryShowScheduledFUE later removes and opens the first pending entry whose show condition
 * holds, either directly or through the garden event queue. Other methods answer questions used
 * elsewhere, such as whether a booster tutorial is pending or whether the player has enough keys
 * for today's quests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Assets.Scripts.Quests;

public class FUEController
{
    /// <summary>
    /// Kept in insertion order, recustomization before history photos, and that order decides which
    /// pending entry TryShowScheduledFUE opens first.
    /// </summary>
    private readonly List<SchedulableFUE> _schedulableFUEs = new List<SchedulableFUE>();

    private string[] _boostersFUENames;

    /// <summary>
    /// Only these boosters get keys in _boostersFUENames, and their order decides which one
    /// IsBoosterFUEScheduled reports first.
    /// </summary>
    private readonly BoosterType[] _boostersList = new[]
    {
        BoosterType.DepthBomb,
        BoosterType.MegaBomb
    };

    public FUEController()
    {
        _boostersFUENames = new string[_boostersList.Length];
        for (int i = 0; i < _boostersList.Length; i++)
        {
            _boostersFUENames[i] = GetUnlockBoosterFUEKey(_boostersList[i]);
        }
        // Runs after the key array is filled, and reads game settings to build the conditions.
        InitSchedulableFUEs();
    }

    public void ShowGardenSceneFUE()
    {
        // Opens at most one pending tutorial, then refreshes the game window's tutorial elements;
        // a missing GameUI window only skips the refresh.
        TryShowScheduledFUE();
        var gameUI = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");
        if (gameUI != null)
        {
            gameUI.UpdateFUEElements();
        }
    }

    public void TryScheduleNewFUE()
    {
        foreach (var sfue in _schedulableFUEs)
        {
            // The scheduled check comes first, so the condition delegate is not run for names
            // already pending.
            if (!IsFUEScheduled(sfue.Name) && sfue.ShouldScheduleFUE())
            {
                ScheduleFUE(sfue.Name);
            }
        }
    }

    public void TryShowScheduledFUE()
    {
        foreach (var sfue in _schedulableFUEs)
        {
            if (IsFUEScheduled(sfue.Name) && sfue.ShouldShowFUE())
            {
                // Removed before opening, so a later call does not open the same tutorial again
                // even if its show condition still holds.
                ClearScheduledFUE(sfue.Name);

                if (sfue.UseQueue)
                {
                    // Queued at highest priority; the window opens and the tutorial loads only
                    // when the queue runs this event.
                    var fueEvent = new ShowPopupGameEvent<UIGameFUEWindow>("GameFUE",
                        (x) =>
                        {
                            x.OpenWindow();
                            x.LoadFUE(sfue.Name, null);
                        },
                        GameEventsPriority.Highest, sfue.Name);
                    GameController.Instance.GardenSceneGameEventsQueue.Enqueue(fueEvent);
                }
                else
                {
                    var w = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
                    w.OpenWindow();
                    w.LoadFUE(sfue.Name, null);
                }
                // Stops after the first match, so one call opens at most one tutorial.
                break;
            }
        }
    }

    public void ScheduleFUE(string fueName)
    {
        var scheduledFUEs = StorageController.Instance.Progress.ScheduledFUEs;
        // Keeps the list free of duplicates, so the single Remove in ClearScheduledFUE clears a
        // name completely.
        if (!scheduledFUEs.Contains(fueName))
        {
            scheduledFUEs.Add(fueName);
        }
    }

    public void ClearScheduledFUE(string fueName)
    {
        StorageController.Instance.Progress.ScheduledFUEs.Remove(fueName);
    }

    public bool IsBoosterFUEScheduled(out string fueName)
    {
        // With both booster tutorials pending, the DepthBomb key is returned because it comes
        // first.
        for (int i = 0; i < _boostersFUENames.Length; i++)
        {
            if (IsFUEScheduled(_boostersFUENames[i]))
            {
                fueName = _boostersFUENames[i];
                return true;
            }
        }

        // Callers get an empty name, not null, when no booster tutorial is pending.
        fueName = string.Empty;
        return false;
    }

    public bool IsFUEScheduled(string fueName)
    {
        var scheduledFUEs = StorageController.Instance.Progress.ScheduledFUEs;
        return scheduledFUEs.Contains(fueName);
    }

    public string GetUnlockBoosterFUEKey(BoosterType boosterType)
    {
        // For example, BoosterType.MegaBomb gives unlock_booster_megabomb.
        return string.Format("unlock_booster_{0}", boosterType.ToString().ToLower());
    }

    public bool IsFUEWindowVisible()
    {
        var window = UIMainController.Instance.GetWindow("GameFUE");

        return window.IsWindowVisible();
    }

    public bool ShouldShowNeedKeysFUE()
    {
        if (IsFUEWindowVisible())
        {
            return false;
        }

        if (!IsTutorialLocation())
        {
            return false;
        }

        // With the tutorial window hidden and the chapter id training, this and
        // ShouldShowCompleteQuestFUE are opposites: minimum 3 keys and 2 stars gives true here and
        // false there.
        var keyCountForQuests = GetMinKeysAmountForCurrentDayQuests();

        return GameController.Instance.GetStars() < keyCountForQuests;
    }

    public bool ShouldShowCompleteQuestFUE()
    {
        if (IsFUEWindowVisible())
        {
            return false;
        }

        if (!IsTutorialLocation())
        {
            return false;
        }

        var keyCountForQuests = GetMinKeysAmountForCurrentDayQuests();

        return GameController.Instance.GetStars() >= keyCountForQuests;
    }

    private void InitSchedulableFUEs()
    {
        var gsettings = ResourceManager.GetGameSettings();

        // Scheduled when the match-3 level equals the configured level plus one, shown once the
        // configured building reports it can be customized, and delivered through the event queue.
        _schedulableFUEs.Add(
            new SchedulableFUE(gsettings.fueRecustomizationName,
                () => GameController.Instance.GetMatch3Level() == gsettings.fueRecustomizationMatch3Level + 1,
                () => GameController.Instance.Locations.GetBuildingByName(gsettings.fueRecustomizationBuildingName)
                    .IsCustomizable(),
                true));

        // Same level rule with its own level; the show condition is always true, so it opens on
        // the first show pass after scheduling.
        _schedulableFUEs.Add(
            new SchedulableFUE(gsettings.fueHistoryPhotosName,
                () => GameController.Instance.GetMatch3Level() == gsettings.fueHistoryPhotosMatch3Level + 1,
                () => true,
                true));
    }

    private bool IsTutorialLocation()
    {
        var system = QuestSystem.Instance;
        var currentChapter = system.GetCurrentChapter();
        // Calling Equals on the literal means a null chapter id gives false.
        var isTutorialLocation = "training".Equals(currentChapter.Id);
        return isTutorialLocation;
    }

    private int GetMinKeysAmountForCurrentDayQuests()
    {
        var system = QuestSystem.Instance;
        var currentChapter = system.GetCurrentChapter();
        var currentDay = currentChapter.GetCurrentDay();
        return currentDay.GetMinKeysAmountForAvailableQuests();
    }
}

public class FUEParams
{
}
