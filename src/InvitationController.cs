/*
 * Decides whether the invite-friends reward can be offered, and hands it out. Construction
 * requests invitation settings from GameServer, and the response keeps only the entry with id
 * "Default", then may queue the invite popup. Callers fetch a reward list for a friend count, park
 * it with WaitForReward, and ReceiveReward grants it and records history in StorageController. A
 * failed request makes later level changes retry while no settings exist.
 */
using System;
using SimpleJSON;
using UnityEngine;
using Assets.Scripts.Core;

public class InvitationController : IGameUnit
{
    private const string INVITATION_DEFAULT_SETTINGS_NAME = "Default";

    private InvitationSettings _defaultSettings;
    private bool _receivedOnce;
    private bool _errorOnPreviousRequest;
    private RewardsList _waitingRewardList;

    public InvitationController()
    {
        UpdateInvitationSettings();
    }

    public bool IsInvitationRewardsAvailable()
    {
        // All four conditions must hold: this instance has not yet granted a reward, none is
        // parked, settings are loaded, and the settings pass their date, level and daily checks.
        return !_receivedOnce && _waitingRewardList == null && _defaultSettings != null && _defaultSettings.IsAvailable();
    }

    public RewardsList GetRewardList(int friendsAmount)
    {
        // The result is null when rewards are unavailable, or when no tier fits the count.
        return !IsInvitationRewardsAvailable() ? null : _defaultSettings.GetRewardList(friendsAmount);
    }

    public void WaitForReward(RewardsList rl)
    {
        _waitingRewardList = rl;
    }
    
    public void ReceiveReward(int amount)
    {
        // A second call with nothing parked grants nothing and only adds the friend count.
        if (_waitingRewardList != null)
        {
            _receivedOnce = true;
            _waitingRewardList.ReceiveAllRewards();
            _waitingRewardList = null;
            StorageController.Instance.InvitationHistory.StoreInvitationReward();
        }

        // The invited-friend count is added on every call, whether or not a reward was granted.
        StorageController.Instance.InvitationHistory.AddInviteFriends(amount);
    }

    public void OnGameReset()
    {
    }

    public void OnGameStart()
    {
    }

    public void OnLevelChanged(string levelName)
    {
        // _errorOnPreviousRequest is set in two places and cleared nowhere in this class, so each
        // level change sends a new request while settings stay null.
        if (_errorOnPreviousRequest && _defaultSettings == null)
        {
            UpdateInvitationSettings();
        }
    }

    private void UpdateInvitationSettings()
    {
        // A false return counts as a failed request; a true return leaves the result to
        // OnGotInvitations.
        if (!GameServer.Instance.GetInvitations(OnGotInvitations))
        {
            _errorOnPreviousRequest = true;
        }
    }

    private void OnGotInvitations(GameServerResponse resp)
    {
        if (resp.status == GameServerResponseStatus.Ok)
        {
            try
            {
                // Only the first entry whose id is "Default" is kept. If no entry matches, or
                // parsing throws, settings stay null and the error flag is not set, so no retry
                // follows.
                JSONArray a = resp.data["list"].AsArray;

                for (int i = 0; i < a.Count; i++)
                {
                    InvitationSettings settings = InvitationSettings.CreateByJson(a[i]);
                    if (INVITATION_DEFAULT_SETTINGS_NAME.Equals(settings.Id))
                    {
                        _defaultSettings = settings;
                        AutoShow();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Can't parse invitation settings " + e.Message);
            }
        }
        else
        {
            _errorOnPreviousRequest = true;
        }
    }
    
    private void AutoShow()
    {
        if (IsInvitationRewardsAvailable() && FacebookActions.IsFacebookLoggedIn())
        {
            // The popup is queued on the garden scene event queue at Normal priority and opens
            // with the MainScene reward set.
            MonoSingleton<GameController>.Instance.GardenSceneGameEventsQueue.Enqueue(
                new ShowPopupGameEvent<UIInviteFriendsPopUp>("InviteFriends",
                    x => { x.OpenPopUpWithRewardSet(InvitationType.MainScene); }, GameEventsPriority.Normal, string.Empty));
        }
    }
}
