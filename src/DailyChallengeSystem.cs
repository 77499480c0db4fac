/*
 * Owns the daily challenges fetched from the server and the tutorial (FUE) sequence around them.
 * Construction starts a server request. The reply is parsed into DailyChallenge objects, which
 * replace any with the same id and are reconciled with stored history and checked for rewards; the
 * notification icon shows only if one is still available. The FUE step is kept in
 * StorageController's DCHistory, and ShowFUE shows a tutorial only when the stored step matches
 * the requested name. Garden tutorials are queued as high-priority popups, while the match-3 one
 * opens at once.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using Assets.Scripts.Core;
using Assets.Scripts.Cutscene;
using Assets.Scripts.Server;
using Match3;
using SimpleJSON;
using UnityEngine;

public class DailyChallengeSystem
{
    /// <summary>
    /// Tutorial steps in order; their integer values are what DCHistory holds, so renumbering
    /// changes the meaning of steps already held.
    /// </summary>
    public enum FUEsStep
    {
        None = 0,
        OnceTheIcon = 1,
        OpenedDCWindow = 2,
        FirstDCMatch3 = 3,
        PreWin = 4,
        WonDc = 5,
        ChestFue = 6,
        ClosedChestPopUp = 7,
        OnceTheIcon2 = 8,
        OnceDogDC = 9,
        FedHisDog = 10,
        Done=11
    }
    
    
    private Dictionary<string, DailyChallenge> _challenges = new Dictionary<string, DailyChallenge>();
    /// <summary>
    /// Set by callers through SetCurrentPlayingChallenge; StartMatch3Level forwards to it and does
    /// nothing while it is null.
    /// </summary>
    private DailyChallenge currentPlayingDailyChallenge;
    private StringBuilder _cachedStringBuilder = new StringBuilder();
    public bool isFUEWasShowed;
    
    //CACHE TYPING
    private UIEventsArgs _cachedUIEventAtgs = new UIEventsArgs {eventType = UIEventType.ChallengeUpdated};


    public DailyChallengeSystem()
    {
        LoadDailyChallengesFromServer();
    }

    public void LoadDailyChallengesFromServer()
    {
        Server.Instance.GetEvents(OnGotDailyChallenges);
    }

    public Dictionary<string, DailyChallenge> GetDailyChallenges()
    {
        return _challenges;
    }

    public DailyChallenge GetDailyChallengeById(string id)
    {
        if (_challenges.ContainsKey(id))
        {
            return _challenges[id];
        }

        return null;
    }


    /// <summary>
    /// Keeps the challenges that report available and are neither Completed nor Failed, in a new
    /// dictionary on each call.
    /// </summary>
    public Dictionary<string, DailyChallenge> GetAvailableDailyChallenges()
    {
        var result = new Dictionary<string, DailyChallenge>();
        foreach (var item in _challenges)
        {
            if (item.Value.IsAvailable() &&
                item.Value.CurrentState != DailyChallengeState.Completed &&
                item.Value.CurrentState != DailyChallengeState.Failed)
            {
                result.Add(item.Key, item.Value);
            }
        }
        return result;
    }



    /// <summary>
    /// Reuses one ChallengeUpdated event object for every notification sent to the active windows.
    /// </summary>
    public void UpdateChallenges()
    {
        UIMainController.Instance.NotifyActiveWindows(_cachedUIEventAtgs);
    }



    /// <summary>
    /// A null or empty id returns null without touching the asset bundles.
    /// </summary>
    public DailyChallengeSO GetDailyChallengeSO(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }
        return AssetBundlesLoader.Instance.GetBundleAssetByName<DailyChallengeSO>("settings", id);
    }
    
    public DailyChallenge GetCurrentPlayingChallenge()
    {
        return currentPlayingDailyChallenge;
    }

    public void SetCurrentPlayingChallenge(DailyChallenge challenge)
    {
        this.currentPlayingDailyChallenge = challenge;
    }


    private DailyChallenge[] _timedChallengesArray;

    /// <summary>
    /// Checks expiry of the timed offers cached by CreateTimedChallengesList; before the first
    /// server reply builds that array nothing happens.
    /// </summary>
    public void UpdateTimedChallenges()
    {
        if (_timedChallengesArray != null)
        {
            for (var i = 0; i < _timedChallengesArray.Length; i++)
            {
                if (_timedChallengesArray[i].CheckExpiredNow())
                {
                }
            }
        }
    }

    /// <summary>
    /// Rebuilt after each server reply so that added or replaced challenges are included.
    /// </summary>
    private void CreateTimedChallengesList()
    {
        if (_challenges == null)
        {
            return;
        }
        _timedChallengesArray = _challenges.Values.Where(x => x.IsTimedOffer()).ToArray();
    }
    
    public void StartMatch3Level(bool isStarted)
    {
        if (currentPlayingDailyChallenge != null)
        {
            currentPlayingDailyChallenge.StartMatch3Level(isStarted);
        }
    }

    public void ChangeFUEStep(FUEsStep nextStep)
    {
        StorageController.Instance.DCHistory.ApplyFueProgress((int)nextStep);
    }

    public FUEsStep GetFUEStep()
    {
        return (FUEsStep) StorageController.Instance.DCHistory.GetFueStep();
    }

    /// <summary>
    /// A parse failure is logged, and ApplyProgress still runs on whatever challenges were added
    /// before it. A failed request only hides the icon.
    /// </summary>
    private void OnGotDailyChallenges(bool success, string resp)
    {
        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.Log(resp);
        }

        if (success)
        {
            try
            {
                AddChallengesByJson(resp);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }

            ApplyProgress();
        }
        else
        {
            ShowChallengeIcon(false);
        }
    }

    internal void ApplyProgress()
    {
        foreach (var kvp in _challenges)
        { 
            // Reward
            kvp.Value.CheckGotReward();
        }
    }

    private void AddChallengesByJson(string jsonString)
    {
        // The first reply moves the tutorial from None to OnceTheIcon.
        if (GetFUEStep() == FUEsStep.None)
        {
            ChangeFUEStep(FUEsStep.OnceTheIcon);
        }

        // Expects a top-level "data" array; each element becomes one challenge, and elements that
        // yield null are skipped.
        var eventContainer = JSONNode.Parse(jsonString)["data"] as JSONArray;
        for (var i = 0; i < eventContainer.Count; i++)
        {
            var challengeByJson = DailyChallenge.CreateSpecialOfferByJSON(eventContainer[i]);
            if (challengeByJson != null)
            {
                // History is reconciled before the challenge is stored, because it may lower the
                // unlock count of the new object.
                UpdateHistory(challengeByJson);
                if (_challenges.ContainsKey(challengeByJson.Id))
                {
                    _challenges[challengeByJson.Id] = challengeByJson;
                }
                else
                {
                    _challenges.Add(challengeByJson.Id, challengeByJson);
                }
                // Expiry is recalculated on the stored object after it is inserted or replaced.
                _challenges[challengeByJson.Id].RecalculateExpired();
            }
        }

        LogChallenges();
        CreateTimedChallengesList();
        // The icon and the dc_appear tutorial appear only when at least one challenge is available
        // and not finished.
        if (GetAvailableDailyChallenges().Count > 0)
        {
            ShowChallengeIcon(true);
            ShowFUE("dc_appear");
        }
        else
        {
            ShowChallengeIcon(false);
        }
    }

    private void ShowChallengeIcon(bool show)
    {
        UIGameWindow gameWindow = UIMainController.Instance.GetWindow<UIGameWindow>("GameUI");

        if (gameWindow != null)
        {
            gameWindow.notificationsPanel.SetEnableChallengeElement(show);
        }
    }

    /// <summary>
    /// Reconciles the stored history item with the fresh server copy, in this order. A
    /// non-completed item that ended at or before the new start time is dropped, so an item with
    /// end 100 is dropped when the new start is 120. A non-completed item past its end is marked
    /// Failed. A Failed item is dropped when the server's end time is later. If the item survives,
    /// a started match-3 level takes one off the new challenge's unlock count.
    /// </summary>
    private void UpdateHistory(DailyChallenge challengeByJson)
    {
        var historyItem = StorageController.Instance.DCHistory.GetItemById(challengeByJson.Id);
        if (historyItem != null)
        {
            if (historyItem.EndTime <= challengeByJson.StartTime && historyItem.CurrentState != DailyChallengeState.Completed)
            {
                //remove deleted challenge
                StorageController.Instance.DCHistory.RemoveById(historyItem.Id);
                return;
            }
            if(historyItem.EndTime < DateTimeUtils.GetCurrentTime() && historyItem.CurrentState != DailyChallengeState.Completed)
            {
                historyItem.CurrentState = DailyChallengeState.Failed;
            }
            if (challengeByJson.EndTime > historyItem.EndTime && historyItem.CurrentState == DailyChallengeState.Failed)
            {
                StorageController.Instance.DCHistory.RemoveById(historyItem.Id);
                return;
            }
            if (historyItem.Match3LevelStarted)
            {
                challengeByJson.SubstractCurrentUnlockCount();
            }
        }
    }

    private void LogChallenges()
    {
        if (_challenges == null)
        {
            return;
        }

        // Resets the shared builder; the text is built even when debug mode is off.
        _cachedStringBuilder.Length = 0;

        _cachedStringBuilder.Append("Challenges availability: ");
        foreach (var item in _challenges.Values)
        {
            _cachedStringBuilder.Append(item.Id);
            _cachedStringBuilder.Append('-');
            // Each entry is the id, a dash and the availability as an integer, followed by a
            // space.
            _cachedStringBuilder.Append((int) item.GetAvailability());
            _cachedStringBuilder.Append(' ');
        }

        if (ResourceManager.GetGeneralSettings().DebugMode)
        {
            Debug.LogWarning(_cachedStringBuilder.ToString());
        }
    }


    public void ShowFUE(string fueName, FUEParams parameters = null)
    {
        // While an ActionManager sequence is running, the request is dropped, not deferred.
        if (ActionManager.HasInstance && ActionManager.Instance.IsRunning)
        {
            return;
        }

        // Each name shows only at its matching step. Steps changed here: ClosedChestPopUp to
        // OnceDogDC on dc_appear, OnceDogDC to WonDc on dc_open_2, WonDc to ChestFue on an Alice1
        // or Alice11 win, and FedHisDog to Done on dc_dog_feed. The other names leave the step for
        // callers to change.
        switch (fueName)
        {
            case "dc_appear":
                if (GetFUEStep() == FUEsStep.OnceTheIcon)
                {
                    ShowFUEWindow(fueName, parameters);
                }
                else if (GetFUEStep() == FUEsStep.ClosedChestPopUp)
                {
                    ShowFUEWindow(fueName, parameters);
                    ChangeFUEStep(FUEsStep.OnceDogDC);
                }

                break;
            case "dc_open":
                if (GetFUEStep() == FUEsStep.OpenedDCWindow)
                {
                    ShowFUEWindow(fueName, parameters);
                }

                break;
            case "dc_enter_match3":
                if (GetFUEStep() == FUEsStep.FirstDCMatch3)
                {
                    ShowFUEWindowInMatch3(fueName, parameters);
                }

                break;
            case "dc_win":

                // dc_win needs DCFUEParams; any other parameter type or null shows nothing.
                var dcParams = parameters as DCFUEParams;

                if (dcParams == null)
                {
                    break;
                }

                if (GetFUEStep() == FUEsStep.WonDc)
                {
                    // A skin match is checked before the pet; the dog branch shows dc_dog_win
                    // without changing the step.
                    if ("Alice1".Equals(dcParams.SkinName) || "Alice11".Equals(dcParams.SkinName))
                    {
                        ShowFUEWindow(fueName, parameters);
                        ChangeFUEStep(FUEsStep.ChestFue);
                    }
                    else if ("Dog".Equals(dcParams.PetName))
                    {
                        ShowFUEWindow("dc_dog_win", parameters);
                    }
                }

                break;
            case "dc_chest":
                if (GetFUEStep() == FUEsStep.ChestFue)
                {
                    ShowFUEWindow(fueName, parameters);
                }

                break;
            case "dc_open_2":
                if (GetFUEStep() == FUEsStep.OnceDogDC)
                {
                    ShowFUEWindow(fueName, parameters);
                    ChangeFUEStep(FUEsStep.WonDc);
                }

                break;
            case "dc_dog_feed":
                if (GetFUEStep() == FUEsStep.FedHisDog)
                {
                    ShowFUEWindow(fueName, parameters);
                    ChangeFUEStep(FUEsStep.Done);
                    isFUEWasShowed = true;
                }
                break;

        }
    }

    /// <summary>
    /// Queued on the garden scene's event queue at high priority, with the tutorial name as
    /// postfix; the window opens and loads the tutorial when the queue reaches it.
    /// </summary>
    private void ShowFUEWindow(string fueName, FUEParams parameters = null)
    {
        Debug.Log("ShowFUEWindow " + fueName);
        GameController.Instance.GardenSceneGameEventsQueue.Enqueue(
            new ShowPopupGameEvent<UIGameFUEWindow>("GameFUE",
                x =>
                {
                    x.OpenWindow();
                    x.LoadFUE(fueName, parameters);
                }, priority: GameEventsPriority.High, namePostfix: fueName));
    }

    /// <summary>
    /// Opens the window at once instead of queuing it, for the match-3 tutorial.
    /// </summary>
    private void ShowFUEWindowInMatch3(string fueName, FUEParams parameters = null)
    {
        var fueWindow = UIMainController.Instance.GetWindow<UIGameFUEWindow>("GameFUE");
        fueWindow.OpenWindow();
        fueWindow.LoadFUE(fueName, parameters);
    }
}
